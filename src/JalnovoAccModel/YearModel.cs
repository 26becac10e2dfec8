/*
 * Pairs an int CompanyID with an int FinancialYear.
 */
namespace JalnovoAccModel
{
    public class YearModel
    {
        public int CompanyID { get; set; }
        public int FinancialYear { get; set; }
    }
}
