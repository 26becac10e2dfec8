/*
 * Inherits the paging fields and Rows of FinancialDisclosureTracePageModel and adds no members.
 */
namespace JalnovoAccModel.FinancialReporting
{
    public class FinancialInventoryDetailPageModel : FinancialDisclosureTracePageModel
    {
    }
}
