/*
 * Carries an error as three text properties, ECode, EName and EDesc.
 */
namespace DORSANEX.CommonLibrary
{
    public class ErrorEntity
    {
        public string ECode { get; set; }
        public string EName { get; set; }
        public string EDesc { get; set; }
    }
}
