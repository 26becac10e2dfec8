namespace JalnovoAccModel
{
    // The range of a year's vouchers: first and last number and date, and how many there are.
    public class SanadCriteria
    {
        public int FinancialYear { get; set; }
        public string FromSanadNo { get; set; }
        public string ToSanadNo { get; set; }
        public string FromDate { get; set; }
        public string ToDate { get; set; }
        public int Count { get; set; }
    }
}
