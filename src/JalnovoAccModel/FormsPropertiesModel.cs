/*
 * Tops a three-level form layout: a form with its size and language holds controls, each control
 * holds grid columns, and both nested lists start empty.
 */
using System.Collections.Generic;

namespace JalnovoAccModel
{
    public class FormsPropertiesModel
    {
        public int FormsPropertiesID { get; set; }
        public string FormName { get; set; }
        public string Text { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int LanguageID { get; set; }
        public List<FormControlsPropertiesModel> lstFormControlsProperties { get; set; } = new List<FormControlsPropertiesModel>();
    }
}
