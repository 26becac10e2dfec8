/*
 * One outgo line of a TreasuryAuto, shaped like TreasuryAutoIncomeModel: a type as byte code and
 * Guid, a decimal price and a description.
 */
using System;

namespace JalnovoAccModel
{
    public class TreasuryAutoOutgoModel
    {
        public Guid GTreasuryAutoOutgoID { get; set; }
        public Guid GTreasuryAutoID { get; set; }
        public byte TreasuryAutoTypeCode { get; set; }
        public Guid TreasuryAutoTypeID { get; set; }
        public decimal TreasuryAutoOutgoPrice { get; set; }
        public string TreasuryAutoOutgoDesc { get; set; }
    }
}
