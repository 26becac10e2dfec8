/*
 * Holds settings for one grid column in a template, keyed by GTmplID, NameSpace, FormName,
 * GridName and ColumnKey, with width, visibility and position.
 */
using System;

namespace JalnovoAccModel
{
    public class FormGridExPropertiesModel
    {
        public Guid GTmplID { get; set; }
        public string NameSpace { get; set; }
        public string FormName { get; set; }
        public string GridName { get; set; }
        public string ColumnKey { get; set; }
        public int Width { get; set; }
        public bool Visible { get; set; }
        public int Position { get; set; }
    }
}
