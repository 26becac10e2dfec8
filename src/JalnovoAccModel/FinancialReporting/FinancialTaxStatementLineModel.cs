/*
 * Holds one ordered tax statement row with a section code, title, amount and an IsManual flag.
 */
namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialTaxStatementLineModel
    {
        public int SortOrder { get; set; }
        public string SectionCode { get; set; }
        public string RowTitleFa { get; set; }
        public decimal Amount { get; set; }
        public bool IsManual { get; set; }
    }
}
