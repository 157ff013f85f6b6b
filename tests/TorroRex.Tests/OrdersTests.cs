/*
 * Integration tests that drive the back end's order services end to end: mails and SMS, reports,
 * back-office queries, duplicate checks, delivery, and each kind of order creator. Each test opens
 * its own DI scope from the shared fixture and seeds clients, orders, plans and settings through
 * repositories. It then calls a service and checks the result through repositories, the captured
 * mail and SMS, and the static in-memory delivery, billing and payment stores. Helpers make random
 * numbers, addresses, cities and item names so that tests sharing one database and those static
 * stores do not find each other's data. Most order-creator tests call CreateOrder first and then
 * CompletePaidOrder, in the same order the payment flow uses.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Text;
using System.Threading.Tasks;
using System;
using ClosedXML.Excel;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.API.Models.GlobalSettingsModels;
using TorroRex.Entities.API.Models.HyperPayModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.OTOModels.RequestModels;
using TorroRex.Entities.API.Models.OrderSummaryModels;
using TorroRex.Entities.API.Models.PaymentModels.DTO;
using TorroRex.Entities.API.Models.PaymentModels.Requests;
using TorroRex.Entities.API.Models.Portability;
using TorroRex.Entities.API.Models.RechargeDenominationModels.Requests;
using TorroRex.Entities.API.Models.SmsModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.StandIns;
using Xunit;

namespace TorroRex.Tests
{
    /// <summary>
    /// xUnit gives every class in the "BackEnd" collection the same BackEndFixture instance and
    /// runs those classes one after another, never in parallel with each other.
    /// </summary>
    [Collection("BackEnd")]
    public class OrdersTests
    {
        /// <summary>
        /// The fixture is shared by every test in the collection. Each test takes its own scope
        /// from it, so scoped services and their database units of work are not shared between
        /// tests.
        /// </summary>
        private readonly BackEndFixture _fixture;

        public OrdersTests(BackEndFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Builds "5" followed by an eight-digit random number. GetInt32 excludes its upper bound,
        /// so 10000000 gives "510000000" and 99999998 is the largest possible suffix. The result
        /// always has nine characters. It is random so that repeated runs against the same database
        /// seldom reuse a number.
        /// </summary>
        private static string NewNumber()
        {
            return "5" + RandomNumberGenerator.GetInt32(10000000, 99999999);
        }

        /// <summary>
        /// The "N" format writes the GUID as 32 hex digits without hyphens. Each call gives a new
        /// recipient, so a lookup by recipient finds only the mail meant for the test that made the
        /// address.
        /// </summary>
        private static string NewAddress()
        {
            return $"o1-{Guid.NewGuid():N}@example.com";
        }

        /// <summary>
        /// The login Email defaults to a fresh address, and CommunicationEmail stays null unless
        /// the caller passes one. Callers use the returned entity's Id, PhoneNumber and Email in
        /// later calls and assertions.
        /// </summary>
        private static async Task<Client> AddClient(IServiceProvider services, string email = null, string communicationEmail = null)
        {
            return await services.GetClientRepository().Add(new Client
            {
                Guid = Guid.NewGuid(), PhoneNumber = NewNumber(), FirstName = "Sara", LastName = "Ali", FirstNameAR = "سارة",
                Email = email ?? NewAddress(), CommunicationEmail = communicationEmail
            });
        }

        /// <summary>
        /// OtoOrderId is the first 12 hex digits of a new GUID. The defaults are plan 7, a physical
        /// SIM, home delivery, a new line and the item "SIM"; the duplicate-check test depends on
        /// the first three.
        /// </summary>
        private static async Task<OtoOrder> AddOrder(IServiceProvider services, int clientId, Action<OtoOrder> set = null)
        {
            var order = new OtoOrder
            {
                OtoOrderId = Guid.NewGuid().ToString("N").Substring(0, 12), MSISDN = NewNumber(), ClientId = clientId, SelectedPlanId = 7,
                SimType = SimType.Physical, DeliveryType = PickupType.HomeDelivery, Type = OrderType.NewLine, BoughtItemName = "SIM", AddedDate = DateTime.UtcNow
            };
            // The callback runs before Add, so whatever the caller sets is saved with the order. A
            // null callback keeps the defaults.
            set?.Invoke(order);
            return await services.GetOtoOrderRepository().Add(order);
        }

        // The message sent to the address, its headers and its decoded text parts.
        private static string ReceivedMail(string address)
        {
            // Finds the captured message by its recipient header and returns null when none
            // arrived. The raw text is joined to its decoded parts, so assertions can match
            // headers such as Subject as well as body text that was sent base64 or
            // quoted-printable encoded.
            var found = BackEndFixture.ReceivedMail("X-RcptTo: " + address);
            return found == null ? null : found + Decoded(found);
        }

        /// <summary>
        /// The regex finds each MIME part whose transfer encoding is base64 or quoted-printable. It
        /// skips the part's remaining header lines up to the blank line, then lazily captures the
        /// body up to the next line starting with "--" or the end of the text. Singleline lets "."
        /// span line breaks. Parts with any other encoding are left out, because their text already
        /// appears in the raw mail.
        /// </summary>
        internal static string Decoded(string mail)
        {
            var text = new StringBuilder();
            foreach (Match part in Regex.Matches(mail, @"Content-Transfer-Encoding: (base64|quoted-printable)\r?\n(?:[^\r\n]+\r?\n)*\r?\n(.*?)(?=\r?\n--|\z)", RegexOptions.Singleline))
            {
                var body = part.Groups[2].Value;
                if (part.Groups[1].Value == "base64")
                {
                    // Base64 bodies are wrapped across lines, so every whitespace character is
                    // removed before decoding. The bytes are read as UTF-8.
                    text.Append(Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Replace(body, @"\s", ""))));
                }
                else
                {
                    // Removes quoted-printable soft line breaks, which are an "=" at the end of a
                    // line, so an escape or a word split across lines joins up again.
                    var bytes = Regex.Replace(body, @"=\r?\n", "");
                    // The capturing group makes Split keep each "=XX" escape as its own token.
                    // Each escape becomes one byte and all other text becomes its UTF-8 bytes, and
                    // then the whole array is decoded at once. That is how multi-byte characters
                    // spread over several escapes come back whole. For example, "caf=C3=A9" splits
                    // into "caf", "=C3", "", "=A9" and "", which gives the bytes 63 61 66 C3 A9
                    // and the text "café". Only upper-case hex digits are treated as escapes.
                    text.Append(Encoding.UTF8.GetString(Regex.Split(bytes, "(=[0-9A-F]{2})").SelectMany(s => s.Length == 3 && s[0] == '=' ? new[] { Convert.ToByte(s.Substring(1), 16) } : Encoding.UTF8.GetBytes(s)).ToArray()));
                }
            }
            return text.ToString();
        }

        [Fact]
        public async Task ReminderCancellationAndPortingMailsAndTheReminderSmsReachTheClient()
        {
            // Disposing the scope at the end of the test releases the scoped services this test
            // resolved.
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var inbox = NewAddress();
            // The client gets a separate communication address, and the reminder is then read from
            // that inbox rather than from the login Email.
            var client = await AddClient(services, communicationEmail: inbox);

            // The reminder data carries the client, the reserved number and the count 3. The
            // assertions expect the greeting, the subject and the number in brackets in the mail.
            await services.GetOrderReminderStrategy().Send(ServiceLanguage.English, new OrderReminderEmailData(client, "512340001", 3));
            var reminder = ReceivedMail(inbox);
            Assert.Contains("Subject: Collect Your Red Bull MOBILE Number", reminder);
            Assert.Contains("Hello Sara, hurry up!", reminder);
            Assert.Contains("(512340001)", reminder);

            // This client has no communication address, so its cancellation mail is looked up
            // under the login Email.
            var arabic = await AddClient(services);
            await services.GetOrderCancellationStrategy().Send(ServiceLanguage.Arabic, new OrderCancellationEmailData(arabic));
            var cancellation = ReceivedMail(arabic.Email);
            // The Arabic mail is expected to be marked right-to-left and to greet the client by
            // the Arabic first name.
            Assert.Contains("dir=\"rtl\"", cancellation);
            Assert.Contains("مرحبًا سارة", cancellation);

            var porting = await AddClient(services);
            await services.GetNumberPortingEmailStrategy().Send(ServiceLanguage.English, new PortingNumberEmailData { Client = porting, PhoneNumber = "512340002" });
            Assert.Contains("move your number 512340002", ReceivedMail(porting.Email));

            // The SMS request uses the same number and count as the reminder mail, so its text is
            // expected to start with the same greeting and the "within 3 days" wording.
            await services.GetOrderSmsStrategy().SendOrderReminder(new SendSmsOrderReminderRequest(client.PhoneNumber, "512340001", "Sara", 3), ServiceLanguage.English);
            // Only texts sent to this client's number, with "966" in front, are kept. They are
            // joined in order, so the StartsWith check works whether the message was recorded as
            // one entry or several.
            var sms = string.Concat(SmscStandIn.Received.Where(m => m.To == "966" + client.PhoneNumber).Select(m => m.Text));
            Assert.StartsWith("Hello Sara, hurry up! Collect your Red Bull MOBILE number (512340001). If it is not collected within 3 days", sms);
        }

        [Fact]
        public async Task SimAndShopSummaryMailsShowHowTheOrderArrivesAndWhatItCosts()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            // The receipt lists the plan at 100 and VAT at 15, with a total of 115. The assertions
            // look for that total with its currency, and for the plan line.
            var summary = new OrderSummaryResponse
            {
                ReceiptFields = { new ReceiptField("Plan 100", 100m), new ReceiptField("VAT", 15m) },
                Totals = { new ReceiptField("Total", 115m) }
            };

            var delivered = await AddClient(services);
            // A null store makes the mail use the delivery wording.
            await services.GetSIMOrderSummaryEmailStrategy().Send(ServiceLanguage.English, new SIMOrderSummaryEmailData(new OtoOrder { OtoOrderId = "ORD-1" }, summary, delivered, null, ServiceLanguage.English));
            var deliveryMail = ReceivedMail(delivered.Email);
            Assert.Contains("Your order ID is ORD-1 and will be shortly delivered to you.", deliveryMail);
            Assert.Contains("115 SAR", deliveryMail);
            Assert.Contains("Plan 100", deliveryMail);

            var collecting = await AddClient(services);
            // Passing any Store, even an empty one, switches the mail to the wording about
            // collecting from the selected store.
            await services.GetSIMOrderSummaryEmailStrategy().Send(ServiceLanguage.English, new SIMOrderSummaryEmailData(new OtoOrder { OtoOrderId = "ORD-2" }, summary, collecting, new Store(), ServiceLanguage.English));
            Assert.Contains("Please visit the store you have selected", ReceivedMail(collecting.Email));

            var shopper = await AddClient(services);
            var purchases = new[] { new PurchaseDetailsDTO { Title = "Cap", Quantity = 2, SubTotalPrice = 30m, CoverPhotoUrl = "http://127.0.0.1/cap.png" } };
            // The angle brackets in the address are there to check that the shop mail HTML-encodes
            // customer text; the mail is expected to contain "&lt;5&gt;".
            var customer = new OTOCustomer { Address = "King Fahd Road <5>", District = "Olaya", City = "Riyadh", ZipCode = "12211" };
            // The total is 30.456, and the mail is expected to show it rounded to two decimals as
            // "30.46" with its currency label.
            await services.GetShopOrderSummaryEmailStrategy().Send(ServiceLanguage.English, new ShopOrderSummaryEmailData("SHOP-1", 30.456m, purchases, customer, shopper));
            var shopMail = ReceivedMail(shopper.Email);
            Assert.Contains("SHOP-1", shopMail);
            Assert.Contains("Qty 2", shopMail);
            Assert.Contains("King Fahd Road &lt;5&gt;", shopMail);
            Assert.Contains("30.46 GigaCoin", shopMail);
        }

        [Fact]
        public async Task SimOrderReportIsMailedWithTheOrdersToEachReportAddressOnlyWhenOneIsSet()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var report = services.GetRequiredService<IReportService>();
            var client = await AddClient(services);
            // The order is given an activation time, which is what makes it a row of the report
            // that is checked below.
            var order = await AddOrder(services, client.Id, o => o.ActivationDateTime = DateTime.UtcNow);

            // Runs before this test stores any report address. It must finish without error, and
            // because the addresses below are new, nothing it sends can match the later lookups.
            await report.SendSimOrderReportEmail();

            var (first, second) = (NewAddress(), NewAddress());
            var settings = services.GetGlobalSettingsService();
            // The setting holds two addresses separated by a comma, and the assertions expect a
            // mail at each of them.
            var setting = await settings.Create(new CreateGlobalSettingsRequest { Key = SettingsType.SimOrderReportEmail, Value = $"{first},{second}" });
            // The finally block deletes the setting even when sending fails, so later runs of the
            // report do not mail these addresses.
            try
            {
                await report.SendSimOrderReportEmail();
            }
            finally
            {
                await settings.Delete(setting.Id);
            }

            var mail = ReceivedMail(first);
            Assert.Contains("Subject: Weekly pick, unpick numbers", mail);
            Assert.NotNull(ReceivedMail(second));
            // Takes the base64 body of the "SIM ORDERS.xlsx" part: everything after the blank line
            // that ends the part's headers, up to the next boundary line. The quotes around the
            // file name are optional in the pattern.
            var attachment = Regex.Match(mail, @"name=""?SIM ORDERS\.xlsx""?.*?\r?\n\r?\n(.*?)\r?\n--", RegexOptions.Singleline).Groups[1].Value;
            // The attachment body is stripped of whitespace, decoded from base64 and opened with
            // ClosedXML straight from memory.
            using var book = new XLWorkbook(new MemoryStream(Convert.FromBase64String(Regex.Replace(attachment, @"\s", ""))));
            // Reads the first six cells of every used row as strings. Row 0 is the header row.
            var rows = book.Worksheet(1).RowsUsed().Select(r => Enumerable.Range(1, 6).Select(c => r.Cell(c).GetString()).ToList()).ToList();
            Assert.Equal("Order ID", rows[0][0]);
            // The columns are order ID at 0, MSISDN at 1, full name at 3 and email at 5. The order
            // is searched among all rows, because the report may list other tests' orders as well.
            Assert.Contains(rows, r => r[0] == order.OtoOrderId && r[1] == order.MSISDN && r[3] == "Sara Ali" && r[5] == client.Email);
        }

        [Fact]
        public async Task OtoOrdersAreListedCountedFollowedAndCheckedByTheBackOffice()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var orders = services.GetOtoOrderService();
            var client = await AddClient(services);
            // This order stays unpaid and has no activation time, so the search over active orders
            // must not return it.
            var unpaid = await AddOrder(services, client.Id, o => o.PaymentStatus = DeliveryPaymentStatus.Unpaid);
            // Paid and activated one minute ahead. This is the only order of the client that the
            // Paid filter and the active search should return.
            var activated = await AddOrder(services, client.Id, o => { o.PaymentStatus = DeliveryPaymentStatus.Paid; o.ActivationDateTime = DateTime.UtcNow.AddMinutes(1); });
            // Only the activated order gets delivery details, so GetFullOrder can be checked both
            // with details and without them.
            await services.GetDeliveryOrderDetailsRepository().Add(new DeliveryOrderDetails { OrderId = activated.Id, ShippingNotes = "Ring twice" });

            var mine = new OtoOrderParameters { ClientId = client.Id };
            // The ids are sorted before comparing, because the test does not rely on the order in
            // which GetAll returns its items.
            Assert.Equal(new[] { unpaid.Id, activated.Id }, (await orders.GetAll(mine)).Items.Select(o => o.Id).OrderBy(i => i));
            Assert.Equal(2, (await orders.GetTotals(mine)).Count);
            // With the Paid filter and a page size of 1, the page is expected to hold one order on
            // one page, and that order is the activated one.
            var page = await orders.GetTotalsWithData(new OtoOrderParameters { ClientId = client.Id, PaymentStatus = DeliveryPaymentStatus.Paid, PerPage = 1 });
            Assert.Equal((1, 1, activated.OtoOrderId), (page.Count, page.PageCount, page.Data.Single().OtoOrderId));
            // The search text is the order's MSISDN. The result is expected to carry the client's
            // first name.
            var active = await orders.GetTotalsWithActiveData(new SimOrderReportViewParameters { Search = activated.MSISDN });
            Assert.Equal((1, "Sara"), (active.Count, active.Data.Single().FirstName));
            Assert.Equal(0, (await orders.GetTotalsWithActiveData(new SimOrderReportViewParameters { Search = unpaid.MSISDN })).Count);

            // Finds the client's unpaid order for the item "SIM", which AddOrder sets by default.
            Assert.Equal(unpaid.Id, (await orders.GetOtoOrder(client.Id, DeliveryPaymentStatus.Unpaid, "SIM")).Id);
            await orders.UpdateOrderPaymentStatus(unpaid.OtoOrderId, DeliveryPaymentStatus.Paid);
            await orders.SetIndividualCheck(unpaid.Id, true);
            var updated = await orders.Get(unpaid.Id);
            Assert.Equal((DeliveryPaymentStatus.Paid, true), (updated.PaymentStatus, updated.IndividualCheckComplete));
            // GetFullOrder is called here with the string OtoOrderId and on the next line with the
            // numeric Id. An order without a DeliveryOrderDetails row comes back with null
            // Details.
            Assert.Equal("Ring twice", (await orders.GetFullOrder(activated.OtoOrderId)).Details.ShippingNotes);
            Assert.Null((await orders.GetFullOrder(unpaid.Id)).Details);

            // The order was marked paid above, so looking for an unpaid "SIM" order of this client
            // now fails with OrderNotFound instead of returning null.
            Assert.Equal(KSAExceptionCode.Order.OrderNotFound, (await Assert.ThrowsAsync<KSAException>(() => orders.GetOtoOrder(client.Id, DeliveryPaymentStatus.Unpaid, "SIM"))).Code);
            Assert.Equal(KSAExceptionCode.Order.OrderNotFound, (await Assert.ThrowsAsync<KSAException>(() => orders.UpdateOrderPaymentStatus("missing", DeliveryPaymentStatus.Paid))).Code);
            // -1 is not a valid database id, so it is used to trigger the not-found path by
            // numeric id.
            Assert.Equal(KSAExceptionCode.Order.OrderNotFound, (await Assert.ThrowsAsync<KSAException>(() => orders.SetIndividualCheck(-1, true))).Code);
            Assert.Equal(KSAExceptionCode.Order.OrderNotFound, (await Assert.ThrowsAsync<KSAException>(() => orders.GetFullOrder(-1))).Code);
        }

        [Fact]
        public async Task ARepeatedSimOrderIsTheSameOrderOnlyWhileItIsUnpaid()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var orders = services.GetOtoOrderService();
            var client = await AddClient(services);
            var placed = await AddOrder(services, client.Id);
            // The MSISDN, plan 7, physical SIM and home delivery all match the order that AddOrder
            // placed, so this request counts as a repeat of it.
            var again = new CreateDeliveryOrderModel
            {
                MSISDN = placed.MSISDN, PrimaryPlanId = 7, SimType = SimType.Physical, DeliveryType = PickupType.HomeDelivery,
                Customer = new RequestCustomer { City = "Riyadh", District = "Olaya" }
            };

            var duplicate = await orders.CheckOrderDuplication(client.Id, again);
            // The duplicate is expected to reuse the placed order's id. Its customer takes the
            // city from the request and the name and email from the client record.
            Assert.Equal((placed.OtoOrderId, "Riyadh", "Sara Ali", client.Email), (duplicate.OrderId, duplicate.Customer.City, duplicate.Customer.Name, duplicate.Customer.Email));
            // A different secondary plan makes the request a different order, so no duplicate is
            // returned.
            again.SecondaryPlanId = 3;
            Assert.Null(await orders.CheckOrderDuplication(client.Id, again));
            again.SecondaryPlanId = null;
            // The same request from another client is not a duplicate either.
            Assert.Null(await orders.CheckOrderDuplication((await AddClient(services)).Id, again));
            await orders.UpdateOrderPaymentStatus(placed.OtoOrderId, DeliveryPaymentStatus.Paid);
            // Once the order is paid it no longer counts as a duplicate, even though the request
            // is otherwise identical.
            Assert.Null(await orders.CheckOrderDuplication(client.Id, again));
        }

        [Fact]
        public void TheOrderFactoryRefusesAnOrderOfNoKnownKind()
        {
            using var scope = _fixture.Scope();
            var factory = scope.ServiceProvider.GetOrderFactory();
            // No creator is registered for the OtoOrder and SimOrderView pair, so the factory
            // throws OrderIsNotCorrect synchronously.
            Assert.Equal(KSAExceptionCode.Order.OrderIsNotCorrect, Assert.Throws<KSAException>(() => factory.GetOrderCreator<OtoOrder, SimOrderView>()).Code);
        }

        [Fact]
        public async Task DeliveryCoversACityOffersItsSlotsAndPlacesAndFollowsTheOrder()
        {
            // A random suffix keeps this city's key in the static dictionary apart from every
            // other test's.
            var city = "Abha-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // Registers the city with its coordinates and three delivery slots.
            // GetAvailableTimeSlots is then expected to return exactly these three.
            OTOStandIn.Cities[city] = new OTOStandIn.City(city, 18.2164, 42.5053, new[] { "9:00AM-1:00PM", "1:00PM-5:00PM", "5:00PM-9:00PM" }, 5);
            var item = "SIM-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            OTOStandIn.Products[item] = new OTOStandIn.Product(item, "sku-" + item, 25);
            // After PlaceDeliveryOrder, the shipped item is expected to carry this "SIM card" SKU
            // rather than the SKU of the order's own item.
            OTOStandIn.Products["SIM card"] = new OTOStandIn.Product("SIM card", "628703218006", 25);
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var delivery = services.GetDeliveryOTOService();

            // The point 18.22, 42.51 lies close to the registered centre, so it is expected to be
            // covered and resolved to this city. The `is var` pattern always matches; it only
            // names the result so the tuple can be built inline.
            Assert.Equal((true, city), ((await delivery.CheckCoverage(new Entities.API.Models.OTOModels.ResponseModels.CheckCoverageModel { Latitude = 18.22, Longitude = 42.51 })) is var c ? (c.IsCovered, c.City) : default));
            // The point 0, 0 lies far from every registered city and must not be covered.
            Assert.False((await delivery.CheckCoverage(new Entities.API.Models.OTOModels.ResponseModels.CheckCoverageModel { Latitude = 0, Longitude = 0 })).IsCovered);
            Assert.Contains((await delivery.GetAvailableCities(null)).Items, x => x.Name == city);
            Assert.Equal(3, (await delivery.GetAvailableTimeSlots(new Entities.API.Models.OTOModels.ResponseModels.CoordinatesModel { Latitude = 18.22, Longitude = 42.51 })).Items.Count());
            Assert.Contains((await delivery.GetProducts()).Items, x => x.Name == item && x.SKU == "sku-" + item);
            Assert.Equal("sku-" + item, await delivery.GetProductSku(item));

            var client = await AddClient(services);
            // The order is a pre-load with status Created and names the unique item.
            var order = await AddOrder(services, client.Id, o => { o.BoughtItemName = item; o.Type = OrderType.PreLoad; o.Status = OrderOtoStatus.Created; });
            // The client is made Active here, so the status check after cancelling shows the
            // cancellation moving it to OtpRequested.
            client.Status = ClientStatus.Active;
            await services.GetClientRepository().Update(client);
            await delivery.PlaceDeliveryOrder(new PlaceDeliveryOrderRequest
            {
                ClientId = client.Id, AssociatedOrderId = order.OtoOrderId,
                Customer = new OTOCustomer { Address = "King Khalid Road", City = city },
                BoughtItem = new PurchasedItem(25, 1)
            }, order, null);
            // The delivery order is recorded under the order's OtoOrderId with the customer's
            // city.
            Assert.Equal((city, "628703218006"), (OTOStandIn.Orders[order.OtoOrderId].City, OTOStandIn.Orders[order.OtoOrderId].Items.Single().Sku));

            Assert.Equal(OrderStatus.New, (await delivery.GetOrderStatus(order.OtoOrderId)).OrderStatus);
            // Cancelling through UpdateOrder is expected to change the delivery status from New to
            // Canceled and to put the client back to OtpRequested.
            await delivery.UpdateOrder(new Entities.API.Models.OrderModels.UpdateOrderModel { OrderId = order.OtoOrderId, Status = OrderOtoStatus.Canceled });
            Assert.Equal(OrderStatus.Canceled, (await delivery.GetOrderStatus(order.OtoOrderId)).OrderStatus);
            Assert.Equal(ClientStatus.OtpRequested, (await services.GetClientRepository().Find(client.Id)).Status);
            Assert.Equal(KSAExceptionCode.Order.OrderNotFound, (await Assert.ThrowsAsync<KSAException>(() => delivery.GetOrderStatus("none"))).Code);
        }

        [Fact]
        public async Task AShopOrderKeepsItsPurchasesAtTheDatabasePrices()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var client = await AddClient(services);
            // Links the client to its own number.
            await services.GetClientMsisdnRepository().Add(new ClientMsisdn { ClientId = client.Id, PhoneNumber = client.PhoneNumber });
            var address = await services.GetClientAddressRepository().Add(new ClientAddress { ClientId = client.Id, Name = "Home", City = "Riyadh", Province = "Olaya", AddressLine4 = "King Fahd Road", PostCode = "12211" });
            // The product costs 12.5. The cart carries only the product id and quantity 2, so the
            // subtotal of 25 can only come from the price stored in the database.
            var product = await services.GetProductRepository().Add(new Product { Name = "cover", TitleEN = "Phone cover", Price = 12.5m, SKU = "sku-cover" });
            var creator = services.GetOrderFactory().GetOrderCreator<CreateShopOrderModel, ShopOrderView>();

            var view = await creator.CreateOrder(new CreateShopOrderModel { ShippingAddressId = address.Id, Purchases = new List<CartItem> { new CartItem { ProductId = product.Id, Quantity = 2 } } }, client.Id, ServiceLanguage.EN);

            Assert.Equal(("Phone cover", 2, 25m, "Riyadh"), (view.Purchases.Single().Title, view.Purchases.Single().Quantity, view.Purchases.Single().SubTotalPrice, view.ShippingAddress.City));
            // The stored purchase must also hold the database-derived subtotal of 25 against this
            // product.
            Assert.Equal((product.Id, 25m), (await services.GetPurchaseRepository().GetAll(view.OrderId)).Select(p => (p.ProductId, p.SubTotalPrice)).Single());
            // A model with no purchases is refused with NoProductsOrderedInShop.
            Assert.Equal(KSAExceptionCode.Shop.NoProductsOrderedInShop, (await Assert.ThrowsAsync<KSAException>(() => creator.CreateOrder(new CreateShopOrderModel(), client.Id, ServiceLanguage.English))).Code);
        }

        // A client with a number the BSS knows, and the settings the recharges price and convert with.
        private static async Task<(Client, HuaweiSubscriber, Dictionary<SettingsType, string>)> AddSubscribedClient(IServiceProvider services, string offeringId = null)
        {
            // The client's number is linked to the client and registered as a subscriber in the
            // in-memory billing store, so recharge and invoice orders can look it up and credit
            // its Balance.
            var client = await AddClient(services);
            await services.GetClientMsisdnRepository().Add(new ClientMsisdn { ClientId = client.Id, PhoneNumber = client.PhoneNumber });
            // A GUID as the ID number keeps each customer distinct in the shared store.
            var customer = HuaweiStandIn.Store.AddCustomer(new HuaweiCustomer { FirstName = "Sara", LastName = "Ali", IdType = "1", IdNum = Guid.NewGuid().ToString("N") });
            var subscriber = HuaweiStandIn.Store.AddSubscriber(new HuaweiSubscriber { ServiceNumber = client.PhoneNumber, CustId = customer.CustId, PrimaryOfferingId = offeringId });
            // Only invoice tests pass an offering id; without one, the subscriber has no primary
            // offering.
            if (offeringId != null)
            {
                // Offerings is changed while holding a lock on the store, so this change is
                // serialized with any other code that locks the same object.
                lock (HuaweiStandIn.Store)
                {
                    subscriber.Offerings.Add(new HuaweiOffering { OfferingId = offeringId, OfferingName = "Plan " + offeringId, Primary = true, PurchaseSeq = HuaweiStandIn.Store.NextId(), EffectiveDate = "20260101000000", ExpireDate = "20270101000000" });
                }
            }
            // Makes sure the VAT, decimal-factor and conversion-rate settings exist with these
            // values before prices are computed. PlansTests.EnsureSetting is shared with other
            // test classes.
            foreach (var (key, value) in new[] { (SettingsType.VAT, "15"), (SettingsType.VAT_Value, "15"), (SettingsType.DecimalFactor, "10000"), (SettingsType.OTOHuaweiConversionRateToSar, "10000") })
            {
                await PlansTests.EnsureSetting(services, key, value);
            }
            // The settings are read after they are ensured, so the dictionary holds the values
            // that the assertions use to recompute expected prices.
            return (client, subscriber, await services.GetGlobalSettingsService().GetSettings());
        }

        // Completes the order as the payment services do once its payment is paid: in one serializable unit of work.
        private static async Task<FullOrderDTO> CompletePaidOrder<T, R>(IServiceProvider services, IOrderCreator<T, R> creator, string orderId, int clientId, decimal amount) where T : class where R : class
        {
            // A Paid payment for the order and amount is stored first. CompleteOrder receives it
            // both as the entity and as a PaymentDetailsDTO.
            var payment = await services.GetPaymentRepository().Add(new Payment { ClientId = clientId, AssociatedOrderId = orderId, Amount = amount, Status = PaymentStatus.Paid, CreatedDate = DateTime.UtcNow });
            // The session owns the unit of work and is disposed when this block ends.
            using (var session = new TransactionSession(services))
            {
                // The unit of work is begun with Serializable isolation before CompleteOrder runs,
                // because CompleteOrder is handed that unit of work to do its changes in.
                session.UnitOfWork.Begin(System.Data.IsolationLevel.Serializable);
                await creator.CompleteOrder(new ConfirmPaymentRequest { PaymentId = payment.Id }, clientId, payment, session.UnitOfWork,
                    await services.GetOtoOrderService().GetFullOrder(orderId), new PaymentDetailsDTO(payment), ServiceLanguage.English);
            }
            // Reads the order again after the session has ended, so the caller sees its state
            // after completion and not the copy passed in.
            return await services.GetOtoOrderService().GetFullOrder(orderId);
        }

        [Fact]
        public async Task AnERechargeOrderIsPricedWithVatAndChargesTheDenominationOnThePrepaidBalance()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var (client, subscriber, settings) = await AddSubscribedClient(services);
            // A denomination of 20 with validity texts in both languages. The order's price is
            // derived from this amount.
            var denomination = await services.GetRechargeDenominationService().Create(new CreateRechargeDenominationRequest { Denomination = 20m, ValidityEN = "7 days", ValidityAR = "7 أيام" });
            var creator = services.GetOrderFactory().GetOrderCreator<CreateERechargeOrderModel, ERechargeOrderView>();

            var view = await creator.CreateOrder(new CreateERechargeOrderModel { TopUpPlanId = denomination.Id }, client.Id, ServiceLanguage.English);
            // The view's price is expected to be the denomination with VAT applied from the
            // VAT_Value setting, and the phone number defaults to the client's own number.
            Assert.Equal((client.PhoneNumber, 20m.ApplyVAT(settings[SettingsType.VAT_Value])), (view.PhoneNumber, view.Price));

            var order = await CompletePaidOrder(services, creator, view.OrderId, client.Id, view.Price);
            Assert.Equal((OrderType.RECHARGE, OrderOtoStatus.RECHARGED_SUCCESSFULLY, DeliveryPaymentStatus.COMPLETED), (order.Base.Type, order.Base.Status, order.Base.PaymentStatus));
            // The subscriber's Balance must equal the VAT-inclusive amount converted with the
            // DecimalFactor setting.
            Assert.Equal(20m.ApplyVAT(settings[SettingsType.VAT]).ConvertToHuaweiPrice(settings[SettingsType.DecimalFactor]), subscriber.Balance);
            // A random number that is not linked to the client is refused with
            // RechargeDenomination_INVALID_MSISDN.
            Assert.Equal(KSAExceptionCode.RechargeDenomination_INVALID_MSISDN, (await Assert.ThrowsAsync<KSAException>(() => creator.CreateOrder(new CreateERechargeOrderModel { PhoneNumber = NewNumber(), TopUpPlanId = denomination.Id }, client.Id, ServiceLanguage.English))).Code);
        }

        [Fact]
        public async Task ARechargeOfAnyAmountChargesWhatWasPaidOnThePrepaidBalanceOnce()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var (client, subscriber, settings) = await AddSubscribedClient(services);
            var creator = services.GetOrderFactory().GetOrderCreator<RechargeOrderModel, ERechargeOrderView>();

            // Any amount is accepted; 33 is priced with VAT from the VAT setting.
            var view = await creator.CreateOrder(new RechargeOrderModel { Amount = 33m }, client.Id, ServiceLanguage.English);
            Assert.Equal((client.PhoneNumber, 33m.ApplyVAT(settings[SettingsType.VAT])), (view.PhoneNumber, view.Price));

            var order = await CompletePaidOrder(services, creator, view.OrderId, client.Id, view.Price);
            Assert.Equal((OrderType.Recharge, OrderOtoStatus.Completed, DeliveryPaymentStatus.Paid), (order.Base.Type, order.Base.Status, order.Base.PaymentStatus));
            // Converted with the conversion-rate setting, which has the same value as
            // DecimalFactor in these tests.
            var charged = view.Price.ConvertToHuaweiPrice(settings[SettingsType.OTOHuaweiConversionRateToSar]);
            Assert.Equal(charged, subscriber.Balance);
            // Completing the same order a second time must leave the balance unchanged, so the
            // charge is applied once only.
            await CompletePaidOrder(services, creator, view.OrderId, client.Id, view.Price);
            Assert.Equal(charged, subscriber.Balance);

            // A recharge for a subscription is refused when the client has no subscription plan.
            Assert.Equal(KSAExceptionCode.Plan.CannotCreateOrderWithoutSubscriptionPlan, (await Assert.ThrowsAsync<KSAException>(() => creator.CreateOrder(new RechargeOrderModel { Amount = 33m, RechargePurpose = RechargePurpose.Subscription }, client.Id, ServiceLanguage.English))).Code);
            // An unknown number fails when the customer is looked up in billing, not at the client
            // check.
            Assert.Equal(KSAExceptionCode.RechargeDenomination.ErrorQueryCustomer, (await Assert.ThrowsAsync<KSAException>(() => creator.CreateOrder(new RechargeOrderModel { PhoneNumber = NewNumber(), Amount = 33m }, client.Id, ServiceLanguage.English))).Code);
        }

        [Fact]
        public async Task AnInvoiceOrderKeepsTheInvoiceAndPutsThePaidAmountOnTheBalance()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            // A primary offering is given so the subscriber has a plan that the invoice can be
            // paid against.
            var (client, subscriber, settings) = await AddSubscribedClient(services, "inv-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            var creator = services.GetOrderFactory().GetOrderCreator<CreateInvoiceOrderModel, InvoiceOrderView>();

            // The invoice number and price are taken from the request; no VAT is added to them.
            var view = await creator.CreateOrder(new CreateInvoiceOrderModel { InvoiceNo = "INV-77", Price = 140.5m }, client.Id, ServiceLanguage.English);
            Assert.Equal((client.PhoneNumber, "INV-77", 140.5m), (view.PhoneNumber, view.InvoiceNo, view.Price));

            var order = await CompletePaidOrder(services, creator, view.OrderId, client.Id, 140.5m);
            // After completion, the invoice number is kept in the order's Note and the payment
            // status is CASH.
            Assert.Equal((OrderType.InvoiceOrder, "INV-77", OrderOtoStatus.Completed, DeliveryPaymentStatus.CASH), (order.Base.Type, order.Base.Note, order.Base.Status, order.Base.PaymentStatus));
            // The paid amount of 140.5 goes to the balance as it is, converted with DecimalFactor
            // and without VAT.
            Assert.Equal(140.5m.ConvertToHuaweiPrice(settings[SettingsType.DecimalFactor]), subscriber.Balance);
            // A null client id is refused with InvalidUser before anything else in the model is
            // used.
            Assert.Equal(KSAExceptionCode.Client.InvalidUser, (await Assert.ThrowsAsync<KSAException>(() => creator.CreateOrder(new CreateInvoiceOrderModel(), null, ServiceLanguage.English))).Code);
        }

        [Fact]
        public async Task APortInOrderForAnESimTakesAProfileJoinsTheRequestAndContractAndCompletesWithoutDelivery()
        {
            var item = "SIM-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            OTOStandIn.Products[item] = new OTOStandIn.Product(item, "sku-" + item, 25);
            // Builds a 19-character ICCID from a fixed prefix, nine random digits and a fixed
            // suffix. It is stored as a free eSIM, and the order is expected to take this SIM.
            var iccid = "8996601" + RandomNumberGenerator.GetInt32(100000000, 999999999) + "123";
            // The IMSI is built from a fixed prefix and the ICCID from index 9 onward.
            HuaweiStandIn.Store.Sims[iccid] = new HuaweiSim { ICCID = iccid, IMSI = "42005" + iccid.Substring(9), IsEsim = true };
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var client = await AddClient(services);
            var plan = await services.GetPrimaryPlanRepository().Add(new PrimaryPlan { OfferingId = "mnp-" + Guid.NewGuid().ToString("N").Substring(0, 8), NameEN = "Port-in plan", HasESim = true, IsActive = true });
            var number = NewNumber();
            // The port-in request and the e-contract both name the same number. The order's MSISDN
            // is expected to come from the request.
            var request = await services.GetNumberPortabilityRepository().Add(new PortInRequest { ClientId = client.Id, MSISDN = number, RequestedAt = DateTime.UtcNow });
            var contract = await services.GetEContractRepository().Add(new EContract { ClientId = client.Id, SelectedPlanId = plan.Id, SelectedMsisdn = number, CreatedAt = DateTime.UtcNow });
            var creator = services.GetOrderFactory().GetOrderCreator<CreatePortInOrderModel, SimOrderView>();
            var model = new CreatePortInOrderModel { PortInRequestId = request.Id, PrimaryPlanId = plan.Id, EContractId = contract.Id, SimType = SimType.ESim, DeliveryType = PickupType.ESimATMDelivery, ItemToBeDeliveredName = item };

            var view = await creator.CreateOrder(model, client.Id, ServiceLanguage.English);
            Assert.Equal((number, SimType.ESim, "Sara Ali"), (view.MSISDN, view.SimType, view.Customer.Name));
            var placed = await services.GetOtoOrderRepository().Find(view.Id);
            Assert.Equal((OrderType.PortIn, iccid, plan.Id, client.Id), (placed.Type, placed.ICCID, placed.SelectedPlanId.Value, placed.ClientId));
            // Creating the order must write its Id into the port-in request and into the
            // e-contract.
            Assert.Equal(view.Id, (await services.GetNumberPortabilityRepository().Find(request.Id)).AssociatedOrderId);
            Assert.Equal(view.Id, (await services.GetEContractRepository().Find(contract.Id)).AssociatedOrderId);
            // The same model a second time is refused with HasActiveOrder, because the first order
            // is still open.
            Assert.Equal(KSAExceptionCode.Order.HasActiveOrder, (await Assert.ThrowsAsync<KSAException>(() => creator.CreateOrder(model, client.Id, ServiceLanguage.English))).Code);

            // Completed with a zero payment. The order is expected to end as COMPLETED and the
            // client as ESimAtmDelivery.
            var order = await CompletePaidOrder(services, creator, view.OrderId, client.Id, 0m);
            Assert.Equal(DeliveryPaymentStatus.COMPLETED, order.Base.PaymentStatus);
            Assert.Equal(ClientStatus.ESimAtmDelivery, (await services.GetClientRepository().Find(client.Id)).Status);
            // An eSIM port-in sends nothing to the delivery service.
            Assert.False(OTOStandIn.Orders.ContainsKey(view.OrderId));
            var sms = string.Concat(SmscStandIn.Received.Where(m => m.To == "966" + client.PhoneNumber).Select(m => m.Text));
            Assert.StartsWith($"Your order {view.OrderId} has been successfully placed. Please download and check the app", sms);
        }

        /// <summary>
        /// Registers a random city with one delivery slot and a random item with its own SKU in the
        /// static delivery store. It returns both so SIM order tests can ship to that city and
        /// match that SKU.
        /// </summary>
        internal static (string City, string Item) DeliveryCityAndItem()
        {
            var city = "Taif-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            OTOStandIn.Cities[city] = new OTOStandIn.City(city, 21.27, 40.41, new[] { "9:00AM-1:00PM" }, 5);
            var item = "SIM-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            OTOStandIn.Products[item] = new OTOStandIn.Product(item, "sku-" + item, 25);
            return (city, item);
        }

        [Fact]
        public async Task ASimDeliveryOrderIsSentToOtoWhenPaidAndItsSummaryIsMailed()
        {
            var (city, item) = DeliveryCityAndItem();
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var client = await AddClient(services);
            // Ensures the ValueToDevideBy setting, which this order flow reads.
            await PlansTests.EnsureSetting(services, SettingsType.ValueToDevideBy, "10000");
            var plan = await services.GetPrimaryPlanRepository().Add(new PrimaryPlan { OfferingId = NewOfferingId(), DisplayNameEN = "Go 100", Price = 100, PaymentType = PaymentType.Postpaid });
            // Removes the cached list of plans so the plan just added is seen by services that
            // read that cache key.
            services.GetRequiredService<IMemoryCache>().Remove("Client:client-primary-plans-all");
            var contract = await services.GetEContractRepository().Add(new EContract { ClientId = client.Id, CreatedAt = DateTime.UtcNow });
            var msisdn = NewNumber();
            // Logs the number as picked by this client at the free tier. The creator is expected
            // to accept the MSISDN because this log exists.
            await services.GetRequiredService<IPickedMsisdnLogRepository>().Add(new PickedMsisdnLog { ClientId = client.Id, Msisdn = msisdn, NumberTier = NumberTiers.Free, IsPick = true }, Guid.NewGuid());
            var creator = services.GetOrderFactory().GetOrderCreator<CreateDeliveryOrderModel, SimOrderView>();

            var view = await creator.CreateOrder(new CreateDeliveryOrderModel
            {
                MSISDN = msisdn, PrimaryPlanId = plan.Id, SimType = SimType.pSIM, DeliveryType = PickupType.HomeDelivery, ItemToBeDeliveredName = item, EContractId = contract.Id,
                Customer = new RequestCustomer { City = city, District = "Shafa", Address = "King Faisal Road", PostCode = "26513" },
                Details = new DeliveryOrderDetails { ShippingNotes = "Call first" }
            }, client.Id, ServiceLanguage.English);

            var placed = await services.GetOtoOrderRepository().Find(view.Id);
            Assert.Equal((msisdn, plan.Id, item, OrderType.NewLine), (placed.MSISDN, placed.SelectedPlanId.Value, placed.BoughtItemName, placed.Type));
            // A client address is created from the request's customer fields, with Address stored
            // as Street.
            Assert.Equal((city, "King Faisal Road"), (await services.GetClientAddressRepository().Find(placed.ClientAddressId.Value)) is var a ? (a.City, a.Street) : default);
            Assert.Equal(view.Id, (await services.GetEContractRepository().Find(contract.Id)).AssociatedOrderId);
            // Creating the order gives the client the plan's payment type, Postpaid.
            Assert.Equal(PaymentType.Postpaid, (await services.GetClientRepository().Find(client.Id)).PaymentType);

            // Paid at the gateway: the payment's status check completes the order, as the program does.
            var hyperPay = services.GetHyperPayService();
            // Opens a checkout for 115 against the order's OtoOrderId.
            var checkout = await hyperPay.CreatePayment(new CreateHyperPayRequest { AssociatedOrderId = view.OrderId, Amount = 115, EntityType = HyperPayEntityType.Web }, client.Id, ServiceLanguage.English, DeviceType.Android);
            // Marks the checkout as paid in the in-memory gateway. The status check on the next
            // line then sees a successful payment and completes the order.
            HyperPayStandIn.Pay(checkout.CheckoutId);
            await hyperPay.GetStatus(new ConfirmHyperPayRequest { CheckoutId = checkout.CheckoutId }, client.Id, ServiceLanguage.English);

            Assert.Equal((city, "sku-" + item), (OTOStandIn.Orders[view.OrderId].City, OTOStandIn.Orders[view.OrderId].Items.Single().Sku));
            // The shipping notes given at creation are expected in the body of the request sent to
            // delivery.
            Assert.Contains("Call first", OTOStandIn.Orders[view.OrderId].Body);
            Assert.Equal(DeliveryPaymentStatus.Completed, (await services.GetOtoOrderRepository().Find(view.Id)).PaymentStatus);
            Assert.Equal(ClientStatus.HasOrder, (await services.GetClientRepository().Find(client.Id)).Status);
            var mail = ReceivedMail(client.Email);
            Assert.Contains($"Your order ID is {view.OrderId} and will be shortly delivered to you.", mail);
            // The summary mail is expected to list the postpaid plan under its display name with
            // "(Deposit fees)".
            Assert.Contains("Go 100 (Deposit fees)", mail);
        }

        [Fact]
        public async Task ASimOrderTakesOnlyTheClientsOwnContractAndIsNotKeptForACodeWithoutItsLog()
        {
            var (city, item) = DeliveryCityAndItem();
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var client = await AddClient(services);
            // ActivationAndPortingTests.EnsureContractSettings stores the settings that contract
            // creation needs.
            await ActivationAndPortingTests.EnsureContractSettings(services);
            var plan = await services.GetPrimaryPlanRepository().Add(new PrimaryPlan { OfferingId = NewOfferingId(), DisplayNameEN = "Go 100", Price = 100, PaymentType = PaymentType.Postpaid });
            services.GetRequiredService<IMemoryCache>().Remove("Client:client-primary-plans-all");
            // The contract belongs to a different client. The order model below names it, to check
            // that the creator does not attach it.
            var foreign = await services.GetEContractRepository().Add(new EContract { ClientId = (await AddClient(services)).Id, CreatedAt = DateTime.UtcNow });
            var creator = services.GetOrderFactory().GetOrderCreator<CreateDeliveryOrderModel, SimOrderView>();
            // A local factory builds a fresh model for each number and optional code, so every
            // call uses the foreign contract and the same delivery details.
            CreateDeliveryOrderModel Order(string msisdn, string code = null) => new CreateDeliveryOrderModel
            {
                MSISDN = msisdn, PrimaryPlanId = plan.Id, SimType = SimType.pSIM, DeliveryType = PickupType.HomeDelivery, ItemToBeDeliveredName = item, EContractId = foreign.Id, Code = code,
                Customer = new RequestCustomer { City = city, District = "Shafa", Address = "King Faisal Road", PostCode = "26513" }
            };

            // Another client's contract is not joined to the order; the client gets a contract of its own.
            var view = await creator.CreateOrder(Order("59" + RandomNumberGenerator.GetInt32(1000000, 9999999)), client.Id, ServiceLanguage.English);
            // The foreign contract must not be linked to the new order.
            Assert.NotEqual(view.Id, (await services.GetEContractRepository().Find(foreign.Id)).AssociatedOrderId);
            // Instead, a contract belonging to the ordering client is linked to the order.
            Assert.Equal(client.Id, (await services.GetEContractRepository().GetByOrderId(view.Id)).ClientId);

            // A code with no log for the number and plan is refused before an order is kept, so a retry is refused too.
            var number = NewNumber();
            for (int i = 0; i < 2; i++)
            {
                // The code is "NOLOG" followed by the number, and no promo log exists for it, so
                // each attempt must end in PromoCodeNotFound.
                Assert.Equal(KSAExceptionCode.AcquisitionPromoCode.PromoCodeNotFound, (await Assert.ThrowsAsync<KSAException>(() => creator.CreateOrder(Order(number, "NOLOG" + number), client.Id, ServiceLanguage.English))).Code);
            }
        }

        // A line of the Huawei BSS on the plan, as a client's main SIM.
        private static string AddLine(PrimaryPlan plan)
        {
            // Registers a billing customer and a subscriber on the plan's offering as a primary,
            // so order creators can check the line's current plan.
            var number = NewNumber();
            var customer = HuaweiStandIn.Store.AddCustomer(new HuaweiCustomer { FirstName = "Sara", LastName = "Ali", IdType = "1", IdNum = Guid.NewGuid().ToString("N") });
            // The ICCID is a fixed prefix followed by the number, so it differs for each line.
            var subscriber = HuaweiStandIn.Store.AddSubscriber(new HuaweiSubscriber { ServiceNumber = number, CustId = customer.CustId, ICCID = "8996601" + number, PrimaryOfferingId = plan.OfferingId });
            subscriber.Offerings.Add(new HuaweiOffering { OfferingId = plan.OfferingId, Primary = true, PurchaseSeq = 1 });
            return number;
        }

        private static string NewOfferingId()
        {
            // "77" followed by six random digits, for example "77123456". The random part keeps
            // plan offering ids from colliding across runs.
            return "77" + RandomNumberGenerator.GetInt32(100000, 999999);
        }

        [Fact]
        public async Task AnExtraSimOrderGivesThePlansFreeSimsFirstThenChargesTheMultiSimPriceAndShipsThemAllWhenPaid()
        {
            var (city, item) = DeliveryCityAndItem();
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var plans = services.GetPrimaryPlanRepository();
            // The plan allows one free SIM and one paid SIM.
            var plan = await plans.Add(new PrimaryPlan { OfferingId = NewOfferingId(), NameEN = "Go 200", Price = 200, PaymentType = PaymentType.Prepaid, FreeSimCount = 1, PaidSimCount = 1 });
            // The multi-SIM plan priced 30 supplies the price charged for an extra SIM beyond the
            // free ones.
            await plans.Add(new PrimaryPlan { OfferingId = NewOfferingId(), NameEN = "Multi SIM", Price = 30, PaymentType = PaymentType.Prepaid, IsMultiSimPlan = true });
            services.GetRequiredService<IMemoryCache>().Remove("Client:client-primary-plans-all");
            var client = await AddClient(services);
            var line = AddLine(plan);
            var creator = services.GetOrderFactory().GetOrderCreator<CreateExtraSimOrderModel, SimOrderView>();
            // Two extras against one free allowance, so the first extra should be free and the
            // second charged.
            var sims = new[] { NewNumber(), NewNumber() };

            var view = await creator.CreateOrder(new CreateExtraSimOrderModel
            {
                MSISDN = line, PrimaryPlanId = plan.Id, SimType = SimType.Physic, DeliveryType = PickupType.Delivery, ItemToBeDeliveredName = item,
                Customer = new RequestCustomer { City = city, District = "Shafa", Address = "King Faisal Road" },
                ExtraDataSims = sims.Select(n => new ExtraDataSimRequest { MSISDN = n, SimType = SimType.Physical }).ToList()
            }, client.Id, ServiceLanguage.English);

            Assert.Equal(OrderType.ExtraSim, (await services.GetOtoOrderRepository().Find(view.Id)).Type);
            var extra = (await services.GetExtraSimOtoOrderRepository().FindByOtoOrderId(view.Id)).OrderBy(e => e.Id).ToList();
            // Sorted by Id, which is the order they were saved in: the first extra is priced 0 and
            // the second 30, the multi-SIM price.
            Assert.Equal(new[] { (sims[0], 0m), (sims[1], 30m) }, extra.Select(e => (e.Msisdn, e.Price.Value)));

            // The payment is 30, the charge for the one paid SIM.
            await CompletePaidOrder(services, creator, view.OrderId, client.Id, 30);

            // Three items all carrying the item's SKU, one more than the two extra SIMs ordered.
            Assert.Equal(new[] { "sku-" + item, "sku-" + item, "sku-" + item }, OTOStandIn.Orders[view.OrderId].Items.Select(i => i.Sku));
            Assert.Equal(DeliveryPaymentStatus.Completed, (await services.GetOtoOrderRepository().Find(view.Id)).PaymentStatus);

            // A line with more free SIMs left than it orders gets them free, and the order needs no payment.
            var roomy = await plans.Add(new PrimaryPlan { OfferingId = NewOfferingId(), NameEN = "Go 300", Price = 300, PaymentType = PaymentType.Prepaid, FreeSimCount = 2 });
            // The cache is cleared again so the newly added plan is found.
            services.GetRequiredService<IMemoryCache>().Remove("Client:client-primary-plans-all");
            var free = await creator.CreateOrder(new CreateExtraSimOrderModel
            {
                MSISDN = AddLine(roomy), PrimaryPlanId = roomy.Id, SimType = SimType.Physic, DeliveryType = PickupType.Delivery, ItemToBeDeliveredName = item,
                Customer = new RequestCustomer { City = city, District = "Shafa", Address = "King Faisal Road" },
                ExtraDataSims = new List<ExtraDataSimRequest> { new ExtraDataSimRequest { MSISDN = NewNumber(), SimType = SimType.Physical } }
            }, client.Id, ServiceLanguage.English);
            // Because the whole order fits in the free allowance, CreateOrder already returns it
            // as Completed.
            Assert.Equal(DeliveryPaymentStatus.Completed, free.PaymentStatus);
            Assert.Equal(0m, (await services.GetExtraSimOtoOrderRepository().FindByOtoOrderId(free.Id)).Single().Price.Value);
        }

        [Fact]
        public async Task ABlueJuniorOrderTakesAnESimAndLogsTheJuniorForReviewUpToThePlansJuniorCount()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var plans = services.GetPrimaryPlanRepository();
            // The Blue plan allows one junior, so a second junior order for the same parent must
            // be refused.
            var blue = await plans.Add(new PrimaryPlan { OfferingId = NewOfferingId(), NameEN = "Blue", Price = 300, PaymentType = PaymentType.Postpaid, IsBlue = true, AllowedJuniorCount = 1 });
            var junior = await plans.Add(new PrimaryPlan { OfferingId = NewOfferingId(), NameEN = "Junior", Price = 50, PaymentType = PaymentType.Postpaid, IsJuniorPlan = true });
            var line = AddLine(blue);
            // The parent client is created directly so that its PhoneNumber is the Blue line and
            // IsNewPool is set.
            var parent = await services.GetClientRepository().Add(new Client { Guid = Guid.NewGuid(), PhoneNumber = line, FirstName = "Sara", LastName = "Ali", Email = NewAddress(), IsNewPool = true });
            await services.GetClientMsisdnRepository().Add(new ClientMsisdn { ClientId = parent.Id, PhoneNumber = line });
            // A 16-character ICCID stored as a free eSIM; the junior order is expected to take it.
            var iccid = "8996609" + RandomNumberGenerator.GetInt32(100000000, 999999999);
            HuaweiStandIn.Store.Sims[iccid] = new HuaweiSim { ICCID = iccid, IMSI = "42005" + iccid.Substring(9), IsEsim = true };
            var contract = await services.GetEContractRepository().Add(new EContract { ClientId = parent.Id, CreatedAt = DateTime.UtcNow });
            var creator = services.GetOrderFactory().GetOrderCreator<CreateBlueJuniorOrderModel, SimOrderView>();
            // Each call gives a fresh junior number on the Junior plan with an embedded SIM and
            // the parent's contract.
            CreateBlueJuniorOrderModel Order() => new CreateBlueJuniorOrderModel { MSISDN = NewNumber(), PrimaryPlanId = junior.Id, SimType = SimType.EMBEDDED, EContractId = contract.Id };

            var view = await creator.CreateOrder(Order(), parent.Id, ServiceLanguage.English);

            var placed = await services.GetOtoOrderRepository().Find(view.Id);
            // The order is typed JUNIOR, holds the eSIM's ICCID and is linked to the contract.
            Assert.Equal((OrderType.JUNIOR, iccid, view.Id), (placed.Type, placed.ICCID, (await services.GetEContractRepository().Find(contract.Id)).AssociatedOrderId));

            await CompletePaidOrder(services, creator, view.OrderId, parent.Id, 50);

            Assert.Equal(DeliveryPaymentStatus.COMPLETED, (await services.GetOtoOrderRepository().Find(view.Id)).PaymentStatus);
            var log = await services.GetJuniorBlueLogRepository().GetByOrderId(view.Id);
            // Completion writes a junior log with the junior and parent numbers, the parent
            // client, the Junior plan's offering id, status NEW and step JUNIOR_E_SIM_REVIEW.
            Assert.Equal((view.MSISDN, line, parent.Id, junior.OfferingId, BlueFlowStatus.NEW, BlueAccountStep.JUNIOR_E_SIM_REVIEW), (log.JuniorMsisdn, log.ParentMsisdn, log.ParentClienId, log.NewOfferId, log.Status, log.Step));
            // The parent already has one junior, which is the plan's limit.
            Assert.Equal(KSAExceptionCode.Order_JuniorMax, (await Assert.ThrowsAsync<KSAException>(() => creator.CreateOrder(Order(), parent.Id, ServiceLanguage.English))).Code);

            // Once the plan allows fewer juniors than the parent already has, no further junior may be ordered either.
            blue.AllowedJuniorCount = 0;
            // Lowering the limit to 0 while the parent still has one junior must also refuse a new
            // junior.
            await plans.Update(blue);
            Assert.Equal(KSAExceptionCode.Order_JuniorMax, (await Assert.ThrowsAsync<KSAException>(() => creator.CreateOrder(Order(), parent.Id, ServiceLanguage.English))).Code);
        }

        [Fact]
        public async Task ASimReplacementOfAnESimByAPhysicalSimMovesTheOrderToTheReplacementPlanAndShipsTheSimWhenPaid()
        {
            var (city, item) = DeliveryCityAndItem();
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var plans = services.GetPrimaryPlanRepository();
            var esimPlan = await plans.Add(new PrimaryPlan { OfferingId = NewOfferingId(), NameEN = "Go eSIM", Price = 100, PaymentType = PaymentType.Prepaid, HasESim = true });
            var simPlan = await plans.Add(new PrimaryPlan { OfferingId = NewOfferingId(), NameEN = "Go SIM", Price = 100, PaymentType = PaymentType.Prepaid });
            // Maps the eSIM plan's offering to the physical SIM plan's offering, so replacing the
            // SIM moves the line to the new plan.
            await services.GetPlanReplacementRepository().Add(new PlanReplacement { OldOfferingId = esimPlan.OfferingId, NewOfferingId = simPlan.OfferingId });
            services.GetRequiredService<IMemoryCache>().Remove("Client:client-primary-plans-all");
            var client = await AddClient(services);
            // The client's number is recorded as an eSIM, so this order replaces an eSIM with a
            // physical SIM.
            await services.GetClientMsisdnRepository().Add(new ClientMsisdn { ClientId = client.Id, PhoneNumber = client.PhoneNumber, SimType = SimType.eSIM });
            var creator = services.GetOrderFactory().GetOrderCreator<CreateSimReplacmentModel, SimOrderView>();

            var view = await creator.CreateOrder(new CreateSimReplacmentModel
            {
                MSISDN = client.PhoneNumber, PrimaryPlanId = esimPlan.Id, SimType = SimType.Physical, DeliveryType = PickupType.Delivery, ItemToBeDeliveredName = item,
                Customer = new RequestCustomer { City = city, District = "Shafa", Address = "King Faisal Road" }
            }, client.Id, ServiceLanguage.English);

            var placed = await services.GetOtoOrderRepository().Find(view.Id);
            // The order is saved against the replacement plan rather than the eSIM plan named in
            // the request.
            Assert.Equal((OrderType.SimReplacement, simPlan.Id), (placed.Type, placed.SelectedPlanId.Value));
            // The address created from the request's customer fields is made the client's default
            // address.
            Assert.True((await services.GetClientAddressRepository().Find(placed.ClientAddressId.Value)).IsDefault);

            // A payment of 25 completes the order, and the SIM is then sent to the delivery
            // service.
            await CompletePaidOrder(services, creator, view.OrderId, client.Id, 25);

            // One item with the item's SKU goes to the requested city.
            Assert.Equal((city, "sku-" + item), (OTOStandIn.Orders[view.OrderId].City, OTOStandIn.Orders[view.OrderId].Items.Single().Sku));
            Assert.Equal(DeliveryPaymentStatus.Completed, (await services.GetOtoOrderRepository().Find(view.Id)).PaymentStatus);
        }
    }
}
