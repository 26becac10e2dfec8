/*
 * Saves, reads, numbers and soft-deletes accounting vouchers, and builds trial balance reports
 * from their rows. Most reads add the IsDeleted = 0 condition, so a voucher marked by Delete or
 * DeleteByGOperId drops out of them, but SelectDeleted can still read it and Insert can revive it.
 * Insert writes the header itself and hands the rows to SanadradData. It does not check the
 * approval lock; CheckCredSanad enforces that as a separate call, against the latest approved
 * date. Voucher numbers are six-digit zero-padded text per financial year, produced by MaxSanadNo
 * and rewritten by IncreaseSanadNo, ReSanadNo and UpdateSanadNo, and the trial balance methods
 * load the year's rows once and group them in memory in Moroor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using DORSANEX.CommonLibrary;
using JalnovoAccModel;

namespace JalnovoAccData
{
    // Vouchers (tblSanad) and their rows (tblSanadrad). Status "0" is a temporary voucher, "1" an approved one;
    // a deleted voucher stays in the table with IsDeleted set.
    public static class SanadData
    {
        /// <summary>
        /// Filter text for vouchers that are not soft-deleted; it has no table alias, so the
        /// queries that alias tblSanad as s spell out s.IsDeleted = 0 instead.
        /// </summary>
        private const string Live = "IsDeleted = 0";
        /// <summary>
        /// OperKind values with a fixed meaning: the opening voucher, the voucher closing temporary
        /// accounts and the year-closing voucher. They are also keys of OperKindNames, and Moroor
        /// and SMData leave out the two closing kinds by number.
        /// </summary>
        internal const byte OpeningKind = 1, CloseTempKind = 2, CloseYearKind = 3;

        // Saves a new voucher, or replaces an existing one (header and rows, and a deleted one comes back);
        // an empty SanadNo keeps the voucher's number or takes the next number of the year.
        public static Guid Insert(SanadModel Sanad, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // A zero year is taken from the first four characters of SanadDate, so the date must
            // start with a four-digit year, or int.Parse throws.
            if (Sanad.FinancialYear == 0)
                Sanad.FinancialYear = int.Parse(Sanad.SanadDate.Substring(0, 4));
            // The lookup has no IsDeleted filter, so a soft-deleted voucher with this id is found
            // and goes down the update path below, which sets IsDeleted back to 0.
            SanadModel old = Sanad.GSanadID == Guid.Empty ? null : DbHelper.SelectOne<SanadModel>("SELECT * FROM tblSanad WHERE GSanadID = @GSanadID",
                new { Sanad.GSanadID }, SqlCon, SqlTran, DatabaseName);
            // An existing voucher keeps its number only while it stays in the same year. A voucher
            // moved to another year, or a new one, gets MaxSanadNo of its year, for example 000124
            // when the highest live number there is 123.
            if (string.IsNullOrEmpty(Sanad.SanadNo))
                Sanad.SanadNo = old != null && old.FinancialYear == Sanad.FinancialYear ? old.SanadNo : MaxSanadNo(Sanad.FinancialYear, Guid.Empty, SqlCon, SqlTran, DatabaseName);
            // One argument object serves both the INSERT and the UPDATE. An empty id gets a fresh
            // Guid here, null text fields become empty text, and a null Status becomes "0", a
            // temporary voucher.
            var args = new
            {
                GSanadID = Sanad.GSanadID != Guid.Empty ? Sanad.GSanadID : Guid.NewGuid(), Sanad.SanadNo, Sanad.SanadDate, SanadDesc = Sanad.SanadDesc ?? "", Sanad.FinancialYear,
                Status = Sanad.Status ?? "0", Sanad.GOperID, Sanad.OperKind, Sanad.CreatedBy, CreatedDate = Sanad.CreatedDate ?? "", Sanad.LastUpdatedBy,
                LastUpdatedDate = Sanad.LastUpdatedDate ?? "", Sanad.OkBy, OkDate = Sanad.OkDate ?? ""
            };
            // No stored row means an insert; this also holds when the caller supplied an id that
            // is not in the table, and the row is then stored under that id.
            if (old == null)
                DbHelper.Execute("INSERT INTO tblSanad (GSanadID, SanadNo, SanadDate, SanadDesc, FinancialYear, Status, GOperID, OperKind, CreatedBy, CreatedDate, LastUpdatedBy, " +
                    "LastUpdatedDate, OkBy, OkDate, IsDeleted) VALUES (@GSanadID, @SanadNo, @SanadDate, @SanadDesc, @FinancialYear, @Status, @GOperID, @OperKind, @CreatedBy, " +
                    "@CreatedDate, @LastUpdatedBy, @LastUpdatedDate, @OkBy, @OkDate, 0)", args, SqlCon, SqlTran, DatabaseName);
            else
            {
                // CreatedBy and CreatedDate are left out of the update so the first creator stays;
                // the deletion fields are cleared together with IsDeleted.
                DbHelper.Execute("UPDATE tblSanad SET SanadNo = @SanadNo, SanadDate = @SanadDate, SanadDesc = @SanadDesc, FinancialYear = @FinancialYear, Status = @Status, " +
                    "GOperID = @GOperID, OperKind = @OperKind, LastUpdatedBy = @LastUpdatedBy, LastUpdatedDate = @LastUpdatedDate, OkBy = @OkBy, OkDate = @OkDate, " +
                    "IsDeleted = 0, DeletedBy = NULL, DeletedDate = NULL WHERE GSanadID = @GSanadID", args, SqlCon, SqlTran, DatabaseName);
                // The stored rows are removed before the model's rows are written below, so an
                // update replaces the rows instead of adding to them.
                SanadradData.DeleteBySanadID(args.GSanadID, SqlCon, SqlTran, DatabaseName);
            }
            // Writing the id back lets the caller read the new voucher's id from the model as well
            // as from the return value.
            Sanad.GSanadID = args.GSanadID;
            // Rows are written on both paths, all under the final id.
            SanadradData.Insert(Sanad.GSanadID, Sanad.lstSanadrad, SqlCon, SqlTran, DatabaseName);
            return Sanad.GSanadID;
        }

        // Keeps the voucher as deleted, with who deleted it and when.
        public static void Delete(Guid GSanadID, Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The row stays in tblSanad with IsDeleted = 1, so the Live-filtered reads stop
            // returning it while SelectDeleted still can; the deletion date comes from
            // AHelper.ToShamsi of the current time.
            DbHelper.Execute("UPDATE tblSanad SET IsDeleted = 1, DeletedBy = @GuCode, DeletedDate = @Today WHERE GSanadID = @GSanadID",
                new { GSanadID, GuCode, Today = AHelper.ToShamsi(DateTime.Now) }, SqlCon, SqlTran, DatabaseName);
        }

        public static void DeleteByGOperId(Guid GOperID, int OperKind, Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Every live voucher of the given operation and kind is marked; the Live condition
            // leaves already deleted ones with their first DeletedBy and DeletedDate.
            DbHelper.Execute("UPDATE tblSanad SET IsDeleted = 1, DeletedBy = @GuCode, DeletedDate = @Today WHERE GOperID = @GOperID AND OperKind = @OperKind AND " + Live,
                new { GOperID, OperKind, GuCode, Today = AHelper.ToShamsi(DateTime.Now) }, SqlCon, SqlTran, DatabaseName);
        }

        public static SanadModel Select(Guid GSanadID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // WithRows passes null through, so a missing or deleted voucher gives null instead of
            // an empty model.
            return WithRows(DbHelper.SelectOne<SanadModel>("SELECT * FROM tblSanad WHERE GSanadID = @GSanadID AND " + Live, new { GSanadID }, SqlCon, SqlTran, DatabaseName),
                SqlCon, SqlTran, DatabaseName);
        }

        public static SanadModel SelectByOperID_OperKind(Guid GOperID, int OperKind, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return WithRows(DbHelper.SelectOne<SanadModel>("SELECT * FROM tblSanad WHERE GOperID = @GOperID AND OperKind = @OperKind AND " + Live,
                new { GOperID, OperKind }, SqlCon, SqlTran, DatabaseName), SqlCon, SqlTran, DatabaseName);
        }

        // Refuses to save or delete (Kind 2) a voucher that is approved, or one dated before an approved voucher.
        public static void CheckCredSanad(SanadModel Sanad, byte Kind, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The stored voucher is checked first, both for approval and for the earlier of its
            // old and new date. Then the new date is checked on its own, which also covers a
            // voucher not stored yet, since the overload below returns early for it.
            CheckCredSanad(Sanad.GSanadID, Sanad.SanadDate, Kind, SqlCon, SqlTran, DatabaseName);
            CheckDate(Sanad.SanadDate, Kind, SqlCon, SqlTran, DatabaseName);
        }

        public static void CheckCredSanad(Guid GSanadID, string SanadDate, byte Kind, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            SanadModel old = DbHelper.SelectOne<SanadModel>("SELECT * FROM tblSanad WHERE GSanadID = @GSanadID AND " + Live, new { GSanadID }, SqlCon, SqlTran, DatabaseName);
            // A voucher that is not stored, or is deleted, has no approval to protect, so only the
            // caller's own date check applies to it.
            if (old == null)
                return;
            // Approval is Status "1"; any change to such a voucher is refused with a message
            // naming its number.
            if (old.Status == "1")
                throw new Exception("سند شماره " + old.SanadNo + " تایید شده است و امکان " + ActionName(Kind) + " آن وجود ندارد.");
            // The earlier of the stored and new dates, in ordinal text order, is checked, so
            // moving a voucher out of an approved period is refused as well as moving one into it.
            // A null new date checks the stored date. For example, with the stored date before the
            // last approved date and the new date after it, the stored date is checked and the
            // change is refused.
            CheckDate(string.CompareOrdinal(old.SanadDate, SanadDate ?? old.SanadDate) < 0 ? old.SanadDate : SanadDate ?? old.SanadDate, Kind, SqlCon, SqlTran, DatabaseName);
        }

        private static void CheckDate(string SanadDate, byte Kind, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            // The latest date of any live approved voucher; dates are compared as text, so the
            // order holds only while they all share one fixed-width format.
            object last = DbHelper.Scalar("SELECT MAX(SanadDate) FROM tblSanad WHERE Status = '1' AND " + Live, null, SqlCon, SqlTran, DatabaseName);
            // A date equal to the last approved date passes, since only a strictly later approved
            // date refuses. With no approved voucher MAX is NULL, which leads to no refusal
            // whether it comes back as null or as DBNull, whose text is empty.
            if (last != null && string.CompareOrdinal(last.ToString(), SanadDate) > 0)
                throw new Exception("اسناد تا تاریخ " + last + " تایید شده اند و امکان " + ActionName(Kind) + " سند در تاریخ " + SanadDate + " وجود ندارد.");
        }

        private static string ActionName(byte Kind)
        {
            // A Kind equal to FormConstant.SanadRadif.FromDarLast gets the delete wording in the
            // messages above, and any other kind gets the save wording.
            return Kind == (byte)FormConstant.SanadRadif.FromDarLast ? "حذف" : "ثبت";
        }

        // Next voucher number of the year, six digits.
        public static string MaxSanadNo(int FinancialYear, Guid gCompanyID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The numbers are cast to INT for the maximum, so the comparison is numeric, and only
            // live vouchers of the year count.
            object max = DbHelper.Scalar("SELECT MAX(CAST(SanadNo AS INT)) FROM tblSanad WHERE FinancialYear = @FinancialYear AND " + Live,
                new { FinancialYear }, SqlCon, SqlTran, DatabaseName);
            // A null maximum counts as 0 and gives 000001, and 123 gives 000124. PadLeft never
            // cuts, so 999999 gives the seven-digit 1000000.
            return (Convert.ToInt64(max ?? 0) + 1).ToString().PadLeft(6, '0');
        }

        public static SanadModel Exists(string sanadNo, int accYear, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Returns null when the year has no live voucher with this number; the number is
            // matched as text, so it must carry the same zero padding.
            return DbHelper.SelectOne<SanadModel>("SELECT * FROM tblSanad WHERE SanadNo = @sanadNo AND FinancialYear = @accYear AND " + Live,
                new { sanadNo, accYear }, SqlCon, SqlTran, DatabaseName);
        }

        public static SanadCriteria GetCriteria(int accYear, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // An aggregate without GROUP BY always yields one row, so a year with no vouchers
            // gives Count 0 and null bounds. The number bounds are the text minimum and maximum,
            // which follow numeric order only while every number has the same padded width.
            return DbHelper.SelectOne<SanadCriteria>("SELECT @accYear AS FinancialYear, MIN(SanadNo) AS FromSanadNo, MAX(SanadNo) AS ToSanadNo, MIN(SanadDate) AS FromDate, " +
                "MAX(SanadDate) AS ToDate, COUNT(*) AS Count FROM tblSanad WHERE FinancialYear = @accYear AND " + Live, new { accYear }, SqlCon, SqlTran, DatabaseName);
        }

        public static SanadModel SelectDeleted(Guid GSanadID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return WithRows(DbHelper.SelectOne<SanadModel>("SELECT * FROM tblSanad WHERE GSanadID = @GSanadID AND IsDeleted = 1", new { GSanadID }, SqlCon, SqlTran, DatabaseName),
                SqlCon, SqlTran, DatabaseName);
        }

        public static void UpdateStatus(SanadModel mdl, string status, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // An empty LastUpdatedDate on the model is filled with today's date; other columns,
            // including OkBy and OkDate, keep their stored values.
            DbHelper.Execute("UPDATE tblSanad SET Status = @status, LastUpdatedBy = @LastUpdatedBy, LastUpdatedDate = @LastUpdatedDate WHERE GSanadID = @GSanadID",
                new { mdl.GSanadID, status, mdl.LastUpdatedBy, LastUpdatedDate = string.IsNullOrEmpty(mdl.LastUpdatedDate) ? AHelper.ToShamsi(DateTime.Now) : mdl.LastUpdatedDate },
                SqlCon, SqlTran, DatabaseName);
        }

        // Approves the voucher: from then on CheckCredSanad refuses changing it or any voucher dated before it.
        public static void OkSanad(SanadModel SanadM, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // An empty OkDate on the model is filled with today's date.
            DbHelper.Execute("UPDATE tblSanad SET Status = '1', OkBy = @OkBy, OkDate = @OkDate WHERE GSanadID = @GSanadID",
                new { SanadM.GSanadID, SanadM.OkBy, OkDate = string.IsNullOrEmpty(SanadM.OkDate) ? AHelper.ToShamsi(DateTime.Now) : SanadM.OkDate }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<SanadModel> SelectAll(int year, Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // List adds the row count of each voucher as Count.
            return List("s.IsDeleted = 0 AND s.FinancialYear = @year ORDER BY s.SanadNo", new { year }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<SanadModel> SelectAllDeleted(int year, Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return List("s.IsDeleted = 1 AND s.FinancialYear = @year ORDER BY s.SanadNo", new { year }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<SanadModel> SelectAllWithOperKindName(int year, Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return Named(SelectAll(year, GuCode, SqlCon, SqlTran, DatabaseName));
        }

        // The vouchers of a date range in date order, with the name of their operation and their period (فصل, a quarter of the year).
        public static List<SanadModel> SelectAllWithOperKindNameAndFasl(int year, string fromDate, string toDate, Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null,
            string DatabaseName = "")
        {
            // Takes the live vouchers of the year dated fromDate to toDate inclusive, comparing
            // dates as text, in date order and then by number within a day.
            List<SanadModel> list = Named(List("s.IsDeleted = 0 AND s.FinancialYear = @year AND s.SanadDate >= @fromDate AND s.SanadDate <= @toDate ORDER BY s.SanadDate, s.SanadNo",
                new { year, fromDate, toDate }, SqlCon, SqlTran, DatabaseName));
            foreach (SanadModel Sanad in list)
                Sanad.Fasl = (int.Parse(Sanad.SanadDate.Substring(5, 2)) - 1) / 3 + 1;
            return list;
        }

        public static List<SanadModel> SelectByDate(int FinancialYear, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Same live vouchers as SelectbyFinancialYearList but in date order; SelectAllForTajmi
            // relies on this order.
            return List("s.IsDeleted = 0 AND s.FinancialYear = @FinancialYear ORDER BY s.SanadDate, s.SanadNo", new { FinancialYear }, SqlCon, SqlTran, DatabaseName);
        }

        // strListGSanadID: ids separated by commas, each may be in quotes
        public static List<SanadModel> SelectByListSanadID(string strListGSanadID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Each item is stripped of spaces and single quotes, parsed as a Guid and quoted
            // again, so input such as " 'a' ,b" becomes a quoted IN list; an item that is not a
            // Guid makes Guid.Parse throw.
            string ids = string.Join(", ", strListGSanadID.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(id => "'" + Guid.Parse(id.Trim(' ', '\'')) + "'"));
            // Empty input, or input of only commas, leaves no ids; returning here avoids running
            // the query with an empty IN ().
            if (ids == "")
                return new List<SanadModel>();
            return List("s.IsDeleted = 0 AND s.GSanadID IN (" + ids + ") ORDER BY s.SanadDate, s.SanadNo", null, SqlCon, SqlTran, DatabaseName);
        }

        public static DataSet SelectbyFinancialYear(int FinancialYear, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Same vouchers and Count column as SelectbyFinancialYearList, returned as a DataSet.
            return DbHelper.SelectDataSet(ListSql + "WHERE s.IsDeleted = 0 AND s.FinancialYear = @FinancialYear ORDER BY s.SanadNo", new { FinancialYear }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<SanadModel> SelectbyFinancialYearList(int FinancialYear, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return List("s.IsDeleted = 0 AND s.FinancialYear = @FinancialYear ORDER BY s.SanadNo", new { FinancialYear }, SqlCon, SqlTran, DatabaseName);
        }

        // How many vouchers of the year are in each status.
        public static DataSet SelectbyFinancialYear_Status(int FinancialYear, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectDataSet("SELECT Status, COUNT(*) AS Count FROM tblSanad WHERE IsDeleted = 0 AND FinancialYear = @FinancialYear GROUP BY Status ORDER BY Status",
                new { FinancialYear }, SqlCon, SqlTran, DatabaseName);
        }

        // The year's vouchers with their rows, to be merged into the second numbering.
        public static List<SanadModel> SelectAllForTajmi(int year, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The date order from SelectByDate is kept; WithRows then runs one rows query per
            // voucher and fills lstSanadrad in place.
            List<SanadModel> list = SelectByDate(year, SqlCon, SqlTran, DatabaseName);
            foreach (SanadModel Sanad in list)
                WithRows(Sanad, SqlCon, SqlTran, DatabaseName);
            return list;
        }

        public static void UpdateSanadNo(string fromSanadNo, string toSanadNo, int accYear, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Every live voucher of the year whose number equals fromSanadNo is renumbered,
            // matching the number as text.
            DbHelper.Execute("UPDATE tblSanad SET SanadNo = @toSanadNo WHERE SanadNo = @fromSanadNo AND FinancialYear = @accYear AND " + Live,
                new { fromSanadNo, toSanadNo, accYear }, SqlCon, SqlTran, DatabaseName);
        }

        public static void UpdateSanadNo(string fromSanadNo, string toSanadNo, int accYear, string SanadDate, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Like the overload above, but the voucher's date is set as well.
            DbHelper.Execute("UPDATE tblSanad SET SanadNo = @toSanadNo, SanadDate = @SanadDate WHERE SanadNo = @fromSanadNo AND FinancialYear = @accYear AND " + Live,
                new { fromSanadNo, toSanadNo, accYear, SanadDate }, SqlCon, SqlTran, DatabaseName);
        }

        // Makes room at number SanadNoTo for the voucher leaving SanadNoFrom: the vouchers in between move one number towards SanadNoFrom.
        public static void IncreaseSanadNo(string SanadNoTo, string SanadNoFrom, int accYear, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // step is the direction the vouchers in between move: up by one when the target is the
            // smaller number, down by one when it is the larger.
            long to = long.Parse(SanadNoTo), from = long.Parse(SanadNoFrom), step = to < from ? 1 : -1;
            // Numbered is read in full before any update, so each voucher is matched on the number
            // it had at the start.
            foreach (SanadModel Sanad in Numbered(accYear, SqlCon, SqlTran, DatabaseName))
            {
                long no = long.Parse(Sanad.SanadNo);
                // With to=3 and from=7, vouchers 3-6 become 4-7 and number 3 is free; with to=9
                // and from=4, vouchers 5-9 become 4-8 and number 9 is free. The voucher at
                // SanadNoFrom is not touched, so unless it was moved beforehand it ends up sharing
                // its number with its moved neighbour.
                if (to < from ? no >= to && no < from : no > from && no <= to)
                    SetSanadNo("tblSanad", Sanad.GSanadID, (no + step).ToString().PadLeft(6, '0'), SqlCon, SqlTran, DatabaseName);
            }
        }

        // Numbers the vouchers from FromSanadNo on again, in date order.
        public static void ReSanadNo(string FromSanadNo, int Year, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Only vouchers numbered at or above FromSanadNo take part. They are ordered by date
            // in ordinal text order, then by old number, and materialised with ToList before the
            // updates begin.
            long no = long.Parse(FromSanadNo);
            foreach (SanadModel Sanad in Numbered(Year, SqlCon, SqlTran, DatabaseName).Where(x => long.Parse(x.SanadNo) >= no).OrderBy(x => x.SanadDate, StringComparer.Ordinal)
                .ThenBy(x => long.Parse(x.SanadNo)).ToList())
                SetSanadNo("tblSanad", Sanad.GSanadID, (no++).ToString().PadLeft(6, '0'), SqlCon, SqlTran, DatabaseName);
        }

        // Merging: the rows of the listed vouchers move to the (saved) voucher Sanad, and the listed vouchers go.
        public static void InsertEdgham(SanadModel Sanad, List<SanadModel> lstSanads, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The target voucher is skipped, so its own rows stay and it is not removed even if it
            // appears in lstSanads.
            foreach (SanadModel old in lstSanads.Where(x => x.GSanadID != Sanad.GSanadID))
            {
                // The rows are moved before their voucher is removed, so no row is left pointing
                // at a removed voucher.
                DbHelper.Execute("UPDATE tblSanadrad SET GSanadID = @New WHERE GSanadID = @Old", new { New = Sanad.GSanadID, Old = old.GSanadID }, SqlCon, SqlTran, DatabaseName);
                // A hard DELETE rather than the IsDeleted flag: merged vouchers are gone from
                // tblSanad, and SelectDeleted cannot find them.
                DbHelper.Execute("DELETE FROM tblSanad WHERE GSanadID = @GSanadID", new { old.GSanadID }, SqlCon, SqlTran, DatabaseName);
            }
        }

        // The second numbering: merged vouchers kept in tblSanad2 with their rows in tblSanad2rad.
        public static Guid Insert_Sanad2(SanadModel CurrentSanad, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Always a new id, so each call adds a voucher to tblSanad2 and never replaces one.
            Guid GSanadID = Guid.NewGuid();
            // A zero year is taken from the first four characters of SanadDate, as in Insert.
            int FinancialYear = CurrentSanad.FinancialYear != 0 ? CurrentSanad.FinancialYear : int.Parse(CurrentSanad.SanadDate.Substring(0, 4));
            // tblSanad2 has its own numbering per year, with no deletion filter; a null maximum
            // gives 000001.
            object max = DbHelper.Scalar("SELECT MAX(CAST(SanadNo AS INT)) FROM tblSanad2 WHERE FinancialYear = @FinancialYear", new { FinancialYear }, SqlCon, SqlTran, DatabaseName);
            DbHelper.Execute("INSERT INTO tblSanad2 (GSanadID, SanadNo, SanadDate, SanadDesc, FinancialYear, Status, CreatedBy, CreatedDate) VALUES (@GSanadID, @SanadNo, @SanadDate, " +
                "@SanadDesc, @FinancialYear, @Status, @CreatedBy, @CreatedDate)",
                new { GSanadID, SanadNo = (Convert.ToInt64(max ?? 0) + 1).ToString().PadLeft(6, '0'), CurrentSanad.SanadDate, SanadDesc = CurrentSanad.SanadDesc ?? "", FinancialYear,
                    Status = CurrentSanad.Status ?? "0", CurrentSanad.CreatedBy, CreatedDate = CurrentSanad.CreatedDate ?? AHelper.ToShamsi(DateTime.Now) }, SqlCon, SqlTran, DatabaseName);
            // A null row list stores a header without rows.
            foreach (SanadradModel row in CurrentSanad.lstSanadrad ?? new List<SanadradModel>())
                DbHelper.Execute("INSERT INTO tblSanad2rad (GSanadID, GAccID, GSubDetailID, GSubDetailID5, GSubDetailID6, Debit, Credit, Description, GCurrencyTypeID, CurrencyPrice, " +
                    "CurrencyRate) VALUES (@GSanadID, @GAccID, @GSubDetailID, @GSubDetailID5, @GSubDetailID6, @Debit, @Credit, @Description, @GCurrencyTypeID, @CurrencyPrice, @CurrencyRate)",
                    new { GSanadID, row.GAccID, row.GSubDetailID, row.GSubDetailID5, row.GSubDetailID6, row.Debit, row.Credit, Description = row.Description ?? "", row.GCurrencyTypeID,
                        row.CurrencyPrice, row.CurrencyRate }, SqlCon, SqlTran, DatabaseName);
            return GSanadID;
        }

        public static List<SanadModel> SelectAllSanad2(int year, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<SanadModel>("SELECT * FROM tblSanad2 WHERE FinancialYear = @year ORDER BY SanadDate, SanadNo", new { year }, SqlCon, SqlTran, DatabaseName);
        }

        public static void ReSanad2No(Guid GSanadID, string SanadNo, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The number is stored as given, with no padding or duplicate check.
            SetSanadNo("tblSanad2", GSanadID, SanadNo, SqlCon, SqlTran, DatabaseName);
        }

        // The remaining balance of each account (with its detail accounts) of lstCodes that holds the currency, up to the rate's date:
        // Debit and Credit in rials, CurrencyPrice the remaining currency amount (negative when credit), CurrencyRate the new rate.
        public static List<SanadradModel> GetListRemainOfCurrency(CurrencyPriceModel mdl, List<AccountCodeModel> lstCodes, SqlConnection SqlCon = null, SqlTransaction SqlTran = null,
            string DatabaseName = "")
        {
            // No accounts means no query, since an empty IN () would not be valid SQL.
            if (lstCodes == null || lstCodes.Count == 0)
                return new List<SanadradModel>();
            // Gives 1 for rows in the requested currency and 0 otherwise. It is used both to sum
            // only that currency's amounts and, in HAVING, to keep only groups with at least one
            // such row.
            string InCurrency = "CASE WHEN r.GCurrencyTypeID = @GCurrencyTypeID THEN 1 ELSE 0 END";
            // Groups are per account and its three detail ids. Debit and Credit sum all rows of
            // the group in any currency, while CurrencyPrice adds debit rows and subtracts the
            // rest: 100 on a debit row and 30 on a credit row give 70. Rows are taken up to
            // EffectiveDate, in the year given by its first four characters.
            List<SanadradModel> list = DbHelper.Select<SanadradModel>("SELECT r.GAccID, c.AccCode, c.AccName, c.AccKind, r.GSubDetailID, r.GSubDetailID5, r.GSubDetailID6, " +
                "SUM(r.Debit) AS Debit, SUM(r.Credit) AS Credit, SUM(" + InCurrency + " * CASE WHEN r.Debit > 0 THEN r.CurrencyPrice ELSE -r.CurrencyPrice END) AS CurrencyPrice " +
                "FROM tblSanadrad r JOIN tblSanad s ON s.GSanadID = r.GSanadID LEFT JOIN tblCoding c ON c.GAccID = r.GAccID " +
                "WHERE s.IsDeleted = 0 AND s.FinancialYear = @FinancialYear AND s.SanadDate <= @EffectiveDate AND r.GAccID IN (" +
                DbHelper.InList(lstCodes.Select(c => c.GAccID)) + ") " +
                "GROUP BY r.GAccID, c.AccCode, c.AccName, c.AccKind, r.GSubDetailID, r.GSubDetailID5, r.GSubDetailID6 HAVING SUM(" + InCurrency + ") > 0 ORDER BY c.AccCode",
                new { mdl.GCurrencyTypeID, mdl.EffectiveDate, FinancialYear = int.Parse(mdl.EffectiveDate.Substring(0, 4)) }, SqlCon, SqlTran, DatabaseName);
            // Every row is stamped with the requested currency and with mdl.Price as CurrencyRate,
            // neither of which the query selects.
            foreach (SanadradModel row in list)
            {
                row.GCurrencyTypeID = mdl.GCurrencyTypeID;
                row.CurrencyRate = mdl.Price;
            }
            return list;
        }

        // Trial balance (موازنه). Levels: 1-3 accounts (گروه، کل، معین), 4-6 the detail accounts of the rows, 7 and up the currencies.
        // Rows dated before FDate (taken only when FirstPrice) and the rows of the opening voucher GFirstSanadID make the first (opening) amounts.
        // The vouchers closing the temporary accounts and the year are left out unless CloseTempSanad / CloseYearSanad (and IsERP for the year).
        // ShowZero false leaves out lines whose remaining balance is nil; LenCode > 0 sums detail accounts by the first LenCode characters of their code.
        public static List<MorrorModel> SelectAccMoroor(int levelCode, int FinancialYear, string FDate, string TDate, Guid GuCode, bool IsERP, Guid GFirstSanadID, int LenCode,
            bool FirstPrice, bool ShowZero, Guid GParentId, bool CloseTempSanad, bool CloseYearSanad)
        {
            // Rows are kept when GParentId is empty or is one of the row's level 1-3 ancestors, so
            // a parent shows the lines of everything under it.
            return Moroor(levelCode, m => GParentId == Guid.Empty || m.Acc.Contains(GParentId), FinancialYear, FDate, TDate, IsERP, GFirstSanadID, LenCode, FirstPrice, ShowZero,
                CloseTempSanad, CloseYearSanad);
        }

        public static List<MorrorModel> SelectTafzilMoroor(int levelCode, int FinancialYear, string FDate, string TDate, Guid GuCode, bool IsERP, Guid GFirstSanadID, int LenCode,
            bool FirstPrice, bool ShowZero, Guid GDetailId, bool CloseTempSanad, bool CloseYearSanad)
        {
            // Every row passes the filter. GDetailId limits the detail names to that group when
            // levelCode is 4-6, which drops the rows of other groups.
            return Moroor(levelCode, m => true, FinancialYear, FDate, TDate, IsERP, GFirstSanadID, LenCode, FirstPrice, ShowZero, CloseTempSanad, CloseYearSanad, GDetailId);
        }

        public static List<MorrorModel> SelectArziMoroor(int levelCode, int FinancialYear, string FDate, string TDate, Guid GuCode, bool IsERP, Guid GFirstSanadID, int LenCode,
            bool FirstPrice, bool ShowZero, bool CloseTempSanad, bool CloseYearSanad)
        {
            // No filter is applied; at levels 7 and up the lines are per currency.
            return Moroor(levelCode, m => true, FinancialYear, FDate, TDate, IsERP, GFirstSanadID, LenCode, FirstPrice, ShowZero, CloseTempSanad, CloseYearSanad);
        }

        // Breakdown of the account GAccId (and the accounts under it) by the level MainLevelCode.
        public static List<MorrorModel> SelectMoroorAccRiz(int MainLevelCode, Guid GAccId, int FinancialYear, string FDate, string TDate, Guid GuCode, bool IsERP, Guid GFirstSanadID,
            int LenCode, bool FirstPrice, bool ShowZero, bool CloseTempSanad, bool CloseYearSanad)
        {
            // Containment is tested on the row's recorded ancestors in Acc, which hold only level
            // 1-3 accounts, so GAccId must be an account of level 1-3.
            return Moroor(MainLevelCode, m => m.Acc.Contains(GAccId), FinancialYear, FDate, TDate, IsERP, GFirstSanadID, LenCode, FirstPrice, ShowZero, CloseTempSanad, CloseYearSanad);
        }

        // Breakdown of the detail account GAccId (at detail level levelCode) by the level MainLevelCode.
        public static List<MorrorModel> SelectMoroorTafzilRiz(int levelCode, int MainLevelCode, Guid GAccId, int FinancialYear, string FDate, string TDate, Guid GuCode, bool IsERP,
            Guid GFirstSanadID, int LenCode, bool FirstPrice, bool ShowZero, bool CloseTempSanad, bool CloseYearSanad)
        {
            // levelCode picks which of the row's keys is compared with GAccId, through
            // Movement.Key; MainLevelCode is only the grouping level.
            return Moroor(MainLevelCode, m => m.Key(levelCode) == GAccId, FinancialYear, FDate, TDate, IsERP, GFirstSanadID, LenCode, FirstPrice, ShowZero, CloseTempSanad, CloseYearSanad);
        }

        // Breakdown of the currency GAccId by the level MainLevelCode.
        public static List<MorrorModel> SelectMoroorArziRiz(int levelCode, int MainLevelCode, Guid GAccId, int FinancialYear, string FDate, string TDate, Guid GuCode, bool IsERP,
            Guid GFirstSanadID, int LenCode, bool FirstPrice, bool ShowZero, bool CloseTempSanad, bool CloseYearSanad)
        {
            // Rows are matched on their currency id directly, then grouped at MainLevelCode.
            return Moroor(MainLevelCode, m => m.GCurrencyTypeID == GAccId, FinancialYear, FDate, TDate, IsERP, GFirstSanadID, LenCode, FirstPrice, ShowZero, CloseTempSanad, CloseYearSanad);
        }

        /// <summary>
        /// One voucher row with its voucher's id and date, plus two values that Moroor fills: First
        /// and the account's ancestors in Acc.
        /// </summary>
        private class Movement
        {
            public Guid GSanadID { get; set; }
            public string SanadDate { get; set; }
            public Guid GAccID { get; set; }
            public Guid GSubDetailID { get; set; }
            public Guid GSubDetailID5 { get; set; }
            public Guid GSubDetailID6 { get; set; }
            public Guid GCurrencyTypeID { get; set; }
            public decimal Debit { get; set; }
            public decimal Credit { get; set; }
            public decimal CurrencyPrice { get; set; }
            /// <summary>
            /// True when the row belongs to the opening amounts rather than to the period.
            /// </summary>
            public bool First { get; set; }
            /// <summary>
            /// Indexed by account level: slots 1-3 hold the row's account and its ancestors at
            /// those levels, and slot 0 stays empty.
            /// </summary>
            public Guid[] Acc { get; set; } = new Guid[4];

            public Guid Key(int Level)
            {
                // Levels 1-3 pick the ancestor slot, with levels 0 and below falling back to slot
                // 1. Levels 4-6 pick one of the three detail ids, and anything higher picks the
                // currency; for example, level 2 gives Acc[2] and level 5 gives GSubDetailID5.
                return Level <= 3 ? Acc[Math.Max(Level, 1)] : Level == 4 ? GSubDetailID : Level == 5 ? GSubDetailID5 : Level == 6 ? GSubDetailID6 : GCurrencyTypeID;
            }
        }

        /// <summary>
        /// One query brings all live rows of the year up to TDate, and the chart of accounts fills
        /// each row's ancestors. The rows are then filtered, grouped by the key of Level and summed
        /// in memory. No connection, transaction or database name is passed to DbHelper here,
        /// matching the public trial balance methods, which take none.
        /// </summary>
        private static List<MorrorModel> Moroor(int Level, Func<Movement, bool> Filter, int FinancialYear, string FDate, string TDate, bool IsERP, Guid GFirstSanadID, int LenCode,
            bool FirstPrice, bool ShowZero, bool CloseTempSanad, bool CloseYearSanad, Guid GDetailId = default(Guid))
        {
            string where = "s.IsDeleted = 0 AND s.FinancialYear = @FinancialYear AND s.SanadDate <= @TDate";
            // Without FirstPrice, rows before FDate are left out except those of the opening
            // voucher GFirstSanadID, so the opening amounts come only from that voucher.
            if (!FirstPrice)
                where += " AND (s.SanadDate >= @FDate OR s.GSanadID = @GFirstSanadID)";
            // Rows of the voucher closing temporary accounts are included only when CloseTempSanad
            // is set.
            if (!CloseTempSanad)
                where += " AND s.OperKind <> " + CloseTempKind;
            // The year-closing voucher needs both CloseYearSanad and IsERP; if either is false it
            // is left out.
            if (!CloseYearSanad || !IsERP)
                where += " AND s.OperKind <> " + CloseYearKind;
            List<Movement> rows = DbHelper.Select<Movement>("SELECT s.GSanadID, s.SanadDate, r.GAccID, r.GSubDetailID, r.GSubDetailID5, r.GSubDetailID6, r.GCurrencyTypeID, r.Debit, " +
                "r.Credit, r.CurrencyPrice FROM tblSanadrad r JOIN tblSanad s ON s.GSanadID = r.GSanadID WHERE " + where, new { FinancialYear, FDate, TDate, GFirstSanadID }, null, null, "");
            // The whole chart of accounts, keyed by GAccID, used for the ancestor walk and for the
            // level 1-3 names.
            Dictionary<Guid, AccountCodeModel> accounts = DbHelper.Select<AccountCodeModel>("SELECT * FROM tblCoding", null, null, null, "").ToDictionary(a => a.GAccID);
            foreach (Movement m in rows)
            {
                // Opening voucher rows and rows dated before FDate, in ordinal text order, go to
                // the first amounts; with FirstPrice false only the opening voucher's rows can
                // fall before FDate.
                m.First = m.GSanadID == GFirstSanadID || string.CompareOrdinal(m.SanadDate, FDate) < 0;
                // Walks up GParentID from the row's account, storing each account in the slot of
                // its level. It stops at an unknown id, at a level outside 1-3 or at a slot
                // already filled, which also ends the walk if parent links loop. For example, a
                // level-3 account with a level-2 parent and a level-1 grandparent fills Acc[3],
                // Acc[2] and Acc[1].
                for (Guid id = m.GAccID; accounts.TryGetValue(id, out AccountCodeModel a) && a.AccLevel >= 1 && a.AccLevel <= 3 && m.Acc[a.AccLevel] == Guid.Empty; id = a.GParentID)
                    m.Acc[a.AccLevel] = id;
            }

            Dictionary<Guid, string[]> names;
            // names maps each key of the chosen level to its code at index 0 and its name at index
            // 1: accounts for levels up to 3, detail accounts for 4-6 (only those of GDetailId's
            // group when it is given), and currencies above.
            if (Level <= 3)
                names = accounts.Values.ToDictionary(a => a.GAccID, a => new[] { a.AccCode, a.AccName });
            else if (Level <= 6)
                names = DbHelper.Select<SubDetailGroupModel>("SELECT * FROM tblSubDetailGroup", null, null, null, "").Where(d => GDetailId == Guid.Empty || d.GDetailID == GDetailId)
                    .ToDictionary(d => d.GSubDetailID, d => new[] { d.SubDetailCode, d.SubDetailName });
            else
                names = DbHelper.Select<CurrencyTypeModel>("SELECT * FROM tblCurrencyType", null, null, null, "")
                    .ToDictionary(c => c.GCurrencyTypeID, c => new[] { c.CurrencyTypeEName ?? c.CurrencyTypeName, c.CurrencyTypeName });

            // Cutting by code prefix applies only to detail levels 4-6.
            bool cut = LenCode > 0 && Level >= 4 && Level <= 6;
            List<MorrorModel> lines = new List<MorrorModel>();
            // Rows whose key at Level has no entry in names are dropped. The rest are grouped by
            // key, or, when cutting, by the first LenCode characters of the detail code, so with
            // LenCode 3 the codes 10101 and 10102 fall into one line, 101.
            foreach (var g in rows.Where(Filter).Where(m => names.ContainsKey(m.Key(Level))).GroupBy(m => cut ? Prefix(names[m.Key(Level)][0], LenCode) : m.Key(Level).ToString()))
            {
                // When cutting, the line takes the id of a detail account whose code equals the
                // prefix itself, if there is one. Otherwise it takes the first row's own detail
                // account, whose name then labels the line.
                Guid id = cut ? names.Where(n => n.Value[0] == g.Key).Select(n => n.Key).DefaultIfEmpty(g.First().Key(Level)).First() : g.First().Key(Level);
                MorrorModel line = new MorrorModel
                {
                    ID = id, Code = cut ? g.Key : names[id][0], Name = names[id][1],
                    FirstDebit = g.Where(m => m.First).Sum(m => m.Debit), FirstCredit = g.Where(m => m.First).Sum(m => m.Credit),
                    Debit = g.Where(m => !m.First).Sum(m => m.Debit), Credit = g.Where(m => !m.First).Sum(m => m.Credit),
                    CurrencyPrice = g.Sum(m => m.Debit > 0 ? m.CurrencyPrice : -m.CurrencyPrice)
                };
                // Net balance over first and period amounts: FirstDebit 500, Debit 200,
                // FirstCredit 100 and Credit 800 give -200, so RemainCredit is 200 and RemainDebit
                // 0.
                decimal remain = line.FirstDebit + line.Debit - line.FirstCredit - line.Credit;
                line.RemainDebit = remain > 0 ? remain : 0;
                line.RemainCredit = remain < 0 ? -remain : 0;
                // A line with a zero net balance is listed only with ShowZero, even when it had
                // movement.
                if (ShowZero || remain != 0)
                    lines.Add(line);
            }
            // Lines are sorted by code in ordinal text order, so 10 comes before 9.
            return lines.OrderBy(l => l.Code, StringComparer.Ordinal).ToList();
        }

        private static string Prefix(string Code, int Length)
        {
            // Codes no longer than Length stay whole, so a short code forms its own group.
            return Code.Length > Length ? Code.Substring(0, Length) : Code;
        }

        /// <summary>
        /// Count is each voucher's row count; the trailing space lets callers append WHERE
        /// directly.
        /// </summary>
        private const string ListSql = "SELECT s.*, (SELECT COUNT(*) FROM tblSanadrad r WHERE r.GSanadID = s.GSanadID) AS Count FROM tblSanad s ";

        private static List<SanadModel> List(string Where, object Args, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            return DbHelper.Select<SanadModel>(ListSql + "WHERE " + Where, Args, SqlCon, SqlTran, DatabaseName);
        }

        private static List<SanadModel> Numbered(int Year, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            // Reads only the three columns the renumbering needs. Vouchers whose number is not an
            // integer are dropped, so the long.Parse calls in IncreaseSanadNo and ReSanadNo only
            // see numeric text.
            return DbHelper.Select<SanadModel>("SELECT GSanadID, SanadNo, SanadDate FROM tblSanad WHERE FinancialYear = @Year AND " + Live, new { Year }, SqlCon, SqlTran, DatabaseName)
                .Where(x => long.TryParse(x.SanadNo, out _)).ToList();
        }

        private static void SetSanadNo(string Table, Guid GSanadID, string SanadNo, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            // Table goes into the SQL text as given; it is called with tblSanad and tblSanad2.
            DbHelper.Execute("UPDATE " + Table + " SET SanadNo = @SanadNo WHERE GSanadID = @GSanadID", new { GSanadID, SanadNo }, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Display names of OperKind values; the keys are bytes, so the OperationKind members are
        /// cast.
        /// </summary>
        private static readonly Dictionary<byte, string> OperKindNames = new Dictionary<byte, string>
        {
            { 0, "سند دستی" }, { OpeningKind, "سند افتتاحیه" }, { CloseTempKind, "بستن حساب های موقت" }, { CloseYearKind, "سند اختتامیه" },
            { 100, "دریافت" }, { 101, "پرداخت" }, { 102, "تنخواه" }, { 103, "چک پاس" }, { 104, "چک ابطال" }, { 107, "صدور فیش حقوق پرسنل" },
            { 109, "تسویه کارتخوان" }, { 111, "پرداخت فیش حقوق پرسنل" }, { 117, "تراکنش بانک" }, { (byte)OperationKind.دریافت_پرداخت_خودکار, "دریافت و پرداخت خودکار" }, { 119, "تسویه" },
            { (byte)OperationKind.واگذاری_چک, "واگذاری چک" }, { (byte)OperationKind.پاس_چکدهنده, "پاس چکدهنده" }, { (byte)OperationKind.وصول_چک, "وصول چک" }, { 124, "موجودی انبار - ورود جانبی" }, { 125, "موجودی انبار - خروج جانبی" }
        };

        private static List<SanadModel> Named(List<SanadModel> list)
        {
            // Kinds not in OperKindNames show their number as text.
            foreach (SanadModel Sanad in list)
                Sanad.OperKindName = OperKindNames.TryGetValue(Sanad.OperKind, out string name) ? name : Sanad.OperKind.ToString();
            return list;
        }

        private static SanadModel WithRows(SanadModel Sanad, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            // Null passes through untouched, so the Select methods return null when nothing was
            // found.
            if (Sanad != null)
                Sanad.lstSanadrad = SanadradData.SelectAll(Sanad.GSanadID, "SanadradId", SqlCon, SqlTran, DatabaseName);
            return Sanad;
        }

        public static List<SanadModel> SelectAllByListID(string strLstID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // strLstID goes into the IN list as it stands and must already be quoted ids. There is
            // no IsDeleted filter, so deleted vouchers are returned too.
            return DbHelper.Select<SanadModel>("SELECT * FROM tblSanad WHERE GSanadID IN (" + strLstID + ") ORDER BY SanadDate, SanadNo", null, SqlCon, SqlTran, DatabaseName);
        }

        // Copies the vouchers that the destination does not have yet, as plain vouchers (their documents are not there yet: UpdateOperKindInOtherDB
        // links them when they are); returns the ids it copied as an IN list, or "" when there were none.
        public static string InsertToOtherDB(List<SanadModel> LstSanad, string DestinationSqlConnectionString, string DatabaseName = "")
        {
            // CopyToOtherDB also gets the two column settings that store the copies with OperKind
            // 0 and no GOperID, and it returns the ids it copied.
            List<string> inserted = DbHelper.CopyToOtherDB("tblSanad", "GSanadID", "GSanadID IN (" + DbHelper.InList(LstSanad.Select(m => m.GSanadID)) + ")", DestinationSqlConnectionString, DatabaseName,
                "OperKind = 0", "GOperID = NULL");
            // An empty copy list gives "" rather than an empty IN list.
            return inserted.Count == 0 ? "" : DbHelper.InList(inserted);
        }

        public static void UpdateOperKindInOtherDB(SanadModel Sanad, string DestinationSqlConnectionString)
        {
            // Runs against the destination database, through a connection made here from the
            // connection string and with no transaction.
            DbHelper.Execute("UPDATE tblSanad SET OperKind = @OperKind, GOperID = @GOperID WHERE GSanadID = @GSanadID", new { Sanad.OperKind, Sanad.GOperID, Sanad.GSanadID },
                new SqlConnection(DestinationSqlConnectionString), null, "");
        }
    }
}
