/*
 * Checks arguments and passes each request to static data-access calls. Those calls calculate a
 * financial reporting run, read its statement, presentation, drilldown and validation data, and
 * create or read presentation snapshots. The class holds no state, and every method passes
 * DatabaseName through unchanged. An empty GUID is handled differently from method to method: some
 * methods throw, the drilldown and presentation readers return an empty list, the snapshot reader
 * returns null, and GetValidationResults forwards it unchecked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using JalnovoAccData.FinancialReporting;
using JalnovoAccModel.FinancialReporting;

namespace ZalnoNix.FinancialReporting
{
    /// <summary>
    /// DataObject lets design-time data-source tools list this class as a business object.
    /// </summary>
    [DataObject]
    public class FinancialReportingCalculationBLL
    {
        /// <summary>
        /// The period is checked before the calculation, so bad input throws before any data-access
        /// work starts.
        /// </summary>
        public FinancialCalculationResultModel Calculate(int financialYear, string periodStart, string periodEnd
            , string DatabaseName = "")
        {
            ValidatePeriod(financialYear, periodStart, periodEnd);
            return FinancialReportingCalculationDAL.CalculateCore(financialYear, periodStart, periodEnd, null, null, DatabaseName);
        }

        /// <summary>
        /// Applies the same period checks as Calculate, then reads the stored result instead of
        /// calculating a new one.
        /// </summary>
        public FinancialCalculationResultModel GetLatestResult(int financialYear, string periodStart, string periodEnd
            , string DatabaseName = "")
        {
            ValidatePeriod(financialYear, periodStart, periodEnd);
            return FinancialReportingCalculationDAL.SelectLatestResult(financialYear, periodStart, periodEnd, null, null, DatabaseName);
        }

        /// <summary>
        /// Unlike the drilldown readers, this method throws on a missing argument. A
        /// whitespace-only statementCode is not rejected, because only null and empty are tested.
        /// </summary>
        public List<FinancialStatementLineViewModel> GetStatementLines(Guid reportingRunID, string statementCode
            , string DatabaseName = "")
        {
            if (reportingRunID == Guid.Empty) throw new ArgumentException("reportingRunID is required.", "reportingRunID");
            if (string.IsNullOrEmpty(statementCode)) throw new ArgumentException("statementCode is required.", "statementCode");
            return FinancialReportingCalculationDAL.SelectStatementLines(reportingRunID, statementCode, null, null, DatabaseName);
        }

        /// <summary>
        /// If either GUID is empty, the method returns a new empty list without calling the data
        /// layer.
        /// </summary>
        public List<FinancialRunSourceDetailModel> GetDrilldown(Guid reportingRunID, Guid taxonomyLineID
            , string DatabaseName = "")
        {
            if (reportingRunID == Guid.Empty || taxonomyLineID == Guid.Empty) return new List<FinancialRunSourceDetailModel>();
            return FinancialReportingCalculationDAL.SelectDrilldown(reportingRunID, taxonomyLineID, null, null, DatabaseName);
        }

        public List<FinancialFormulaDrilldownItemModel> GetFormulaDrilldown(Guid reportingRunID, Guid ownerTaxonomyLineID
            , string DatabaseName = "")
        {
            if (reportingRunID == Guid.Empty || ownerTaxonomyLineID == Guid.Empty) return new List<FinancialFormulaDrilldownItemModel>();
            return FinancialReportingCalculationDAL.SelectFormulaDrilldown(reportingRunID, ownerTaxonomyLineID, null, null, DatabaseName);
        }

        /// <summary>
        /// There is no guard here, so Guid.Empty reaches the data layer as it is.
        /// </summary>
        public List<FinancialValidationResultModel> GetValidationResults(Guid reportingRunID, string DatabaseName = "")
        {
            return FinancialReportingRunDAL.SelectValidationResults(reportingRunID, null, null, DatabaseName);
        }

        /// <summary>
        /// Each date must be exactly 10 characters long. The order check compares the strings by
        /// character codes, from left to right. That matches calendar order only if both dates use
        /// the same fixed-width, largest-unit-first layout, and that layout is not enforced here.
        /// </summary>
        private static void ValidatePeriod(int financialYear, string periodStart, string periodEnd)
        {
            if (financialYear <= 0) throw new ArgumentOutOfRangeException("financialYear");
            if (string.IsNullOrEmpty(periodStart) || periodStart.Length != 10) throw new ArgumentException("تاریخ شروع معتبر نیست.");
            if (string.IsNullOrEmpty(periodEnd) || periodEnd.Length != 10) throw new ArgumentException("تاریخ پایان معتبر نیست.");
            if (string.CompareOrdinal(periodEnd, periodStart) < 0) throw new ArgumentException("تاریخ پایان نمی\u200Cتواند قبل از تاریخ شروع باشد.");
        }



        public List<FinancialPresentationProfileModel> GetPresentationProfiles(Guid reportingRunID ,string DatabaseName="" )
        {
            if (reportingRunID == Guid.Empty) return new List<FinancialPresentationProfileModel>();
            return FinancialReportingCalculationDAL.SelectPresentationProfiles(reportingRunID,null ,null ,DatabaseName);
        }

        /// <summary>
        /// A null, empty or whitespace-only statementCode falls back to "SFP". comparativeRunID may
        /// be null and is forwarded as given.
        /// </summary>
        public List<FinancialPresentationLineViewModel> GetPresentationLines(Guid reportingRunID 
            , Guid? comparativeRunID , Guid presentationProfileID , string statementCode , string DatabaseName="")
        {
            if (reportingRunID == Guid.Empty || presentationProfileID == Guid.Empty)
                return new List<FinancialPresentationLineViewModel>();
            if (string.IsNullOrWhiteSpace(statementCode))
                statementCode = "SFP";
            return FinancialReportingCalculationDAL.SelectPresentationLines(
                reportingRunID, comparativeRunID, presentationProfileID, statementCode,null ,null ,DatabaseName);
        }


        /// <summary>
        /// The comparative period is checked only for null or whitespace, not for length or order
        /// as in ValidatePeriod. The method runs the same core calculation for the comparative year
        /// and returns that new result.
        /// </summary>
        public FinancialCalculationResultModel CalculateComparative(FinancialCalculationResultModel currentResult 
            , int comparativeFinancialYear 
            , string comparativePeriodStart 
            , string comparativePeriodEnd 
            , Guid? presentationProfileID 
            , string DatabaseName="" )
        {
            if (currentResult == null)
                throw new InvalidOperationException("ابتدا محاسبه سال جاری را انجام دهید.");

            if (comparativeFinancialYear <= 0)
                throw new ArgumentException("سال مالی مقایسه\u200Cای نامعتبر است.");

            if (string.IsNullOrWhiteSpace(comparativePeriodStart) || string.IsNullOrWhiteSpace(comparativePeriodEnd))
                throw new ArgumentException("بازه مقایسه\u200Cای کامل نیست.");

            return FinancialReportingCalculationDAL.CalculateCore(
                comparativeFinancialYear, comparativePeriodStart, comparativePeriodEnd,null ,null ,DatabaseName);
        }


        public FinancialPresentationSnapshotModel CreatePresentationSnapshot(Guid reportingRunID, Guid? comparativeRunID, Guid presentationProfileID
            , byte scaleCode, string snapshotTitleFa, string DatabaseName = "")
        {
            if (reportingRunID == Guid.Empty)
                throw new ArgumentException("Reporting run is required.");

            if (presentationProfileID == Guid.Empty)
                throw new ArgumentException("Presentation profile is required.");

            // Any scale outside 1–3 becomes 1, so 0 or 5 both give 1.
            if (scaleCode < 1 || scaleCode > 3)
                scaleCode = 1;

            return FinancialReportingCalculationDAL.CreatePresentationSnapshot(
                reportingRunID, comparativeRunID, presentationProfileID, scaleCode, snapshotTitleFa, null, null, DatabaseName);
        }


        /// <summary>
        /// Returns null, not an empty model, when no run is given.
        /// </summary>
        public FinancialPresentationSnapshotModel GetLatestPresentationSnapshot(Guid reportingRunID, string DatabaseName = "")
        {
            if (reportingRunID == Guid.Empty)
                return null;

            return FinancialReportingCalculationDAL.SelectLatestPresentationSnapshot(reportingRunID, null, null, DatabaseName);
        }




    }
}
