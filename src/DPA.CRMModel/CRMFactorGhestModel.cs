/*
 * Carries one CRM instalment; its dates are non-nullable, so an unset one is DateTime.MinValue,
 * which CRMFactorGhestDAL writes as NULL.
 */
using System;

namespace DPA.CRMModel
{
    public class CRMFactorGhestModel
    {
        public Guid GCRMFactorGhestID { get; set; }
        public Guid GCRMFactorServiceID { get; set; }
        public Guid GCustomerId { get; set; }
        public int GhestNo { get; set; }
        public DateTime GhestDate { get; set; }
        public decimal GhestPrice { get; set; }
        public decimal PayPrice { get; set; }
        public DateTime PayDate { get; set; }
        public Guid GDaryaftID { get; set; }
    }
}
