/*
 * Maintains the detail accounts in tblSubDetailGroup, each under a detail group from
 * tblDetailGroup. New accounts get fresh Guids and take their company from the group row or from
 * the caller. The upserts try an UPDATE first and INSERT only when Execute returns 0.
 * Duplicate-code checks and the next-code helper let callers validate or propose a SubDetailCode
 * before saving, and UpdateOrInsert runs its own check. Single ids come back as Guid through
 * ToGuid.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;
using System.Linq;

namespace JalnovoAccData
{
    public static class SubDetailGroupDAL
    {
        // The detail group whose GroupTypeCode is this keeps one detail account per year and month (CostKindID 7).
        public const byte YearMonthGroupType = 7;

        public static Guid Insert(Guid GDetailID, string SubDetailName, string Description, string Status, string SubDetailCode, int CostKindID, Guid GCostKindID,
            SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            Guid GSubDetailID = Guid.NewGuid();
            // INSERT ... SELECT copies GCompanyID from the parent group in the same statement; if
            // no group has this GDetailID, the subquery yields NULL for it.
            DbHelper.Execute("INSERT INTO tblSubDetailGroup (GSubDetailID, GDetailID, SubDetailCode, SubDetailName, Description, Status, CostKindID, GCostKindID, GCompanyID) " +
                "SELECT @GSubDetailID, @GDetailID, @SubDetailCode, @SubDetailName, @Description, @Status, @CostKindID, @GCostKindID, (SELECT g.GCompanyID FROM tblDetailGroup g WHERE g.GDetailID = @GDetailID)",
                new { GSubDetailID, GDetailID, SubDetailCode, SubDetailName, Description, Status, CostKindID, GCostKindID }, SqlCon, SqlTran, DatabaseName);
            return GSubDetailID;
        }

        public static void Update(Guid GDetailID, Guid GSubDetailID, string SubDetailName, string Description, string Status, string SubDetailCode, int CostKindID,
            SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Changes every field passed in but leaves GCostKindID and GCompanyID as they were.
            DbHelper.Execute("UPDATE tblSubDetailGroup SET GDetailID = @GDetailID, SubDetailName = @SubDetailName, Description = @Description, Status = @Status, " +
                "SubDetailCode = @SubDetailCode, CostKindID = @CostKindID WHERE GSubDetailID = @GSubDetailID",
                new { GDetailID, GSubDetailID, SubDetailName, Description, Status, SubDetailCode, CostKindID }, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid GSubDetailID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The account's tblSubDetailUser rows go first, so none is left naming an account that
            // no longer exists.
            DbHelper.Execute("DELETE FROM tblSubDetailUser WHERE GSubDetailID = @GSubDetailID", new { GSubDetailID }, SqlCon, SqlTran, DatabaseName);
            DbHelper.Execute("DELETE FROM tblSubDetailGroup WHERE GSubDetailID = @GSubDetailID", new { GSubDetailID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<SubDetailGroupModel> SelectByDetailID(Guid GDetailID, Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<SubDetailGroupModel>("SELECT * FROM tblSubDetailGroup WHERE GDetailID = @GDetailID ORDER BY SubDetailCode", new { GDetailID }, SqlCon, SqlTran, DatabaseName);
        }

        // True when another detail account of the same group has this code.
        public static bool SelectBySubDetailID(SubDetailGroupModel SubDetailM, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The account's own id is excluded, so saving an account with its code unchanged is
            // not a duplicate; for a new account with Guid.Empty, every same-code row in the group
            // counts.
            return Convert.ToInt32(DbHelper.Scalar("SELECT COUNT(*) FROM tblSubDetailGroup WHERE GDetailID = @GDetailID AND SubDetailCode = @SubDetailCode AND GSubDetailID <> @GSubDetailID",
                new { SubDetailM.GDetailID, SubDetailM.SubDetailCode, SubDetailM.GSubDetailID }, SqlCon, SqlTran, DatabaseName)) > 0;
        }

        // True when another detail account, in any group, has this code.
        public static bool SelectTekrarCode(string SubDetailCode, Guid GSubDetailID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Same test as SelectBySubDetailID but across all groups, so it is the stricter of the
            // two.
            return Convert.ToInt32(DbHelper.Scalar("SELECT COUNT(*) FROM tblSubDetailGroup WHERE SubDetailCode = @SubDetailCode AND GSubDetailID <> @GSubDetailID",
                new { SubDetailCode, GSubDetailID }, SqlCon, SqlTran, DatabaseName)) > 0;
        }

        // The next free code of the group: one more than its highest code, or its lowest code when it has none (same width as the lowest code).
        public static string MaxSubDetailCode(DetailGroupModel DetailGroupM, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The start value is the group's MinSubDetailCode; when that is null or not a number,
            // TryParse leaves 0.
            long.TryParse(DetailGroupM.MinSubDetailCode, out long next);
            // Each numeric code at or above the current candidate moves it one past that code, and
            // non-numeric codes are skipped; example: min "100" with codes 100, 101 and 105 gives
            // 106, and codes only below 100 give 100.
            foreach (SubDetailGroupModel s in SelectByDetailID(DetailGroupM.GDetailID, Guid.Empty, SqlCon, SqlTran, DatabaseName))
                if (long.TryParse(s.SubDetailCode, out long code) && code >= next)
                    next = code + 1;
            // Padding to the width of MinSubDetailCode keeps leading zeros, so min "001" with
            // highest "009" gives "010"; a longer number is not cut.
            return next.ToString().PadLeft((DetailGroupM.MinSubDetailCode ?? "").Length, '0');
        }

        // Updates the detail account GSubDetailID when it exists, else adds one; Guid.Empty when another account of the group has the code.
        public static Guid UpdateOrInsert(Guid GDetailID, Guid GSubDetailID, string SubDetailCode, string SubDetailName, string Description, Guid GCompanyID, string Status,
            SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The duplicate check runs with the given id before any new one is made, so a new
            // account (Guid.Empty) clashes with every same-code account of the group.
            if (SelectBySubDetailID(new SubDetailGroupModel { GDetailID = GDetailID, GSubDetailID = GSubDetailID, SubDetailCode = SubDetailCode }, SqlCon, SqlTran, DatabaseName))
                return Guid.Empty;
            // A missing id is replaced by a new Guid, and the same args object feeds both
            // statements, so the INSERT uses the id the UPDATE looked for.
            var args = new { GDetailID, GSubDetailID = GSubDetailID == Guid.Empty ? Guid.NewGuid() : GSubDetailID, SubDetailCode, SubDetailName, Description, GCompanyID, Status };
            // The UPDATE can also move the account to another group; when Execute returns 0, a
            // given id that matched no row becomes the new row's id.
            if (DbHelper.Execute("UPDATE tblSubDetailGroup SET GDetailID = @GDetailID, SubDetailCode = @SubDetailCode, SubDetailName = @SubDetailName, Description = @Description, " +
                "Status = @Status WHERE GSubDetailID = @GSubDetailID", args, SqlCon, SqlTran, DatabaseName) == 0)
                DbHelper.Execute("INSERT INTO tblSubDetailGroup (GSubDetailID, GDetailID, SubDetailCode, SubDetailName, Description, Status, GCompanyID) " +
                    "VALUES (@GSubDetailID, @GDetailID, @SubDetailCode, @SubDetailName, @Description, @Status, @GCompanyID)", args, SqlCon, SqlTran, DatabaseName);
            return args.GSubDetailID;
        }

        public static void InsertUpdate(SubDetailGroupModel m, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The id is set on the model before either statement, so the caller sees the stored id
            // afterwards.
            if (m.GSubDetailID == Guid.Empty)
                m.GSubDetailID = Guid.NewGuid();
            // The UPDATE leaves GCostKindID, GCompanyID and the Created fields alone; only the
            // INSERT branch writes them.
            if (DbHelper.Execute("UPDATE tblSubDetailGroup SET GDetailID = @GDetailID, SubDetailCode = @SubDetailCode, SubDetailName = @SubDetailName, Description = @Description, " +
                "Status = @Status, CostKindID = @CostKindID, LastUpdatedBy = @LastUpdatedBy, LastUpdatedDate = @LastUpdatedDate WHERE GSubDetailID = @GSubDetailID", m, SqlCon, SqlTran, DatabaseName) == 0)
                DbHelper.Execute("INSERT INTO tblSubDetailGroup (GSubDetailID, GDetailID, SubDetailCode, SubDetailName, Description, Status, CostKindID, GCostKindID, GCompanyID, " +
                    "CreatedBy, CreatedDate, LastUpdatedBy, LastUpdatedDate) VALUES (@GSubDetailID, @GDetailID, @SubDetailCode, @SubDetailName, @Description, @Status, @CostKindID, " +
                    "@GCostKindID, @GCompanyID, @CreatedBy, @CreatedDate, @LastUpdatedBy, @LastUpdatedDate)", m, SqlCon, SqlTran, DatabaseName);
        }

        public static Guid SelectOrganDesYearMonth(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Returns the id of the detail group whose GroupTypeCode equals YearMonthGroupType,
            // converted by ToGuid.
            return ToGuid(DbHelper.Scalar("SELECT GDetailID FROM tblDetailGroup WHERE GroupTypeCode = @YearMonthGroupType", new { YearMonthGroupType }, SqlCon, SqlTran, DatabaseName));
        }

        public static Guid SelectByDetailID_SubDetailCode(Guid GDetailID, string SubDetailCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Looks up a code within one group only; the same code in another group is not found.
            return ToGuid(DbHelper.Scalar("SELECT GSubDetailID FROM tblSubDetailGroup WHERE GDetailID = @GDetailID AND SubDetailCode = @SubDetailCode",
                new { GDetailID, SubDetailCode }, SqlCon, SqlTran, DatabaseName));
        }

        private static Guid ToGuid(object id)
        {
            // Conversion of the scalar, including a missing value, is left to DbHelper.ConvertTo,
            // and its result is unboxed to Guid.
            return (Guid)DbHelper.ConvertTo(id, typeof(Guid));
        }

        public static List<SubDetailGroupModel> SelectAll(Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<SubDetailGroupModel>("SELECT * FROM tblSubDetailGroup ORDER BY SubDetailCode", null, SqlCon, SqlTran, DatabaseName);
        }

        public static void InsertToOtherDB(List<SubDetailGroupModel> LstSubDetailGroup, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            // Copies the listed accounts by GSubDetailID and keeps their ids, with no renumbering
            // expression.
            DbHelper.CopyToOtherDB("tblSubDetailGroup", "GSubDetailID", "GSubDetailID IN (" + DbHelper.InList(LstSubDetailGroup.Select(m => m.GSubDetailID)) + ")", DestinationSqlConnectionString, DatabaseName);
        }
    }
}
