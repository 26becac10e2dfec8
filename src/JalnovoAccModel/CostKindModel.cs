/*
 * Holds a lookup pair of an int CostKindID and its name.
 */
namespace JalnovoAccModel
{
    public class CostKindModel
    {
        public int CostKindID { get; set; }
        public string CostKindName { get; set; }
    }
}
