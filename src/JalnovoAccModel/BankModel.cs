/*
 * Holds a bank with its name, a cheque image as raw bytes, and a report file name.
 */
using System;

namespace JalnovoAccModel
{
    public class BankModel
    {
        public Guid BankId { get; set; }
        public string BankName { get; set; }
        public byte[] ChequeImage { get; set; }
        public string ReportFileName { get; set; }
    }
}
