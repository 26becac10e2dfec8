/*
 * Carries one row of tblSaleFactorGhest; SaleFactorGhestDAL binds its properties to same-named SQL
 * parameters, and ShGhestDate and ShPayDate are kept as text.
 */
using System;

namespace BuyAndSale.Entity
{
    public class SaleFactorGhestModel
    {
        public Guid GSaleFactorGhestID { get; set; }
        public Guid GSaleFactorMasterID { get; set; }
        public Guid GSaleFactorDetailID { get; set; }
        public Guid GCustomerId { get; set; }
        public int GhestNo { get; set; }
        public string ShGhestDate { get; set; }
        public decimal GhestPrice { get; set; }
        public decimal PayPrice { get; set; }
        public string ShPayDate { get; set; }
        /// <summary>
        /// Guid.Empty here makes SaleFactorGhestDAL.Update also delete the other unpaid rows with
        /// this invoice and GhestNo.
        /// </summary>
        public Guid GDaryaftID { get; set; }
        public Guid GAccId { get; set; }
        public Guid GSubDetailId { get; set; }
        public Guid GSubDetailId5 { get; set; }
        public Guid GSubDetailId6 { get; set; }
    }
}
