/*
 * Converts a DateTime to a zero-padded Persian year/month/day string and back through one shared
 * PersianCalendar; SystemType is a static setting that starts at Aplus.Jalnovo.
 */
using System;
using System.Globalization;

namespace DORSANEX.CommonLibrary
{
    public static class AHelper
    {
        private static readonly PersianCalendar Calendar = new PersianCalendar();

        public static Aplus SystemType { get; set; } = Aplus.Jalnovo;

        public static string ToShamsi(DateTime date)
        {
            return string.Format("{0:0000}/{1:00}/{2:00}", Calendar.GetYear(date), Calendar.GetMonth(date), Calendar.GetDayOfMonth(date));
        }

        public static DateTime ToMiladi(string shamsiDate)
        {
            string[] parts = shamsiDate.Split('/');
            // Needs three slash-separated integers; fewer parts or non-digits throw, and the
            // result is at midnight.
            return Calendar.ToDateTime(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), 0, 0, 0, 0);
        }
    }
}
