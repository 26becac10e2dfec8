/*
 * Holds one grid column's name and text for a language, with an int FormControlsPropertiesID of
 * the same name and type as the id in FormControlsPropertiesModel.
 */
namespace JalnovoAccModel
{
    public class FormGridPropertiesModel
    {
        public int FormGridPropertiesID { get; set; }
        public int FormControlsPropertiesID { get; set; }
        public string ColumnName { get; set; }
        public string ColumnText { get; set; }
        public int LanguageID { get; set; }
    }
}
