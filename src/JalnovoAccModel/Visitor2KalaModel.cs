/*
 * Holds one GKalaID for a VizitorModel's lstVisitor2Kala list.
 */
using System;

namespace JalnovoAccModel
{
    public class Visitor2KalaModel
    {
        public Guid GKalaID { get; set; }
    }
}
