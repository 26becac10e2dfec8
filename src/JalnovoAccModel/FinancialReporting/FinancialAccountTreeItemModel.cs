/*
 * Holds one account row of a tree, tied to its parent by the ParentAccCode string rather than by
 * an object reference, with an int AccLevel.
 */
using System;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialAccountTreeItemModel
    {
        public Guid GAccID { get; set; }
        public string AccCode { get; set; }
        public string AccName { get; set; }
        public string ParentAccCode { get; set; }
        public int AccLevel { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        /// <summary>
        /// Stored on its own; nothing here computes it from Debit and Credit.
        /// </summary>
        public decimal Balance { get; set; }
        public bool HasMovement { get; set; }
    }
}
