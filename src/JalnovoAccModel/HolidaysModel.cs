/*
 * Holds one holiday: a Guid key, its date as a string and a description.
 */
using System;

namespace JalnovoAccModel
{
    public class HolidaysModel
    {
        public Guid HolidaysID { get; set; }
        public string HolidayDate { get; set; }
        public string Description { get; set; }
    }
}
