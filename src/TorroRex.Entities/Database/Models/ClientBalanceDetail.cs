/*
 * Works out how much a client must top up to afford a primary or secondary plan. Every constructor
 * ends in Fill, which takes the plan's id, its name in the chosen language, a price and the
 * account total.
 */
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    // What a plan costs against what the client's account holds.
    public class ClientBalanceDetail
    {
        public string OfferingId { get; set; }
        public string PlanName { get; set; }
        public decimal Price { get; set; }
        public decimal Balance { get; set; }
        public decimal AmountToRecharge { get; set; }
        public bool IsNeedRecharge { get; set; }

        /// <summary>
        /// A null plan gives a null id and name and a price of zero, so no recharge is needed.
        /// </summary>
        public ClientBalanceDetail(PrimaryPlan plan, AccountDetailsDTO balance, ServiceLanguage language)
        {
            Fill(plan?.OfferingId, language == ServiceLanguage.Arabic ? plan?.DisplayNameAR : plan?.DisplayNameEN, plan?.Price ?? 0, balance);
        }

        public ClientBalanceDetail(SecondaryPlan plan, AccountDetailsDTO balance, ServiceLanguage language)
            : this(plan?.Price ?? 0, balance, plan, language)
        {
        }

        public ClientBalanceDetail(decimal price, AccountDetailsDTO balance, SecondaryPlan plan, ServiceLanguage language)
        {
            Fill(plan?.OfferingId, language == ServiceLanguage.Arabic ? plan?.DisplayNameAR : plan?.DisplayNameEN, price, balance);
        }

        /// <summary>
        /// Computes with the given price, then swaps in the retention offer id when there is one.
        /// </summary>
        public ClientBalanceDetail(decimal price, AccountDetailsDTO balance, SegmentRetentionOffer retentionOffer, SecondaryPlan plan, ServiceLanguage language)
            : this(price, balance, plan, language)
        {
            OfferingId = retentionOffer?.RetentionOfferId ?? OfferingId;
        }

        private void Fill(string offeringId, string planName, decimal price, AccountDetailsDTO balance)
        {
            OfferingId = offeringId;
            PlanName = planName;
            Price = price;
            Balance = balance?.TotalAmount ?? 0;
            // The shortfall never goes negative. For example, a price of 100 with a balance of 30
            // gives 70 to recharge, and a balance of 150 gives 0. A null balance counts as 0, so
            // the recharge then equals the price.
            AmountToRecharge = Price > Balance ? Price - Balance : 0;
            IsNeedRecharge = AmountToRecharge > 0;
        }
    }
}
