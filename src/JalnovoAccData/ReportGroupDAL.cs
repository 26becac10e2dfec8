/*
 * Keeps report groups in tblReportGroup and sums voucher rows per group for a report. Insert,
 * Update, Delete, Select and SelectAll work on single rows or on the whole table. NextCode and
 * IsDuplicateCode support choosing a group number. SelectReport joins each group's accounts from
 * tblReportGroupDetail to the live voucher rows of a year and date range.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using JalnovoAccModel;

namespace JalnovoAccData
{
    public static class ReportGroupDAL
    {
        public static Guid Insert(string ReportGroupNo, string ReportGroupName, byte ReportGroupType, Guid GCompanyID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The id is made here and returned; GCompanyID is set only at insert, since Update
            // leaves it as stored.
            Guid GReportGroupID = Guid.NewGuid();
            DbHelper.Execute("INSERT INTO tblReportGroup (GReportGroupID, ReportGroupNo, ReportGroupName, ReportGroupType, GCompanyID) VALUES (@GReportGroupID, @ReportGroupNo, @ReportGroupName, @ReportGroupType, @GCompanyID)",
                new { GReportGroupID, ReportGroupNo, ReportGroupName, ReportGroupType, GCompanyID }, SqlCon, SqlTran, DatabaseName);
            return GReportGroupID;
        }

        public static void Update(Guid GReportGroupID, string ReportGroupNo, string ReportGroupName, byte ReportGroupType, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("UPDATE tblReportGroup SET ReportGroupNo = @ReportGroupNo, ReportGroupName = @ReportGroupName, ReportGroupType = @ReportGroupType WHERE GReportGroupID = @GReportGroupID",
                new { GReportGroupID, ReportGroupNo, ReportGroupName, ReportGroupType }, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Only the tblReportGroup row is removed here; rows of tblReportGroupDetail that name the
        /// group are not touched.
        /// </summary>
        public static void Delete(Guid GReportGroupID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblReportGroup WHERE GReportGroupID = @GReportGroupID", new { GReportGroupID }, SqlCon, SqlTran, DatabaseName);
        }

        public static ReportGroupModel Select(Guid GReportGroupID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.SelectOne<ReportGroupModel>("SELECT * FROM tblReportGroup WHERE GReportGroupID = @GReportGroupID", new { GReportGroupID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<ReportGroupModel> SelectAll(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<ReportGroupModel>("SELECT * FROM tblReportGroup ORDER BY ReportGroupNo", null, SqlCon, SqlTran, DatabaseName);
        }

        public static string NextCode(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Scans every group and returns one past the largest numeric code, comparing numbers
            // rather than text: codes 3, 10 and A1 give 11, with A1 skipped. When there is no
            // numeric code at all, the result is 1.
            long next = 1;
            foreach (ReportGroupModel g in SelectAll(SqlCon, SqlTran, DatabaseName))
                if (long.TryParse(g.ReportGroupNo, out long no) && no >= next)
                    next = no + 1;
            return next.ToString();
        }

        public static bool IsDuplicateCode(string ReportGroupNo, Guid GReportGroupID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Counts groups with the same number other than the one whose id is given, so an
            // edited group does not count against itself; any count above zero means a duplicate.
            return Convert.ToInt32(DbHelper.Scalar("SELECT COUNT(*) FROM tblReportGroup WHERE ReportGroupNo = @ReportGroupNo AND GReportGroupID <> @GReportGroupID",
                new { ReportGroupNo, GReportGroupID }, SqlCon, SqlTran, DatabaseName)) > 0;
        }

        // One row per given group: debit, credit and remain (debit - credit) of the voucher rows of the financial year, dated fromDate to toDate,
        // posted to the group's accounts or to accounts under them (code starting with theirs), each row once however many of its accounts it falls under.
        public static DataSet SelectReport(List<ReportGroupModel> lst, int FinancialYear, string fromDate, string toDate, Guid GuCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // lst only supplies the ids; the groups' numbers and names are read from the table
            // again.
            string ids = DbHelper.InList(lst.Select(g => g.GReportGroupID));
            // The LEFT JOIN with COALESCE keeps groups that have no matching rows, showing 0
            // instead of NULL. Dates are compared as text, and deleted vouchers are left out. For
            // example, a group on account 11 takes a row on 110105 with debit 100 into both Debit
            // and Remain.
            return DbHelper.SelectDataSet(
                "SELECT g.GReportGroupID, g.ReportGroupNo, g.ReportGroupName, COALESCE(SUM(r.Debit), 0) AS Debit, COALESCE(SUM(r.Credit), 0) AS Credit, " +
                "COALESCE(SUM(r.Debit - r.Credit), 0) AS Remain FROM tblReportGroup g " +
                "LEFT JOIN (SELECT a.AccCode, sr.Debit, sr.Credit FROM tblSanadrad sr JOIN tblSanad s ON s.GSanadID = sr.GSanadID JOIN tblCoding a ON a.GAccID = sr.GAccID " +
                "WHERE s.IsDeleted = 0 AND s.FinancialYear = @FinancialYear AND s.SanadDate >= @fromDate AND s.SanadDate <= @toDate) r ON EXISTS (SELECT 1 FROM tblReportGroupDetail d " +
                "JOIN tblCoding k ON k.GAccID = d.GAccID WHERE d.GReportGroupID = g.GReportGroupID AND r.AccCode LIKE CONCAT(k.AccCode, '%')) " +
                "WHERE g.GReportGroupID IN (" + ids + ") GROUP BY g.GReportGroupID, g.ReportGroupNo, g.ReportGroupName ORDER BY g.ReportGroupNo",
                new { FinancialYear, fromDate, toDate }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
