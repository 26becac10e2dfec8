/*
 * Int code and name pair; the income and outgo lines hold this code as a byte.
 */
namespace JalnovoAccModel
{
    public class TreasuryAutoTypeModel
    {
        public int TreasuryAutoTypeCode { get; set; }
        public string TreasuryAutoTypeName { get; set; }
    }
}
