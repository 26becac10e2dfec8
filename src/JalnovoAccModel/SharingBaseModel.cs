/*
 * Pairs a sharing base code with its name.
 */
namespace JalnovoAccModel
{
    public class SharingBaseModel
    {
        public int SharingBaseCode { get; set; }
        public string SharingBaseName { get; set; }
    }
}
