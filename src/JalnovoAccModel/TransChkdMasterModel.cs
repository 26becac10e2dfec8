/*
 * Header of a TransChkd batch: number, date, an OperKind code, bank and cash sources, a Sanad
 * link, four GTafzil Guids for Vakhast and ReturnToCustomer, audit stamps and two child lists that
 * start empty.
 */
using System;
using System.Collections.Generic;

namespace JalnovoAccModel
{
    public class TransChkdMasterModel
    {
        public Guid GTransChkdMasterId { get; set; }
        public string TransChkdNo { get; set; }
        public string TransDate { get; set; }
        public byte OperKind { get; set; }
        public string Description { get; set; }
        public int FinancialYear { get; set; }
        public Guid GSanadId { get; set; }
        public string SanadNo { get; set; }
        public Guid GBankId { get; set; }
        public Guid GSrcCashId { get; set; }
        public string CashName { get; set; }
        /// <summary>
        /// Sanad starts null and sits beside GSanadId and SanadNo, which nothing here keeps in step
        /// with it.
        /// </summary>
        public SanadModel Sanad { get; set; }
        public Guid GParID { get; set; }
        public Guid GCompanyID { get; set; }
        public Guid GVakhastCustomerTafzilId5 { get; set; }
        public Guid GVakhastCustomerTafzilId6 { get; set; }
        public Guid GReturnToCustomerTafzilId5 { get; set; }
        public Guid GReturnToCustomerTafzilId6 { get; set; }
        public Guid CreatedBy { get; set; }
        public string CreatedDate { get; set; }
        public Guid LastUpdatedBy { get; set; }
        public string LastUpdatedDate { get; set; }
        public List<ChkdModel> LstChkd { get; set; } = new List<ChkdModel>();
        /// <summary>
        /// LstChkd and LstTransChkd are filled separately; nothing here pairs each TransChkdModel's
        /// GChkdID with an entry of LstChkd.
        /// </summary>
        public List<TransChkdModel> LstTransChkd { get; set; } = new List<TransChkdModel>();
    }
}
