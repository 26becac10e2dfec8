namespace JalnovoAccModel
{
    // A statement line (TCode, its formula over account codes "C<AccCode>" and other lines) or an account's amounts for it.
    public class SMTarazModel
    {
        public string TCode { get; set; }
        public string TName { get; set; }
        public string TFormulaEng { get; set; }
        public string AccCode { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        public decimal DebitAvaldore { get; set; }
        public decimal CreditAvaldore { get; set; }
        public decimal EndPrice { get; set; }
        public decimal FirstPrice { get; set; }
    }
}
