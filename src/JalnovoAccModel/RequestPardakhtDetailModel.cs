/*
 * One line of a RequestPardakhtModel, holding a Price and Guids that tie it to other records;
 * Status is a byte code, and nothing here checks any of the links.
 */
using System;

namespace JalnovoAccModel
{
    public class RequestPardakhtDetailModel
    {
        public Guid RequestPardakhtDetailId { get; set; }
        public Guid RequestPardakhtId { get; set; }
        public Guid GSubDetailID { get; set; }
        public decimal Price { get; set; }
        public string Description { get; set; }
        public Guid GTankhahCostId { get; set; }
        public Guid GPreFactorMasterId { get; set; }
        public Guid GRequestBuyId { get; set; }
        public byte Status { get; set; }
        public Guid GPardakhtId { get; set; }
    }
}
