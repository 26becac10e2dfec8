/*
 * A TreasuryAuto header with its date, year, Sanad link and audit fields, and separate income and
 * outgo lists that both start empty. Nothing here sums the lines or balances one list against the
 * other.
 */
using System;
using System.Collections.Generic;

namespace JalnovoAccModel
{
    public class TreasuryAutoModel
    {
        public Guid GTreasuryAutoID { get; set; }
        public string TreasuryAutoDate { get; set; }
        public string TreasuryAutoDesc { get; set; }
        public int FinancialYear { get; set; }
        public Guid GSanadID { get; set; }
        public Guid GCreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public Guid GLastUpdateBy { get; set; }
        public string LastUpdateDate { get; set; }
        public List<TreasuryAutoIncomeModel> LstTreasuryAutoIncome { get; set; } = new List<TreasuryAutoIncomeModel>();
        public List<TreasuryAutoOutgoModel> LstTreasuryAutoOutgo { get; set; } = new List<TreasuryAutoOutgoModel>();
    }
}
