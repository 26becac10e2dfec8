/*
 * Holds a lookup row that pairs an int CenterBaseTypeCode with its display name.
 */
namespace JalnovoAccModel
{
    public class CenterBaseTypeModel
    {
        public int CenterBaseTypeCode { get; set; }
        public string CenterBaseTypeName { get; set; }
    }
}
