/*
 * Int code and name pair for a person type, with no logic.
 */
namespace JalnovoAccModel
{
    public class PersonTypeModel
    {
        public int PersonTypeID { get; set; }
        public string PersonTypeName { get; set; }
    }
}
