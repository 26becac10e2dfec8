/*
 * A Vizitor with contact fields, a GSubDetailID link, a decimal Vasighe and an Active flag, plus
 * four link lists for Kala, Pursant rates, customers and routes.
 */
using System;
using System.Collections.Generic;

namespace JalnovoAccModel
{
    public class VizitorModel
    {
        public Guid GVisitorID { get; set; }
        public string VizitorCode { get; set; }
        public string VizitorName { get; set; }
        public Guid GSubDetailID { get; set; }
        public decimal Vasighe { get; set; }
        public string Mobile { get; set; }
        public string Fax { get; set; }
        public string Phone { get; set; }
        public string Address { get; set; }
        public Guid GCompanyID { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// All four lists start empty, and each entry holds only a key or a rate, not the parent's
        /// GVisitorID.
        /// </summary>
        public List<Visitor2KalaModel> lstVisitor2Kala { get; set; } = new List<Visitor2KalaModel>();
        public List<VizitorPursantDetailModel> lstVizitorPursantDetail { get; set; } = new List<VizitorPursantDetailModel>();
        public List<VisitorToCustomerModel> lstVisitorToCustomer { get; set; } = new List<VisitorToCustomerModel>();
        public List<VizitorToRouteModel> lstVizitorToRoute { get; set; } = new List<VizitorToRouteModel>();
    }
}
