/*
 * Maintains cost centres in tblCenterBase through DbHelper: insert with a new GcbID, update,
 * delete, a code-uniqueness count, and reads by type or through linked detail accounts. Each
 * centre points at a tblSubDetailGroup row by GSubDetailID. The next centre number comes from
 * SubDetailGroupDAL rather than from this table, so numbering follows the detail-account codes.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class CenterBaseDAL
    {
        public static Guid Insert(string cbCode, string cbName, string cbDesc, int CenterBaseTypeCode, decimal OverheadRate, decimal GroundLevel, decimal Power, int SharingBaseCode,
            Guid GSubDetailID, Guid GCompanyID, decimal OverheadPercent, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The generated GcbID is returned; GCompanyID is stored only here, since Update does
            // not set it.
            Guid GcbID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblCenterBase (GcbID, cbCode, cbName, cbDesc, CenterBaseTypeCode, OverheadRate, GroundLevel, Power, SharingBaseCode, GSubDetailID, GCompanyID, OverheadPercent) " +
                "VALUES (@GcbID, @cbCode, @cbName, @cbDesc, @CenterBaseTypeCode, @OverheadRate, @GroundLevel, @Power, @SharingBaseCode, @GSubDetailID, @GCompanyID, @OverheadPercent)",
                new { GcbID, cbCode, cbName, cbDesc, CenterBaseTypeCode, OverheadRate, GroundLevel, Power, SharingBaseCode, GSubDetailID, GCompanyID, OverheadPercent }, SqlCon, SqlTran, DatabaseName);
            return GcbID;
        }

        public static void Update(Guid GcbID, string cbCode, string cbName, string cbDesc, int CenterBaseTypeCode, decimal OverheadRate, decimal GroundLevel, decimal Power, int SharingBaseCode,
            Guid GSubDetailID, decimal OverheadPercent, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("UPDATE tblCenterBase SET cbCode = @cbCode, cbName = @cbName, cbDesc = @cbDesc, CenterBaseTypeCode = @CenterBaseTypeCode, OverheadRate = @OverheadRate, " +
                "GroundLevel = @GroundLevel, Power = @Power, SharingBaseCode = @SharingBaseCode, GSubDetailID = @GSubDetailID, OverheadPercent = @OverheadPercent WHERE GcbID = @GcbID",
                new { GcbID, cbCode, cbName, cbDesc, CenterBaseTypeCode, OverheadRate, GroundLevel, Power, SharingBaseCode, GSubDetailID, OverheadPercent }, SqlCon, SqlTran, DatabaseName);
        }

        public static void Delete(Guid GcbID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblCenterBase WHERE GcbID = @GcbID", new { GcbID }, SqlCon, SqlTran, DatabaseName);
        }

        public static bool TekrarCenterBaseCode(Guid GcbID, string cbCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // True when another centre already uses cbCode. Excluding GcbID lets an edited centre
            // keep its own code, and a new, unused ID checks the code against all rows. For
            // example, two rows with code 101 give true when either one is checked.
            return Convert.ToInt32(DbHelper.Scalar("SELECT COUNT(*) FROM tblCenterBase WHERE cbCode = @cbCode AND GcbID <> @GcbID", new { GcbID, cbCode }, SqlCon, SqlTran, DatabaseName)) > 0;
        }

        // CenterBaseTypeCode 0: centres of every type.
        public static List<CenterBaseModel> SelectAll(Guid GuCode, int CenterBaseTypeCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // When the parameter is 0, the first test holds for every row, so no type filter
            // applies; any other value returns only centres of that type, in cbCode order.
            return DbHelper.Select<CenterBaseModel>("SELECT * FROM tblCenterBase WHERE @CenterBaseTypeCode = 0 OR CenterBaseTypeCode = @CenterBaseTypeCode ORDER BY cbCode",
                new { CenterBaseTypeCode }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<CenterBaseModel> SelectAllWithSubDetail(Guid GDetailID, Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Inner join: only centres whose GSubDetailID has a tblSubDetailGroup row under the
            // given GDetailID are returned, and centres without such a row are left out.
            return DbHelper.Select<CenterBaseModel>("SELECT c.* FROM tblCenterBase c JOIN tblSubDetailGroup s ON s.GSubDetailID = c.GSubDetailID WHERE s.GDetailID = @GDetailID ORDER BY c.cbCode",
                new { GDetailID }, SqlCon, SqlTran, DatabaseName);
        }

        public static string MaxCenterBaseNo(DetailGroupModel DetailGroupM, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Hands the group to SubDetailGroupDAL.MaxSubDetailCode with the same connection,
            // transaction and database, so the number follows that group's detail-account codes.
            return SubDetailGroupDAL.MaxSubDetailCode(DetailGroupM, SqlCon, SqlTran, DatabaseName);
        }
    }
}
