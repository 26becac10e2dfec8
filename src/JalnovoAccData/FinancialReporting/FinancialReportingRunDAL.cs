/*
 * Reads reporting runs, their computed line amounts, and the validation rules and results of a
 * run. The run lines come from one shared query that joins each amount to its taxonomy line and
 * can filter by statement.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using JalnovoAccModel.FinancialReporting;

namespace JalnovoAccData.FinancialReporting
{
    public static class FinancialReportingRunDAL
    {
        public static List<FinancialReportingRunModel> SelectRuns(int financialYear, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Highest RunNo first.
            return DbHelper.Select<FinancialReportingRunModel>("SELECT * FROM tblFinancialReportingRun WHERE FinancialYear = @financialYear ORDER BY RunNo DESC",
                new { financialYear }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<FinancialReportingRunLineModel> SelectRunLines(Guid reportingRunID, string statementCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return SelectLines<FinancialReportingRunLineModel>(reportingRunID, statementCode, SqlCon, SqlTran, DatabaseName);
        }

        public static List<FinancialValidationRuleModel> SelectValidationRules(Guid taxonomyVersionID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<FinancialValidationRuleModel>("SELECT * FROM tblFinancialValidationRule WHERE TaxonomyVersionID = @taxonomyVersionID ORDER BY SortOrder",
                new { taxonomyVersionID }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<FinancialValidationResultModel> SelectValidationResults(Guid reportingRunID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The inner join drops results whose rule row is missing. Results are ordered by the
            // rule's SortOrder, and severity and title come from the rule.
            return DbHelper.Select<FinancialValidationResultModel>(
                @"SELECT v.*, r.RuleCode, r.TitleFa, r.SeverityCode FROM tblFinancialValidationResult v
                  JOIN tblFinancialValidationRule r ON r.ValidationRuleID = v.ValidationRuleID WHERE v.ReportingRunID = @reportingRunID ORDER BY r.SortOrder",
                new { reportingRunID }, SqlCon, SqlTran, DatabaseName);
        }

        /// <summary>
        /// Generic, so any model with a parameterless constructor and matching properties can take
        /// these columns. A null or empty statementCode returns lines of all statements; otherwise
        /// only that statement's lines are returned, in SortOrder.
        /// </summary>
        internal static List<T> SelectLines<T>(Guid reportingRunID, string statementCode, SqlConnection SqlCon, SqlTransaction SqlTran, string DatabaseName) where T : new()
        {
            return DbHelper.Select<T>(
                @"SELECT rl.ReportingRunID, l.TaxonomyLineID, l.LineCode, l.TitleFa, l.StatementCode, l.LineTypeCode, l.SortOrder, l.DisclosureCode, rl.Debit, rl.Credit, rl.Amount
                  FROM tblFinancialReportingRunLine rl JOIN tblFinancialTaxonomyLine l ON l.TaxonomyLineID = rl.TaxonomyLineID
                  WHERE rl.ReportingRunID = @reportingRunID AND (COALESCE(@statementCode, '') = '' OR l.StatementCode = @statementCode) ORDER BY l.SortOrder",
                new { reportingRunID, statementCode }, SqlCon, SqlTran, DatabaseName);
        }
    }
}
