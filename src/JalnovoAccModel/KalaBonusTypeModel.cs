/*
 * Pairs an int KalaBonusTypeCode with its name.
 */
namespace JalnovoAccModel
{
    public class KalaBonusTypeModel
    {
        public int KalaBonusTypeCode { get; set; }
        public string KalaBonusTypeName { get; set; }
    }
}
