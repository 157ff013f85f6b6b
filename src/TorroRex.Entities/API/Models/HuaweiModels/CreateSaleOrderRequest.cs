/*
 * Builds the BSS create-sale-order payload for a new line or an extra SIM. It has three parts: an
 * order header, the customer with certificate and contact, and one order item. The order item
 * holds the subscriber's SIM information, new account and primary offering. The extra-SIM and
 * new-line constructors each fill all three parts. The two port-in constructors chain to them and
 * then add the donor operator, and the new-line port-in one also replaces the service number and
 * ICCID. The nested classes and enums give the payload its shape, and many of their members stay
 * unset here.
 */
using System.Collections.Generic;
using TorroRex.Common.Configuration;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.OnboardingModels;
using TorroRex.Entities.API.Models.Portability;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class CreateSaleOrderRequest
    {
        public SaleOrder Order { get; set; }
        public SaleCustomer Customer { get; set; }
        public SaleOrderItem OrderItem { get; set; }

        /// <summary>
        /// Leaves Order, Customer and OrderItem null.
        /// </summary>
        public CreateSaleOrderRequest()
        {
        }

        // The sale order that activates an extra SIM of the client on the multi-SIM plan, under the client's BSS customer.
        public CreateSaleOrderRequest(Client client, Nationality nationality, string iccid, ExtraSimOtoOrder extraSim, OtoOrder mainOrder, PrimaryPlan multiSimPrimaryPlan, ConfigurationSettings settings, string esimEmail = null)
        {
            // One name object is shared by the customer, the contact and the new account, so a
            // later change to it shows in all three.
            var name = new PersonName { FirstName = client.FirstName, LastName = client.LastName };
            // The header pairs the client's HuaweiCustomerId with the extra SIM's own external
            // order Id and MSISDN, not the main order's.
            Order = new SaleOrder { ExternalOrderId = extraSim.ExternalOrderId, ExistingCustId = client.HuaweiCustomerId, ServiceNumber = extraSim.Msisdn, EsimEmail = esimEmail };
            // The certificate type is Id only when SematiNationalityId is 113, and Iqama
            // otherwise. The contact email prefers CommunicationEmail and falls back to Email when
            // that is null, empty or whitespace. Nationality must not be null on this path.
            Customer = new SaleCustomer
            {
                CustLevel = CustomerLevel.Normal,
                Name = name,
                Nationality = nationality.SematiNationalityId.ToString(),
                Certificate = new SaleCertificate { IdType = nationality.SematiNationalityId == 113 ? IdType.Id : IdType.Iqama, IdNum = client.NationalityId },
                Contact = new SaleContact { ContactType = ContactType.Primary, Name = name, Email = string.IsNullOrWhiteSpace(client.CommunicationEmail) ? client.Email : client.CommunicationEmail }
            };
            // The new account and primary offering take their payment type, credit limit, offering
            // Id and price from the multi-SIM plan. With no plan they fall back to Prepaid, a
            // credit limit of 0, a price of 0 and a null offering Id. Both languages are "2", and
            // EsimFlag is "Y" only for SimType.ESim.
            OrderItem = new SaleOrderItem
            {
                Subscriber = new SaleSubscriber
                {
                    Information = new SubscriberInformation { ServiceNum = extraSim.Msisdn, ICCID = iccid, Language = "2", WrittenLanguage = "2", EsimFlag = extraSim.SimType == SimType.ESim ? "Y" : "N" },
                    Account = new SaleAccount { IsDefaultAcct = 1, NewAccount = new SaleNewAccount { PaymentType = multiSimPrimaryPlan?.PaymentType ?? PaymentType.Prepaid, Name = name, CreditLimit = multiSimPrimaryPlan?.CreditLimit ?? 0 } },
                    PrimaryOffering = new SalePrimaryOffering { OfferingId = new OfferingIdInfo { OfferingId = multiSimPrimaryPlan?.OfferingId }, Price = multiSimPrimaryPlan?.Price ?? 0 }
                }
            };
        }

        // The same order for a number ported in from another operator.
        public CreateSaleOrderRequest(Client client, Nationality nationality, ExtraSimOtoOrder extraSim, string iccid, Operator currentOperator, OtoOrder mainOrder, PrimaryPlan multiSimPrimaryPlan, ConfigurationSettings settings)
            : this(client, nationality, iccid, extraSim, mainOrder, multiSimPrimaryPlan, settings)
        {
            // Runs after the chained constructor, so OrderItem.Subscriber already exists. A null
            // operator leaves DonorId null but still sets MNPFlag to true.
            OrderItem.Subscriber.MNPPortIn = new SaleMNPPortIn { MNPFlag = true, DonorId = currentOperator?.HuaweiId };
        }

        // The sale order that activates a new line bought in the app: the client's customer, the line's SIM, its plan and
        // the offerings the order brings (secondary plan, friends-and-family group, member-get-member reward).
        public CreateSaleOrderRequest(Client client, Nationality nationality, SimActivationRequest request, OtoOrder order, PrimaryPlan primaryPlan,
            ConfigurationSettings settings, Dictionary<SettingsType, string> globalSettings, decimal initialBalance, string referrerMsisdn,
            string huaweiFNFId, string mgmRewardItemId, SecondaryPlan secondaryPlan)
        {
            // As in the extra-SIM path, one name object is shared by the customer, contact and
            // account.
            var name = new PersonName { FirstName = client.FirstName, LastName = client.LastName };
            // The external order Id, service number and eSIM email all come from the order.
            Order = new SaleOrder { ExternalOrderId = order.OtoOrderId, ExistingCustId = client.HuaweiCustomerId, ServiceNumber = order.MSISDN, EsimEmail = order.ESimEmail };
            // A null nationality leaves Nationality null, and because null never equals 113 it
            // picks Iqama.
            Customer = new SaleCustomer
            {
                CustLevel = CustomerLevel.Normal,
                Name = name,
                Nationality = nationality?.SematiNationalityId.ToString(),
                Certificate = new SaleCertificate { IdType = nationality?.SematiNationalityId == 113 ? IdType.Id : IdType.Iqama, IdNum = client.NationalityId },
                Contact = new SaleContact { ContactType = ContactType.Primary, Name = name, Email = string.IsNullOrWhiteSpace(client.CommunicationEmail) ? client.Email : client.CommunicationEmail }
            };
            // primaryPlan must not be null here. The new account gets the given initial balance. A
            // supplementary offering is added only when the secondary plan has a non-empty
            // offering Id. MGM is added only when a referrer MSISDN is given, with the reward item
            // Id, which may be null. An FNF group is added only when huaweiFNFId is non-empty.
            // Otherwise each of these parts stays null.
            OrderItem = new SaleOrderItem
            {
                Subscriber = new SaleSubscriber
                {
                    Information = new SubscriberInformation { ServiceNum = order.MSISDN, ICCID = order.ICCID, Language = "2", WrittenLanguage = "2", EsimFlag = order.SimType == SimType.ESim ? "Y" : "N" },
                    Account = new SaleAccount { IsDefaultAcct = 1, NewAccount = new SaleNewAccount { PaymentType = primaryPlan.PaymentType, Name = name, CreditLimit = primaryPlan.CreditLimit, InitialBalance = initialBalance } },
                    PrimaryOffering = new SalePrimaryOffering { OfferingId = new OfferingIdInfo { OfferingId = primaryPlan.OfferingId }, Price = primaryPlan.Price },
                    SupplementaryOffering = string.IsNullOrEmpty(secondaryPlan?.OfferingId) ? null : new SaleSupplementaryOffering { OfferingInstance = new SaleOfferingInstance { OfferingId = new OfferingIdInfo { OfferingId = secondaryPlan.OfferingId } } },
                    MGM = string.IsNullOrEmpty(referrerMsisdn) ? null : new SaleMGM { MgmServiceNumber = referrerMsisdn, RewardItemId = mgmRewardItemId },
                    fnfGroup = string.IsNullOrEmpty(huaweiFNFId) ? null : new SaleFNFGroup { FNFGroupId = huaweiFNFId }
                }
            };
        }

        // The same order for a number ported in from another operator.
        public CreateSaleOrderRequest(Client client, Nationality nationality, PortInRequest portabilityRequest, string iccid, Operator currentOperator, OtoOrder order,
            PrimaryPlan plan, Dictionary<SettingsType, string> globalSettings, ConfigurationSettings settings, decimal initialBalance, string mgmMsisdn,
            string promoOperator, string mgmRewardItemId, SecondaryPlan secondaryPlan)
            : this(client, nationality, null, order, plan, settings, globalSettings, initialBalance, mgmMsisdn, promoOperator, mgmRewardItemId, secondaryPlan)
        {
            // The port-in MSISDN, with its country code removed, replaces the order's number. The
            // order's MSISDN is kept only when portabilityRequest is null or that call returns
            // null.
            Order.ServiceNumber = portabilityRequest?.MSISDN.RemoveCountryCode() ?? order.MSISDN;
            // Copies the number into the subscriber information so that the header and the
            // subscriber carry the same number.
            OrderItem.Subscriber.Information.ServiceNum = Order.ServiceNumber;
            // The given ICCID replaces the order's ICCID that the chained constructor set.
            OrderItem.Subscriber.Information.ICCID = iccid;
            // A null operator leaves DonorId null while MNPFlag is still true.
            OrderItem.Subscriber.MNPPortIn = new SaleMNPPortIn { MNPFlag = true, DonorId = currentOperator?.HuaweiId };
        }

        /// <summary>
        /// Order header: the external order Id, the existing customer Id, the line's service
        /// number, and an eSIM email that may be null.
        /// </summary>
        public class SaleOrder
        {
            public string ExternalOrderId { get; set; }
            public string ExistingCustId { get; set; }
            public string ServiceNumber { get; set; }
            public string EsimEmail { get; set; }
        }

        /// <summary>
        /// Name parts. No constructor here sets MiddleName, so it stays null.
        /// </summary>
        public class PersonName
        {
            public string FirstName { get; set; }
            public string MiddleName { get; set; }
            public string LastName { get; set; }
        }

        /// <summary>
        /// Customer part: level, name, nationality as text, identity certificate and primary
        /// contact.
        /// </summary>
        public class SaleCustomer
        {
            public CustomerLevel CustLevel { get; set; }
            public PersonName Name { get; set; }
            public string Nationality { get; set; }
            public SaleCertificate Certificate { get; set; }
            public SaleContact Contact { get; set; }
        }

        /// <summary>
        /// Identity document: the IdType chosen from the nationality, and the client's
        /// NationalityId as the number.
        /// </summary>
        public class SaleCertificate
        {
            public IdType IdType { get; set; }
            public string IdNum { get; set; }
        }

        public class SaleContact
        {
            public ContactType ContactType { get; set; }
            public PersonName Name { get; set; }
            public string Email { get; set; }
        }

        /// <summary>
        /// Each order built here holds exactly one subscriber.
        /// </summary>
        public class SaleOrderItem
        {
            public SaleSubscriber Subscriber { get; set; }
        }

        /// <summary>
        /// Everything about the new line. SupplementaryOffering, MNPPortIn, MGM and fnfGroup stay
        /// null unless a constructor adds them.
        /// </summary>
        public class SaleSubscriber
        {
            public SubscriberInformation Information { get; set; }
            public SaleAccount Account { get; set; }
            public SalePrimaryOffering PrimaryOffering { get; set; }
            public SaleSupplementaryOffering SupplementaryOffering { get; set; }
            public SaleMNPPortIn MNPPortIn { get; set; }
            public SaleMGM MGM { get; set; }
            public SaleFNFGroup fnfGroup { get; set; }
        }

        /// <summary>
        /// No constructor here sets Password or TCCFlag, so both stay null.
        /// </summary>
        public class SubscriberInformation
        {
            public string ServiceNum { get; set; }
            public string ICCID { get; set; }
            public string Language { get; set; }
            public string WrittenLanguage { get; set; }
            public string Password { get; set; }
            public bool? TCCFlag { get; set; }
            public string EsimFlag { get; set; }
        }

        /// <summary>
        /// Every constructor here sets IsDefaultAcct to 1 and attaches a new account.
        /// </summary>
        public class SaleAccount
        {
            public int IsDefaultAcct { get; set; }
            public SaleNewAccount NewAccount { get; set; }
        }

        /// <summary>
        /// The constructors leave Title, BillCycleType, Currency and AcctPayMethod at their
        /// defaults, and the extra-SIM path also leaves InitialBalance at 0.
        /// </summary>
        public class SaleNewAccount
        {
            public PaymentType PaymentType { get; set; }
            public decimal CreditLimit { get; set; }
            public AccountTitle Title { get; set; }
            public PersonName Name { get; set; }
            public string BillCycleType { get; set; }
            public string Currency { get; set; }
            public decimal InitialBalance { get; set; }
            public AccountPayMethod AcctPayMethod { get; set; }
        }

        /// <summary>
        /// PurchaseSeq is never set here and stays null.
        /// </summary>
        public class OfferingIdInfo
        {
            public string OfferingId { get; set; }
            public string PurchaseSeq { get; set; }
        }

        public class SalePrimaryOffering
        {
            public OfferingIdInfo OfferingId { get; set; }
            public decimal Price { get; set; }
        }

        public class SaleOfferingInstance
        {
            public OfferingIdInfo OfferingId { get; set; }
        }

        public class SaleEffectiveMode
        {
            public string EffectiveDate { get; set; }
        }

        public class SaleActiveMode
        {
            public string ActiveDate { get; set; }
        }

        /// <summary>
        /// Only OfferingInstance is filled here. EffectiveMode, ExpirationDate and ActiveMode stay
        /// null.
        /// </summary>
        public class SaleSupplementaryOffering
        {
            public SaleOfferingInstance OfferingInstance { get; set; }
            public SaleEffectiveMode EffectiveMode { get; set; }
            public string ExpirationDate { get; set; }
            public SaleActiveMode ActiveMode { get; set; }
        }

        /// <summary>
        /// Set only by the two port-in constructors, with MNPFlag true.
        /// </summary>
        public class SaleMNPPortIn
        {
            public bool MNPFlag { get; set; }
            public string DonorId { get; set; }
        }

        /// <summary>
        /// The referrer's service number and the reward item Id.
        /// </summary>
        public class SaleMGM
        {
            public string MgmServiceNumber { get; set; }
            public string RewardItemId { get; set; }
        }

        public class SaleFNFGroup
        {
            public string FNFGroupId { get; set; }
        }

        /// <summary>
        /// Every constructor here uses Normal.
        /// </summary>
        public enum CustomerLevel
        {
            Normal = 1,
            VIP = 2
        }

        /// <summary>
        /// Only Primary is used here.
        /// </summary>
        public enum ContactType
        {
            Primary = 1,
            Secondary = 2
        }

        /// <summary>
        /// A type separate from ChangePaymentToPostpaidModel.AccountTitle, with the same members
        /// and values. SaleNewAccount.Title is never set here.
        /// </summary>
        public enum AccountTitle
        {
            Mr = 1,
            Mrs = 2,
            Ms = 3
        }

        public enum AccountPayMethod
        {
            Cash = 1,
            Card = 2
        }
    }
}
