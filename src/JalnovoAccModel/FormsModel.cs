/*
 * Describes a form by ID, code and name, with its first number, a counter-reset flag and OperKind.
 */
namespace JalnovoAccModel
{
    public class FormsModel
    {
        public int FormsID { get; set; }
        public int FormCode { get; set; }
        public string FormName { get; set; }
        public int FirstNo { get; set; }
        public bool ResetCounter { get; set; }
        public int OperKind { get; set; }
    }
}
