using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Helpers;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.StandIns;
using Xunit;
using static TorroRex.Entities.API.Models.HuaweiModels.CreateSaleOrderRequest;

namespace TorroRex.Tests
{
    [Collection("BackEnd")]
    public class H1Tests
    {
        private readonly BackEndFixture _fixture;

        public H1Tests(BackEndFixture fixture)
        {
            _fixture = fixture;
        }

        private static string NewNumber()
        {
            return "5" + RandomNumberGenerator.GetInt32(10000000, 99999999);
        }

        private static HuaweiSubscriber Seed(string number, string idNum = null)
        {
            var customer = HuaweiStandIn.Store.AddCustomer(new HuaweiCustomer { FirstName = "Sara", LastName = "Ali", IdType = "1", IdNum = idNum ?? Guid.NewGuid().ToString("N") });
            return HuaweiStandIn.Store.AddSubscriber(new HuaweiSubscriber { ServiceNumber = number, CustId = customer.CustId, ICCID = "8996601" + number, PrimaryOfferingId = "1001" });
        }

        private static CreateSaleOrderRequest SaleOrder(string number, string iccid, string externalOrderId)
        {
            return new CreateSaleOrderRequest
            {
                Order = new SaleOrder { ExternalOrderId = externalOrderId, ServiceNumber = number },
                Customer = new SaleCustomer
                {
                    Name = new PersonName { FirstName = "Omar", LastName = "Saleh" },
                    Nationality = "SA",
                    Certificate = new SaleCertificate { IdType = IdType.Id, IdNum = "1" + number }
                },
                OrderItem = new SaleOrderItem
                {
                    Subscriber = new SaleSubscriber
                    {
                        Information = new SubscriberInformation { ServiceNum = number, ICCID = iccid, Language = "2", EsimFlag = "N" },
                        Account = new SaleAccount { IsDefaultAcct = 1, NewAccount = new SaleNewAccount { PaymentType = PaymentType.Prepaid, Currency = "1125", Name = new PersonName { FirstName = "Omar" } } },
                        PrimaryOffering = new SalePrimaryOffering { OfferingId = new OfferingIdInfo { OfferingId = "2001" } }
                    }
                }
            };
        }

        [Fact]
        public async Task CustomerInformationIsReadByNumberAndByHashedNationalId()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetCustomerHuaweiService();
            string number = NewNumber();
            string nationalId = "10" + number;
            var seeded = Seed(number, EncryptionHelper.ComputeAesGcmHash(nationalId, _fixture.Configuration["Huawei:EncryptionKey"]));

            var byNumber = await service.QueryCustomerInformation(number);
            Assert.Equal(seeded.CustId, byNumber.CustId);
            Assert.Equal("Sara", byNumber.Name.FirstName);

            var byId = await service.QueryCustomerInformation(nationalId, new Nationality { SematiNationalityId = 113 });
            Assert.Equal(seeded.CustId, byId.CustId);

            var log = await scope.ServiceProvider.GetRequiredService<IOutgoingLogEntryRepository>().GetAll();
            Assert.Contains(log, l => l.ThirdParty == "Huawei" && l.IsFail == false && l.Request.Contains(number) && !l.Request.Contains("local-huawei-password"));
        }

        [Fact]
        public async Task BssErrorCodesBecomeTheServiceExceptions()
        {
            using var scope = _fixture.Scope();
            var customers = scope.ServiceProvider.GetCustomerHuaweiService();
            var subscribers = scope.ServiceProvider.GetSubscriberHuaweiService();

            var noCustomer = await Assert.ThrowsAsync<KSAException>(() => customers.QueryCustomerInformation(NewNumber()));
            Assert.Same(KSAExceptionCode.Huawei230015, noCustomer.Code);
            var noSubscriber = await Assert.ThrowsAsync<KSAException>(() => subscribers.QuerySubInfo(NewNumber()));
            Assert.Same(KSAExceptionCode.Huawei230018, noSubscriber.Code);
            var noNumber = await Assert.ThrowsAsync<KSAException>(() => customers.QueryCustomerInformation(""));
            Assert.Equal(KSAExceptionCode.Client.NoServiceNumber, noNumber.Code);

            var log = await scope.ServiceProvider.GetRequiredService<IOutgoingLogEntryRepository>().GetAll();
            Assert.Contains(log, l => l.IsFail == true && l.Response.Contains(HuaweiStandIn.SUBSCRIBER_DOES_NOT_EXIST));
        }

        [Fact]
        public async Task SubscriberIsQueriedAndChanged()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetSubscriberHuaweiService();
            string number = NewNumber();
            var seeded = Seed(number);

