/*
 * Describes one control on a form for one language: its name, text, type, position, size, the
 * owning FormsPropertiesID, and any grid columns it has.
 */
using System.Collections.Generic;

namespace JalnovoAccModel
{
    public class FormControlsPropertiesModel
    {
        public int FormControlsPropertiesID { get; set; }
        public string ControlName { get; set; }
        public string Text { get; set; }
        public int LocationLeft { get; set; }
        public int LocationTop { get; set; }
        public int LanguageID { get; set; }
        public int FormsPropertiesID { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public string ControlType { get; set; }
        /// <summary>
        /// Starts empty, so a control with no grid columns has an empty list rather than null.
        /// </summary>
        public List<FormGridPropertiesModel> lstFormGridProperties { get; set; } = new List<FormGridPropertiesModel>();
    }
}
