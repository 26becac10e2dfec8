/*
 * Pairs a Guid key with SettingBits, a 64-bit long field.
 */
using System;

namespace JalnovoAccModel
{
    public class BitSettingModel
    {
        public Guid BitSettingId { get; set; }
        public long SettingBits { get; set; }
    }
}