            var ids = await service.QueryEntityIds("966" + number);
            Assert.Equal(seeded.AcctId, ids.AcctId);
            await service.ChangeSubscriberInformation(new ChangeSubscriberInformation { PhoneNumber = "+966" + number, Language = "2", IMEI = "356938035643809" });
            var info = await service.QuerySubInfo(number);
            Assert.Equal("2", info.Subscriber.Language);
            Assert.Equal("356938035643809", info.Subscriber.IMEI);
            var all = await service.QuerySubscriberAllInfo(new QuerySubscriberAllInformationRequest(number, true));
            Assert.Equal(seeded.ICCID, all.Subscriber.ICCID);
            seeded.MnpOrderStatus = "Completed";
            Assert.Equal("Completed", (await service.QueryMNPOrder(number)).OrderStatus);
            await Assert.ThrowsAsync<KSAException>(() => service.QueryEntityIds(null));
        }

        [Fact]
        public async Task SalesOrderCreatesTheLineAndIsRetrievedAndItsSimChanged()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetOrderHuaweiService();
            string number = NewNumber();
            string externalOrderId = Guid.NewGuid().ToString("N");

            var created = await service.CreateSalesOrder(SaleOrder(number, "89966010" + number, externalOrderId));
            var subscriber = HuaweiStandIn.Store.FindSubscriber(number);
            Assert.Equal(created.SubId, subscriber.SubId);
            Assert.Equal("2001", subscriber.PrimaryOfferingId);

            var retrieved = await service.RetrieveOrder(created.OrderId);
            Assert.Equal(externalOrderId, retrieved.Single().ExternalOrderId);

            var repeated = await Assert.ThrowsAsync<KSAException>(() => service.CreateSalesOrder(SaleOrder(NewNumber(), "89966011" + number, externalOrderId)));
            Assert.Same(KSAExceptionCode.Huawei230764, repeated.Code);

            await service.ChangeSubSIMReq(new ChangeSubSIMRequest { MSISDN = "+966" + number, NewICCID = "89966019" + number, EsimFlag = "N" });
            Assert.Equal("89966019" + number, HuaweiStandIn.Store.FindSubscriber(number).ICCID);
            await Assert.ThrowsAsync<KSAException>(() => service.RetrieveOrder(""));
        }

        [Fact]
        public async Task MultiSimOrderJoinsTheMainAccountAndOrdersGoThroughTheirPools()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetOrderHuaweiService();
            string main = NewNumber();
            string extra = NewNumber();
            var created = await service.CreateSalesOrder(SaleOrder(main, "89966020" + main, Guid.NewGuid().ToString("N")));

            var extraOrder = SaleOrder(extra, "89966021" + extra, Guid.NewGuid().ToString("N"));
            extraOrder.Order.ExistingCustId = created.CustId.ToString();
            await service.CreateMultiSimSalesOrder(extraOrder, created.AcctId.ToString(), false);
            var extraLine = HuaweiStandIn.Store.FindSubscriber(extra);
            Assert.Equal(created.AcctId, extraLine.AcctId);
            Assert.Equal(created.CustId, extraLine.CustId);

            var log = (await scope.ServiceProvider.GetRequiredService<IOutgoingLogEntryRepository>().GetAll()).Where(l => l.Request?.Contains("CreateSaleOrderReqMsg") == true).ToList();
            Assert.Contains(log, l => l.Request.Contains(main) && l.Request.Contains("<com:OperatorId>NewPoolOperator</com:OperatorId>") && l.Request.Contains("<com:Channel>APPNEW</com:Channel>"));
            Assert.Contains(log, l => l.Request.Contains(extra) && !l.Request.Contains("OperatorId") && l.Request.Contains("<com:Channel>APP</com:Channel>"));

            var inUse = await Assert.ThrowsAsync<KSAException>(() => service.ChangeSubSIMReq(new ChangeSubSIMRequest { MSISDN = main, NewICCID = "89966021" + extra, EsimFlag = "N" }));
            Assert.Same(KSAExceptionCode.Huawei820178, inUse.Code);
        }

        [Fact]
        public async Task SupplementaryOfferingsAreSubscribedListedAndCancelled()
        {
            using var scope = _fixture.Scope();
            var offerings = scope.ServiceProvider.GetOfferingHuaweiService();
            var number = NewNumber();
            Seed(number).Offerings.Add(new HuaweiOffering { OfferingId = "1001", Primary = true, PurchaseSeq = 1 });
            var offeringId = "77" + RandomNumberGenerator.GetInt32(100000, 999999);
            await scope.ServiceProvider.GetSecondaryPlanRepository().Add(new SecondaryPlan { OfferingId = offeringId, OfferingName = "Blue Data 10GB", Price = 25 });
            ((MemoryCache)scope.ServiceProvider.GetRequiredService<IMemoryCache>()).Compact(1.0);

            Assert.Equal("1001", (await offerings.QueryPurchasedPrimaryOffering("966" + number)).OfferingId);
            var subscribed = await offerings.ChangeSupplementaryOffering(new ChangeSupplementaryOfferingRequest { PhoneNumber = number, NewOfferId = offeringId });
            Assert.False(string.IsNullOrEmpty(subscribed.OrderId));
            Assert.Contains(await offerings.QueryPurchasedSupplementaryOfferings(number), o => o.OfferingId == offeringId);
            await Assert.ThrowsAsync<KSAException>(() => offerings.ChangeSupplementaryOffering(new ChangeSupplementaryOfferingRequest { PhoneNumber = number, NewOfferId = offeringId }));

            await offerings.CancelSupplementaryOffering(new CancelOffering { PhoneNumber = number, OfferingId = offeringId });
            Assert.DoesNotContain(await offerings.QueryPurchasedSupplementaryOfferings(number), o => o.OfferingId == offeringId);
            Assert.Equal(KSAExceptionCode.Huawei.InvalidRequest, (await Assert.ThrowsAsync<KSAException>(() => offerings.ChangePrimaryOffering(null))).Code);
        }
    }
}
