/*
 * Describes one cheque line: the serial it belongs to and its CheckSerial, the account, amount,
 * date, status and texts, and links to the operation, pass and Ebtal records. It also carries
 * currency type, rate and price, Sayad and national ids, a PardakhtTypeCode and SubDetail ids.
 */
using System;

namespace JalnovoAccModel
{
    public class CheckDetailModel
    {
        public Guid GSerialId { get; set; }
        public int SerialId { get; set; }
        public Guid GCheckId { get; set; }
        public int CheckSerial { get; set; }
        public Guid GAccountId { get; set; }
        public Guid GAccID { get; set; }
        /// <summary>
        /// AccountNo is a separate object from GAccountId and stays null on a new instance.
        /// </summary>
        public AccountNoModel AccountNo { get; set; }
        public string CheckDate { get; set; }
        public double CheckPrice { get; set; }
        public string CheckFor { get; set; }
        public string CheckSubject { get; set; }
        public string CheckStatus { get; set; }
        public Guid GSanadradID { get; set; }
        public Guid GOperID { get; set; }
        public byte OperKind { get; set; }
        public Guid GPassID { get; set; }
        public Guid GEbtalID { get; set; }
        public Guid GCurrencyTypeID { get; set; }
        public decimal CurrencyRate { get; set; }
        public decimal CurrencyPrice { get; set; }
        public Guid GCompanyID { get; set; }
        public bool CreateManualy { get; set; }
        public string SayadNo { get; set; }
        public string NationalId { get; set; }
        public int PardakhtTypeCode { get; set; }
        public Guid GSubDetailID { get; set; }
        public Guid GSubDetailID5 { get; set; }
        public Guid GSubDetailID6 { get; set; }
        /// <summary>
        /// The pass side keeps its own SubDetail ids suffixed 5 and 6, next to the GSubDetailID
        /// set.
        /// </summary>
        public Guid GPassSubDetailID5 { get; set; }
        public Guid GPassSubDetailID6 { get; set; }
        public string Par_SubDetailName { get; set; }
    }
}
