/*
 * One income line of a TreasuryAuto: a type held as both a byte code and a Guid, a decimal price
 * and a description.
 */
using System;

namespace JalnovoAccModel
{
    public class TreasuryAutoIncomeModel
    {
        public Guid GTreasuryAutoIncomeID { get; set; }
        public Guid GTreasuryAutoID { get; set; }
        public byte TreasuryAutoTypeCode { get; set; }
        public Guid TreasuryAutoTypeID { get; set; }
        public decimal TreasuryAutoIncomePrice { get; set; }
        public string TreasuryAutoIncomeDesc { get; set; }
    }
}
