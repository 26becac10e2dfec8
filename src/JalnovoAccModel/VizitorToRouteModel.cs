/*
 * Holds one GRouteID for a VizitorModel's lstVizitorToRoute list.
 */
using System;

namespace JalnovoAccModel
{
    public class VizitorToRouteModel
    {
        public Guid GRouteID { get; set; }
    }
}
