/*
 * A StartDate string paired with a decimal DarsadPursant.
 */
using System;

namespace JalnovoAccModel
{
    public class VizitorPursantDetailModel
    {
        public string StartDate { get; set; }
        public decimal DarsadPursant { get; set; }
    }
}
