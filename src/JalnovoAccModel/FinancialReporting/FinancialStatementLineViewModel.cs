/*
 * Holds one statement line in a reporting run, with code, title, statement code, a byte line type,
 * sort order, an optional disclosure code, and debit, credit and amount.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialStatementLineViewModel
    {
        public Guid ReportingRunID { get; set; }
        public Guid TaxonomyLineID { get; set; }
        public string LineCode { get; set; }
        public string TitleFa { get; set; }
        public string StatementCode { get; set; }
        public byte LineTypeCode { get; set; }
        public int SortOrder { get; set; }
        public string DisclosureCode { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        /// <summary>
        /// Stored on its own; nothing here derives it from Debit and Credit.
        /// </summary>
        public decimal Amount { get; set; }
    }
}
