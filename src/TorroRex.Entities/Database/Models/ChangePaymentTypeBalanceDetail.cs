using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    // What moving to a plan of the other payment type costs: the new plan against the balance, and the credit it brings.
    public class ChangePaymentTypeBalanceDetail : ClientBalanceDetail
    {
        public PaymentType CurrentPaymentType { get; set; }
        public PaymentType NewPaymentType { get; set; }
        public decimal CreditLimit { get; set; }

        public ChangePaymentTypeBalanceDetail(PrimaryPlan currentPlan, PrimaryPlan newPlan, AccountDetailsDTO balance, ServiceLanguage language)
            : base(newPlan, balance, language)
        {
            CurrentPaymentType = currentPlan?.PaymentType ?? PaymentType.Unknown;
            NewPaymentType = newPlan.PaymentType;
            CreditLimit = newPlan.CreditLimit;
        }
    }
}
