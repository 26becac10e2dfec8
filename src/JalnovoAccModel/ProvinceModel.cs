/*
 * Pairs a province's Guid key with its name.
 */
using System;

namespace JalnovoAccModel
{
    public class ProvinceModel
    {
        public Guid GProvinceID { get; set; }
        public string ProvinceName { get; set; }
    }
}
