/*
 * Holds one page of trace rows with its page number, page size and total count; the inventory, PPE
 * and related-party detail pages inherit all of it.
 */
using System.Collections.Generic;

namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialDisclosureTracePageModel
    {
        public int PageNumber { get; set; }
        public int PageSize { get; set; }
        public int TotalCount { get; set; }
        /// <summary>
        /// Starts as an empty list, so a page with no rows is empty rather than null.
        /// </summary>
        public List<FinancialDisclosureTraceModel> Rows { get; set; } = new List<FinancialDisclosureTraceModel>();
    }
}
