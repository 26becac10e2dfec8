/*
 * Sets a decimal BonusValue for one GKalaID under an int KalaBonusTypeCode of the same name and
 * type as the code in KalaBonusTypeModel.
 */
using System;

namespace JalnovoAccModel
{
    public class LoyalKalaBonusModel
    {
        public Guid LoyalKalaBonusId { get; set; }
        public Guid GKalaID { get; set; }
        public int KalaBonusTypeCode { get; set; }
        public decimal BonusValue { get; set; }
    }
}
