/*
 * Header of a RequestPardakht with its lines in LstRequestPardakhtDetail, which starts as an empty
 * list. Status and PardakhtStatus are separate byte codes, and RequestPardakhtDate is an unchecked
 * string.
 */
using System;
using System.Collections.Generic;

namespace JalnovoAccModel
{
    public class RequestPardakhtModel
    {
        public Guid RequestPardakhtId { get; set; }
        public string RequestPardakhtNo { get; set; }
        public string RequestPardakhtDate { get; set; }
        public int FinancialYear { get; set; }
        public string Description { get; set; }
        public byte Status { get; set; }
        public byte PardakhtStatus { get; set; }
        public Guid CreatedBy { get; set; }
        public Guid ParentGuCode { get; set; }
        public List<RequestPardakhtDetailModel> LstRequestPardakhtDetail { get; set; } = new List<RequestPardakhtDetailModel>();
    }
}
