/*
 * Reads the taxonomy setup. This covers counts for a readiness check, the version in force for a
 * year, a version's lines and presentation profiles. Each line gets a level derived from the
 * number of segments in its code. The tree method then reorders the lines so that each is followed
 * by its descendants.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using JalnovoAccModel.FinancialReporting;

namespace JalnovoAccData.FinancialReporting
{
    public static class FinancialReportingTaxonomyDAL
    {
        public static FinancialFoundationStatusModel GetFoundationStatus(SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // The counts cover all rows, not one version. Mapping sets and runs are counted
            // regardless of any active flag.
            FinancialFoundationStatusModel status = DbHelper.SelectOne<FinancialFoundationStatusModel>(
                @"SELECT (SELECT COUNT(*) FROM tblFinancialTaxonomyVersion WHERE IsActive = 1) AS TaxonomyVersionCount,
                    (SELECT COUNT(*) FROM tblFinancialTaxonomyLine WHERE IsActive = 1) AS TaxonomyLineCount,
                    (SELECT COUNT(*) FROM tblFinancialPresentationProfile WHERE IsActive = 1) AS PresentationProfileCount,
                    (SELECT COUNT(*) FROM tblFinancialValidationRule WHERE IsActive = 1) AS ValidationRuleCount,
                    (SELECT COUNT(*) FROM tblFinancialMappingSet) AS MappingSetCount,
                    (SELECT COUNT(*) FROM tblFinancialReportingRun) AS ReportingRunCount",
                null, SqlCon, SqlTran, DatabaseName);
            // Ready needs at least one active version, line and profile. Validation rules, mapping
            // sets and runs are reported but not required.
            status.IsReady = status.TaxonomyVersionCount > 0 && status.TaxonomyLineCount > 0 && status.PresentationProfileCount > 0;
            return status;
        }

        public static FinancialTaxonomyVersionModel SelectActiveVersion(int financialYear, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // A null ToFinancialYear leaves the version open-ended. If several versions cover the
            // year, the one starting latest comes first.
            return DbHelper.SelectOne<FinancialTaxonomyVersionModel>(
                @"SELECT * FROM tblFinancialTaxonomyVersion WHERE IsActive = 1 AND FromFinancialYear <= @financialYear
                  AND (ToFinancialYear IS NULL OR ToFinancialYear >= @financialYear) ORDER BY FromFinancialYear DESC",
                new { financialYear }, SqlCon, SqlTran, DatabaseName);
        }

        public static List<FinancialTaxonomyLineModel> SelectLines(Guid taxonomyVersionID, string statementCode, bool activeOnly, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            List<FinancialTaxonomyLineModel> lines = DbHelper.Select<FinancialTaxonomyLineModel>(
                @"SELECT * FROM tblFinancialTaxonomyLine WHERE TaxonomyVersionID = @taxonomyVersionID
                  AND (COALESCE(@statementCode, '') = '' OR StatementCode = @statementCode) AND (@activeOnly = 0 OR IsActive = 1) ORDER BY SortOrder",
                new { taxonomyVersionID, statementCode, activeOnly }, SqlCon, SqlTran, DatabaseName);
            foreach (FinancialTaxonomyLineModel line in lines)
                line.LineLevel = LineLevel(line.LineCode);
            return lines;
        }

        // The statement's lines in tree order: each line followed by its children.
        public static List<FinancialTaxonomyLineModel> SelectLineTree(Guid taxonomyVersionID, string statementCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Only active lines are loaded, so a child of an inactive line has no parent in the
            // list.
            List<FinancialTaxonomyLineModel> lines = SelectLines(taxonomyVersionID, statementCode, true, SqlCon, SqlTran, DatabaseName);
            List<FinancialTaxonomyLineModel> tree = new List<FinancialTaxonomyLineModel>();
            // A null parent code starts from the roots.
            AddChildren(null, lines, tree);
            return tree;
        }

        public static List<FinancialPresentationProfileModel> SelectPresentationProfiles(Guid taxonomyVersionID, bool activeOnly, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return DbHelper.Select<FinancialPresentationProfileModel>(
                "SELECT * FROM tblFinancialPresentationProfile WHERE TaxonomyVersionID = @taxonomyVersionID AND (@activeOnly = 0 OR IsActive = 1) ORDER BY IsDefault DESC, ProfileCode",
                new { taxonomyVersionID, activeOnly }, SqlCon, SqlTran, DatabaseName);
        }

        internal static int LineLevel(string lineCode)
        {
            // The level is the number of dot-separated segments minus 2. For example, "BS.A" is 0,
            // "BS.A.1" is 1, and a code with no dot is -1. A null code throws.
            return lineCode.Split('.').Length - 2;
        }

        private static void AddChildren(string parentCode, List<FinancialTaxonomyLineModel> lines, List<FinancialTaxonomyLineModel> tree)
        {
            // At the root level this takes lines with no parent code and also lines whose parent
            // is not in the list. Each call scans the whole list; children keep the SortOrder of
            // the input.
            foreach (FinancialTaxonomyLineModel line in lines.Where(l => l.ParentLineCode == parentCode || (parentCode == null && !lines.Any(p => p.LineCode == l.ParentLineCode))))
            {
                tree.Add(line);
                // Recursing right after adding a line puts all its descendants before its next
                // sibling.
                AddChildren(line.LineCode, lines, tree);
            }
        }
    }
}
