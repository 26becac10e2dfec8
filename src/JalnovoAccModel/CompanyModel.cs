/*
 * Holds a company with an int CompanyID, unlike the Guid GCompanyID used in many other models.
 */
namespace JalnovoAccModel
{
    public class CompanyModel
    {
        public int CompanyID { get; set; }
        public string CompanyName { get; set; }
    }
}
