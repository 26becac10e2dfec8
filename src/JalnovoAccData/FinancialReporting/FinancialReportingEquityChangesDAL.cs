/*
 * Builds a statement of changes in equity for one reporting run and lets a caller drill into one
 * row's entries. Both public methods load the run's active SOCE row lines and its equity source
 * rows, then filter the sources with the same InRow test. As a result, a row's trace holds the
 * same entries that are summed into that row of the matrix. The period start is read together with
 * the sources and passed into InRow, and every call reruns the queries on the given connection and
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using JalnovoAccModel.FinancialReporting;

namespace JalnovoAccData.FinancialReporting
{
    // The statement of changes in equity of a run: its rows are the SOCE lines, its columns the equity lines (the current
    // year's profit goes with retained earnings); a row gathers the run's source rows on equity lines dated before the period
    // or on the opening voucher (opening), the period's rows of the current year's profit (profit) or the other equity rows
    // within it, or all of them (closing).
    public static class FinancialReportingEquityChangesDAL
    {
        public static List<FinancialEquityChangeRowModel> SelectMatrix(Guid reportingRunID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            string periodStart;
            // Sources and the period start are loaded once here, then filtered in memory for each
            // row instead of being queried per row.
            List<FinancialEquityChangeTraceModel> sources = SelectSources(reportingRunID, out periodStart, SqlCon, SqlTran, DatabaseName);
            List<FinancialEquityChangeRowModel> rows = new List<FinancialEquityChangeRowModel>();
            foreach (FinancialTaxonomyLineModel line in SelectRowLines(reportingRunID, SqlCon, SqlTran, DatabaseName))
            {
                // Opening, other and profit split the sources between them with no overlap, and
                // closing takes every source. So in each column, closing equals the sum of the
                // other three rows.
                List<FinancialEquityChangeTraceModel> cell = sources.Where(s => InRow(line.LineCode, s, periodStart)).ToList();
                // The retained earnings column takes every column code except the three named
                // reserves, so current-profit entries land there too. For example, a profit entry
                // of 30 in the period gives the profit row 30 in retained earnings and 30 in
                // total.
                rows.Add(new FinancialEquityChangeRowModel
                {
                    RowTaxonomyLineID = line.TaxonomyLineID,
                    RowCode = line.LineCode,
                    RowTitleFa = line.TitleFa,
                    SortOrder = line.SortOrder,
                    CapitalAmount = cell.Where(s => s.ColumnLineCode == "FS.SFP.E.CAPITAL").Sum(s => s.Amount),
                    LegalReserveAmount = cell.Where(s => s.ColumnLineCode == "FS.SFP.E.LEGAL_RESERVE").Sum(s => s.Amount),
                    OtherReserveAmount = cell.Where(s => s.ColumnLineCode == "FS.SFP.E.OTHER_RESERVE").Sum(s => s.Amount),
                    RetainedEarningsAmount = cell.Where(s => s.ColumnLineCode != "FS.SFP.E.CAPITAL" && s.ColumnLineCode != "FS.SFP.E.LEGAL_RESERVE" && s.ColumnLineCode != "FS.SFP.E.OTHER_RESERVE").Sum(s => s.Amount),
                    TotalAmount = cell.Sum(s => s.Amount)
                });
            }
            // Rows come back in SortOrder; a SOCE line whose code InRow does not recognise gets
            // all-zero amounts.
            return rows;
        }

        public static List<FinancialEquityChangeTraceModel> SelectTrace(Guid reportingRunID, Guid rowTaxonomyLineID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // If the ID is not an active SOCE line of the run's taxonomy version, the trace is
            // empty instead of an error.
            FinancialTaxonomyLineModel row = SelectRowLines(reportingRunID, SqlCon, SqlTran, DatabaseName).FirstOrDefault(l => l.TaxonomyLineID == rowTaxonomyLineID);
            if (row == null)
                return new List<FinancialEquityChangeTraceModel>();
            string periodStart;
            return SelectSources(reportingRunID, out periodStart, SqlCon, SqlTran, DatabaseName).Where(s => InRow(row.LineCode, s, periodStart)).ToList();
        }

        private static bool InRow(string rowCode, FinancialEquityChangeTraceModel source, string periodStart)
        {
            // A source counts as in the period only if it is not on the opening voucher and its
            // date text sorts ordinally at or after the period start. Because the comparison is
            // ordinal, both dates must share one sortable text format, and a null date falls
            // before the start.
            bool isProfit = source.ColumnLineCode == "FS.SFP.E.CURRENT_PROFIT", inPeriod = source.OperKind != SanadData.OpeningKind && string.CompareOrdinal(source.SanadDate, periodStart) >= 0;
            switch (rowCode)
            {
                case "FS.SOCE.OPENING": return !inPeriod;
                case "FS.SOCE.OTHER": return inPeriod && !isProfit;
                case "FS.SOCE.PROFIT": return inPeriod && isProfit;
                case "FS.SOCE.CLOSING": return true;
                default: return false;
            }
        }

        private static List<FinancialTaxonomyLineModel> SelectRowLines(Guid reportingRunID, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            // Limits rows to active SOCE lines of the taxonomy version the run uses.
            return DbHelper.Select<FinancialTaxonomyLineModel>(
                @"SELECT l.* FROM tblFinancialTaxonomyLine l JOIN tblFinancialReportingRun r ON r.TaxonomyVersionID = l.TaxonomyVersionID
                  WHERE r.ReportingRunID = @reportingRunID AND l.StatementCode = 'SOCE' AND l.IsActive = 1 ORDER BY l.SortOrder",
                new { reportingRunID }, SqlCon, SqlTran, DatabaseName);
        }

        // The run's source rows on equity lines, each as an increase of equity (credit less debit).
        private static List<FinancialEquityChangeTraceModel> SelectSources(Guid reportingRunID, out string periodStart, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName)
        {
            // The period start is kept as text because InRow compares it to SanadDate as a string.
            periodStart = Convert.ToString(DbHelper.Scalar("SELECT PeriodStart FROM tblFinancialReportingRun WHERE ReportingRunID = @reportingRunID", new { reportingRunID }, SqlCon, SqlTran, DatabaseName));
            // Left joins keep sources with no matching voucher or account, with null fields. For
            // example, credit 500 and debit 200 give an Amount of 300.
            return DbHelper.Select<FinancialEquityChangeTraceModel>(
                @"SELECT l.LineCode AS ColumnLineCode, s.GSanadID, d.SanadNo, s.SanadDate, d.OperKind, a.AccCode, a.AccName, s.Debit, s.Credit, s.Credit - s.Debit AS Amount
                  FROM tblFinancialReportingRunSource s JOIN tblFinancialTaxonomyLine l ON l.TaxonomyLineID = s.TaxonomyLineID
                  LEFT JOIN tblSanad d ON d.GSanadID = s.GSanadID LEFT JOIN tblCoding a ON a.GAccID = s.GAccID
                  WHERE s.ReportingRunID = @reportingRunID AND l.ParentLineCode = 'FS.SFP.E' ORDER BY s.SanadDate, d.SanadNo",
                new { reportingRunID }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
