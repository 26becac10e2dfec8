/*
 * Maintains the year's cash-flow classification sets and works out which accounts still need
 * classifying. CreateDraft starts a draft or reuses the open one. SelectCandidates derives from
 * the year's vouchers the account and direction pairs that moved against cash, and marks those the
 * set already classifies. SaveClassification and DeleteClassification edit those pairs. Validate
 * reports the counts that gate activation, and Activate swaps the active set in one transaction.
 * The set's taxonomy version decides which cash-flow lines are valid targets.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using JalnovoAccModel.FinancialReporting;

namespace JalnovoAccData.FinancialReporting
{
    // A classification set of a year (status 0 draft, 1 active, 2 replaced) assigns to a cash-flow line each account that
    // moves against cash (accounts mapped to the cash line), per direction: 1 cash received, 2 cash paid.
    public static class FinancialReportingCashFlowClassificationDAL
    {
        /// <summary>
        /// One voucher row, cut down to the fields the candidate search uses.
        /// </summary>
        private class CashRow
        {
            public Guid GSanadID { get; set; }
            public Guid GAccID { get; set; }
            public decimal Debit { get; set; }
            public decimal Credit { get; set; }
        }

        public static FinancialCashFlowClassificationSetModel SelectCurrentSet(int financialYear, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Draft and active sets qualify, replaced ones don't. The highest SetNo wins, so a
            // draft made after the active set is the current one.
            return DbHelper.SelectOne<FinancialCashFlowClassificationSetModel>(
                "SELECT * FROM tblFinancialCashFlowClassificationSet WHERE FinancialYear = @financialYear AND StatusCode < 2 ORDER BY SetNo DESC",
                new { financialYear }, SqlCon, SqlTran, DatabaseName);
        }

        // The year's draft; a new one copies the active set's classifications.
        public static FinancialCashFlowClassificationSetModel CreateDraft(int financialYear, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            return FinancialReportingDb.InTransaction(SqlCon, SqlTran, DatabaseName, (con, tran) =>
            {
                FinancialCashFlowClassificationSetModel current = SelectCurrentSet(financialYear, con, tran, DatabaseName);
                // An open draft is handed back as it is, so repeated calls don't stack drafts.
                if (current != null && current.StatusCode == 0)
                    return current;
                // The draft takes the year's active taxonomy version, not the source set's. Copied
                // targets that are not lines of that version therefore count as invalid targets in
                // Validate.
                FinancialTaxonomyVersionModel version = FinancialReportingTaxonomyDAL.SelectActiveVersion(financialYear, con, tran, DatabaseName);
                if (version == null)
                    throw new InvalidOperationException("برای این سال مالی نسخه فعال طبقه‌بندی صورت‌های مالی وجود ندارد.");
                FinancialCashFlowClassificationSetModel set = new FinancialCashFlowClassificationSetModel
                {
                    CashFlowClassificationSetID = Guid.NewGuid(),
                    FinancialYear = financialYear,
                    SetNo = Convert.ToInt32(DbHelper.Scalar("SELECT COALESCE(MAX(SetNo), 0) + 1 FROM tblFinancialCashFlowClassificationSet WHERE FinancialYear = @financialYear", new { financialYear }, con, tran, DatabaseName)),
                    TaxonomyVersionID = version.TaxonomyVersionID,
                    SourceSetID = current == null ? (Guid?)null : current.CashFlowClassificationSetID,
                    CreatedAt = DateTime.Now
                };
                DbHelper.Execute(@"INSERT INTO tblFinancialCashFlowClassificationSet (CashFlowClassificationSetID, FinancialYear, SetNo, TaxonomyVersionID, StatusCode, SourceSetID, CreatedAt)
                    VALUES (@CashFlowClassificationSetID, @FinancialYear, @SetNo, @TaxonomyVersionID, 0, @SourceSetID, @CreatedAt)", set, con, tran, DatabaseName);
                // Here current can only be the active set, because an open draft was returned
                // earlier. Its classifications are copied row for row into the new draft.
                if (current != null)
                    DbHelper.Execute(@"INSERT INTO tblFinancialCashFlowClassification (CashFlowClassificationSetID, GAccID, DirectionCode, TargetTaxonomyLineID, Reason)
                        SELECT @CashFlowClassificationSetID, GAccID, DirectionCode, TargetTaxonomyLineID, Reason FROM tblFinancialCashFlowClassification WHERE CashFlowClassificationSetID = @SourceSetID",
                        set, con, tran, DatabaseName);
                return set;
            });
        }

        public static List<FinancialCashFlowTargetLineModel> SelectTargets(Guid setID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Valid targets are the active cash-flow lines of type 5 in the set's taxonomy
            // version, in statement order.
            return DbHelper.Select<FinancialCashFlowTargetLineModel>(
                @"SELECT l.TaxonomyLineID, l.LineCode, l.TitleFa FROM tblFinancialTaxonomyLine l
                  JOIN tblFinancialCashFlowClassificationSet s ON s.TaxonomyVersionID = l.TaxonomyVersionID
                  WHERE s.CashFlowClassificationSetID = @setID AND l.StatementCode = 'CF' AND l.LineTypeCode = 5 AND l.IsActive = 1 ORDER BY l.SortOrder",
                new { setID }, SqlCon, SqlTran, DatabaseName);
        }

        // The year's voucher rows beside a cash row (the opening voucher's balances are not cash flows), summed per account and
        // direction (a credit beside cash is cash received), with the line the year's mapping gives the account and the set's
        // classification of it.
        public static List<FinancialCashFlowAccountCandidateModel> SelectCandidates(int financialYear, Guid setID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // Uses the year's active mapping set if there is one, else its highest-numbered set.
            // With no set at all, a null ID is passed on.
            FinancialMappingSetModel mapping = DbHelper.SelectOne<FinancialMappingSetModel>(
                "SELECT * FROM tblFinancialMappingSet WHERE FinancialYear = @financialYear ORDER BY CASE WHEN StatusCode = 1 THEN 0 ELSE 1 END, SetNo DESC",
                new { financialYear }, SqlCon, SqlTran, DatabaseName);
            Dictionary<Guid, FinancialAccountMappingViewModel> accounts = FinancialReportingMappingDAL.SelectAccountMappingOverviewForCalculation(
                mapping == null ? (Guid?)null : mapping.MappingSetID, financialYear, "9999/99/99", SqlCon, SqlTran, DatabaseName).ToDictionary(a => a.GAccID);
            // Cash accounts are those mapped to the cash line. Without any, no voucher qualifies
            // and the list comes back empty.
            HashSet<Guid> cash = new HashSet<Guid>(accounts.Values.Where(a => a.LineCode == "FS.SFP.A.CA.CASH").Select(a => a.GAccID));
            List<FinancialCashFlowAccountCandidateModel> classified = DbHelper.Select<FinancialCashFlowAccountCandidateModel>(
                "SELECT GAccID, DirectionCode, TargetTaxonomyLineID FROM tblFinancialCashFlowClassification WHERE CashFlowClassificationSetID = @setID",
                new { setID }, SqlCon, SqlTran, DatabaseName);
            // Every row of the year's vouchers is loaded, and the grouping below runs in memory.
            List<CashRow> rows = DbHelper.Select<CashRow>(
                "SELECT r.GSanadID, r.GAccID, r.Debit, r.Credit FROM tblSanadrad r JOIN tblSanad s ON s.GSanadID = r.GSanadID WHERE s.IsDeleted = 0 AND s.FinancialYear = @financialYear " +
                "AND s.OperKind <> @OpeningKind", new { financialYear, SanadData.OpeningKind }, SqlCon, SqlTran, DatabaseName);
            // Worked: cash debit 500 against sales credit 500 gives sales direction 1, amount 500;
            // cash credit 200 against rent debit 200 gives rent direction 2, amount 200.
            // Cash-to-cash vouchers give nothing because cash rows are dropped, and rows with
            // equal debit and credit are skipped. Every non-cash row of a qualifying voucher
            // counts in full, whatever share of it touched cash.
            return rows.GroupBy(r => r.GSanadID).Where(v => v.Any(r => cash.Contains(r.GAccID)))
                .SelectMany(v => v.Where(r => !cash.Contains(r.GAccID) && r.Debit != r.Credit))
                .GroupBy(r => new { r.GAccID, DirectionCode = (byte)(r.Credit > r.Debit ? 1 : 2) })
                .Select(g =>
                {
                    FinancialAccountMappingViewModel account = accounts[g.Key.GAccID];
                    // IsResolved means the set holds a row for this account and direction,
                    // whatever its target is.
                    FinancialCashFlowAccountCandidateModel c = classified.FirstOrDefault(x => x.GAccID == g.Key.GAccID && x.DirectionCode == g.Key.DirectionCode);
                    return new FinancialCashFlowAccountCandidateModel
                    {
                        GAccID = g.Key.GAccID,
                        AccCode = account.AccCode,
                        AccName = account.AccName,
                        DirectionCode = g.Key.DirectionCode,
                        Amount = g.Sum(r => Math.Abs(r.Debit - r.Credit)),
                        CounterpartLineCode = account.LineCode,
                        IsResolved = c != null,
                        TargetTaxonomyLineID = c == null ? null : c.TargetTaxonomyLineID
                    };
                })
                .OrderBy(c => c.AccCode, StringComparer.Ordinal).ThenBy(c => c.DirectionCode).ToList();
        }

        /// <summary>
        /// Deleting and then inserting in one transaction keeps at most one classification per set,
        /// account and direction, and serves both adding and replacing. The Execute result is
        /// returned only to fit InTransaction.
        /// </summary>
        public static void SaveClassification(Guid setID, Guid gAccID, byte directionCode, Guid targetTaxonomyLineID, string reason, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            FinancialReportingDb.InTransaction(SqlCon, SqlTran, DatabaseName, (con, tran) =>
            {
                DeleteClassification(setID, gAccID, directionCode, con, tran, DatabaseName);
                return DbHelper.Execute(@"INSERT INTO tblFinancialCashFlowClassification (CashFlowClassificationSetID, GAccID, DirectionCode, TargetTaxonomyLineID, Reason)
                    VALUES (@setID, @gAccID, @directionCode, @targetTaxonomyLineID, @reason)", new { setID, gAccID, directionCode, targetTaxonomyLineID, reason }, con, tran, DatabaseName);
            });
        }

        /// <summary>
        /// Removing the pair makes it show as unresolved again among the candidates.
        /// </summary>
        public static void DeleteClassification(Guid setID, Guid gAccID, byte directionCode, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            DbHelper.Execute("DELETE FROM tblFinancialCashFlowClassification WHERE CashFlowClassificationSetID = @setID AND GAccID = @gAccID AND DirectionCode = @directionCode",
                new { setID, gAccID, directionCode }, SqlCon, SqlTran, DatabaseName);
        }

        // A draft of the year can be activated when every candidate is classified and every classification points to a cash-flow line.
        public static FinancialCashFlowClassificationValidationModel Validate(int financialYear, Guid setID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            // A missing set still yields counts; only CanActivate turns false.
            FinancialCashFlowClassificationSetModel set = DbHelper.SelectOne<FinancialCashFlowClassificationSetModel>(
                "SELECT * FROM tblFinancialCashFlowClassificationSet WHERE CashFlowClassificationSetID = @setID", new { setID }, SqlCon, SqlTran, DatabaseName);
            List<FinancialCashFlowAccountCandidateModel> candidates = SelectCandidates(financialYear, setID, SqlCon, SqlTran, DatabaseName);
            HashSet<Guid> targets = new HashSet<Guid>(SelectTargets(setID, SqlCon, SqlTran, DatabaseName).Select(t => t.TaxonomyLineID));
            FinancialCashFlowClassificationValidationModel result = new FinancialCashFlowClassificationValidationModel
            {
                CandidateCount = candidates.Count,
                ResolvedCount = candidates.Count(c => c.IsResolved),
                UnresolvedCount = candidates.Count(c => !c.IsResolved),
                InvalidTargetCount = DbHelper.Select<FinancialCashFlowAccountCandidateModel>(
                    "SELECT TargetTaxonomyLineID FROM tblFinancialCashFlowClassification WHERE CashFlowClassificationSetID = @setID",
                    new { setID }, SqlCon, SqlTran, DatabaseName).Count(c => !targets.Contains(c.TargetTaxonomyLineID.Value))
            };
            // Worked: 12 candidates with 11 resolved give UnresolvedCount 1 and CanActivate false,
            // even with no invalid targets. The set must also be a draft of the given year.
            result.CanActivate = set != null && set.FinancialYear == financialYear && set.StatusCode == 0 && result.UnresolvedCount == 0 && result.InvalidTargetCount == 0;
            return result;
        }

        public static void Activate(int financialYear, Guid setID, SqlConnection SqlCon = null, SqlTransaction SqlTran = null, string DatabaseName = "")
        {
            FinancialReportingDb.InTransaction(SqlCon, SqlTran, DatabaseName, (con, tran) =>
            {
                // The year's active set is marked replaced first, then the chosen set is
                // activated. When Activate owns the transaction, a failure leaves the earlier
                // active set in place. Activate itself checks neither the set's year nor its
                // status; those checks live in Validate's CanActivate.
                DbHelper.Execute("UPDATE tblFinancialCashFlowClassificationSet SET StatusCode = 2 WHERE FinancialYear = @financialYear AND StatusCode = 1", new { financialYear }, con, tran, DatabaseName);
                return DbHelper.Execute("UPDATE tblFinancialCashFlowClassificationSet SET StatusCode = 1 WHERE CashFlowClassificationSetID = @setID", new { setID }, con, tran, DatabaseName);
            });
        }
    }
}
