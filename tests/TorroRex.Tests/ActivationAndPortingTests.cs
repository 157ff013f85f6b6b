using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using PdfSharpCore.Pdf.AcroForms;
using PdfSharpCore.Pdf.IO;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.EContractModels;
using TorroRex.Entities.API.Models.HyperPayModels;
using TorroRex.Entities.API.Models.OnboardingModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.OTOModels.RequestModels;
using TorroRex.Entities.API.Models.Portability;
using TorroRex.Entities.API.Models.PromissoryNoteModels;
using TorroRex.Entities.API.Models.PromoCode;
using TorroRex.Entities.API.Models.ReferralCode.RequestModels;
using TorroRex.Entities.API.Models.SalesAppModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.StandIns;
using Xunit;

namespace TorroRex.Tests
{
    /// <summary>
    /// Every test in the "BackEnd" collection shares one BackEndFixture instance, and xUnit does
    /// not run tests of one collection in parallel.
    /// </summary>
    [Collection("BackEnd")]
    public class ActivationAndPortingTests
    {
        private readonly BackEndFixture _fixture;

        public ActivationAndPortingTests(BackEndFixture fixture)
        {
            _fixture = fixture;
        }

        private static string NewNumber()
        {
            // GetInt32's upper bound is exclusive, so this is "5" followed by 8 digits: the
            // 9-digit national form, for example 512345678.
            return "5" + RandomNumberGenerator.GetInt32(10000000, 99999999);
        }

        private static async Task<Client> AddClient(IServiceProvider services, Nationality nationality = null)
        {
            // The e-mail and the 10-character NationalityId (9 random digits and a final "1") are
            // random. Nationality stays 0 when none is given.
            return await services.GetClientRepository().Add(new Client
            {
                Guid = Guid.NewGuid(), PhoneNumber = NewNumber(), FirstName = "Nora", LastName = "Saleh", FirstNameAR = "نورة", LastNameAR = "صالح",
                Email = $"o2-{Guid.NewGuid():N}@example.com", NationalityId = RandomNumberGenerator.GetInt32(100000000, 999999999) + "1",
                Nationality = nationality?.Id ?? 0
            });
        }

        // The nationality list is cached on first read, so every test uses the first one stored.
        private static async Task<Nationality> SomeNationality(IServiceProvider services)
        {
            var repository = services.GetNationalityRepository();
            // A Saudi Arabia row with Semati id 113 is added only when no nationality is stored at
            // all.
            return (await repository.GetAll()).FirstOrDefault()
                ?? await repository.Add(new Nationality { NameEN = "Saudi Arabia", NameAR = "السعودية", SematiNationalityId = 113 });
        }

        private static async Task<PrimaryPlan> AddPlan(IServiceProvider services)
        {
            // A prepaid plan priced 115 with a random 9-character offering id starting "72". Later
            // checks rely on that price: "SAR 115" in the PDF and PaidAtHyperPay's default amount.
            return await services.GetPrimaryPlanRepository().Add(new PrimaryPlan
            {
                DisplayNameEN = "Go " + Guid.NewGuid().ToString("N").Substring(0, 6), DisplayNameAR = "باقة جو", Price = 115, PaymentType = PaymentType.Prepaid, OfferingId = "72" + RandomNumberGenerator.GetInt32(1000000, 9999999),
                DataAllEN = "40 GB", DataAllAR = "40 جيجا", VoiceOnNetEN = "1000 min", VoiceOnNetAR = "1000 دقيقة"
            });
        }

        private static Dictionary<string, string> Fields(byte[] pdf)
        {
            // Opens the PDF read-only from memory and maps each AcroForm field name to its /V
            // value, the text filled into the field.
            using var document = PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.ReadOnly);
            var fields = document.AcroForm.Fields;
            return fields.Names.ToDictionary(n => n, n => fields[n].Elements.GetString(PdfAcroField.Keys.V));
        }

        // A contract formed for a number, joined to its order as the order creators do.
        private async Task<(Client Client, PrimaryPlan Plan, OtoOrder Order, EContract Contract)> FormContract(IServiceProvider services, ServiceLanguage language)
        {
            var nationality = await SomeNationality(services);
            var client = await AddClient(services, nationality);
            var plan = await AddPlan(services);
            await services.GetClientAddressRepository().Add(new ClientAddress { ClientId = client.Id, City = "Riyadh", Province = "Olaya", Street = "King Fahd Rd", PostCode = "12211", IsNationalAddress = true });
            var contracts = services.GetRequiredService<IEContractService>();
            // A "59" number with 7 random digits, unrelated to the client's own phone number.
            string msisdn = "59" + RandomNumberGenerator.GetInt32(1000000, 9999999);
            var draft = await contracts.FormEContract(client.Id, language, new FormEContractRequest { SelectedPlanId = plan.Id, SelectedMsisdn = msisdn, SelectedNumberCategory = NumberTiers.Free });
            // The order carries the International tier and an ICCID built from the number, which
            // the PDF later shows as the serial number.
            var order = await services.GetOtoOrderRepository().Add(new OtoOrder { ClientId = client.Id, MSISDN = msisdn, SelectedPlanId = plan.Id, ICCID = "8996602" + msisdn, NumberTier = NumberTiers.International });
            var repository = services.GetEContractRepository();
            var contract = await repository.Find(draft.Id);
            // GetContract, Approve and GeneratePdf look the contract up by order id, so it must be
            // linked to the order first.
            contract.AssociatedOrderId = order.Id;
            await repository.Update(contract);
            return (client, plan, order, contract);
        }

        internal static async Task EnsureContractSettings(IServiceProvider services)
        {
            // Idempotent, so any test may call it. It creates the HuaweiRate setting and the
            // active International (price 30) and Free number-category mappings only when they are
            // missing.
            var settings = services.GetRequiredService<IGlobalSettingsRepository>();
            if (!(await settings.GetAll()).Any(s => s.Key == SettingsType.HuaweiRate))
            {
                await settings.Add(new Settings { Key = SettingsType.HuaweiRate, Value = "1" });
                // The settings list is cached under this key. Evicting it makes the next read see
                // the new HuaweiRate row instead of a list cached before it existed.
                services.GetRequiredService<IMemoryCache>().Remove("GlobalSettings:get-all");
            }
            if (await services.GetMappingRepository().GetActiveNumberCategory(NumberTiers.International) == null)
            {
                await services.GetMappingRepository().Add(new NumberCategoryMapping { Category = NumberTiers.International, IsActive = true, Price = 30, DisplayNameEN = "International", DisplayNameAR = "دولي" });
            }
            if (await services.GetMappingRepository().GetActiveNumberCategory(NumberTiers.Free) == null)
            {
                await services.GetMappingRepository().Add(new NumberCategoryMapping { Category = NumberTiers.Free, IsActive = true, DisplayNameEN = "Free", DisplayNameAR = "مجاني" });
            }
        }

        [Fact]
        public async Task EContractIsFormedApprovedFilledInItsPdfAndMailed()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            await EnsureContractSettings(services);
            var (client, plan, order, contract) = await FormContract(services, ServiceLanguage.En);
            var contracts = services.GetRequiredService<IEContractService>();

            Assert.False(contract.IsApproved);
            // The form was sent with the Free tier, yet the contract read back is expected to
            // carry International, the tier of the linked order.
            Assert.Equal(NumberTiers.International, contract.SelectedNumberCategory);
            // Approve takes the order id, not the contract id.
            await contracts.Approve(order.Id);
            Assert.True((await services.GetEContractRepository().Find(contract.Id)).IsApproved);

            var shown = await contracts.GetContract(order.Id, ServiceLanguage.En);
            Assert.Contains(shown.Items, i => i.Content.Contains(contract.ContractId));
            Assert.Contains(shown.Items, i => i.Content.Contains(plan.DisplayNameEN));

            // The PDF is generated before DownloadContract, which looks it up by the contract's
            // ContractId.
            await contracts.GeneratePdf(order.Id, ServiceLanguage.En);
            var fields = Fields(await contracts.DownloadContract(contract.ContractId, ServiceLanguage.En));
            Assert.Equal(contract.ContractId, fields["E-Contract ID"]);
            Assert.Equal(plan.DisplayNameEN, fields["Bundle_Name"]);
            Assert.Equal(client.FirstName + " " + client.LastName, fields["Customer_Name"]);
            // Address lines are joined with \n in this order: city, province, street, post code.
            Assert.Equal("Riyadh\nOlaya\nKing Fahd Rd\n12211", fields["Address"]);
            Assert.Equal(order.ICCID, fields["Serial_Number"]);
            // The bundle price comes from the plan's 115, prefixed with the currency.
            Assert.StartsWith("SAR 115", fields["Bundle_SIM"]);

            await contracts.SendContractEmail(ServiceLanguage.En, order.Id, null, client.Id);
            // ReceivedMail returns what the fixture's mail sink got for the address, or null. The
            // PDF is expected as an attachment named Contract_{ContractId}.pdf.
            var mail = BackEndFixture.ReceivedMail(client.Email);
            Assert.NotNull(mail);
            Assert.Contains($"Contract_{contract.ContractId}.pdf", mail);

            // A contract for a 57… number of the Lucky tier, which has no tier mapping, is shown all the same.
            var lucky = await services.GetEContractRepository().Find(contract.Id);
            (lucky.SelectedMsisdn, lucky.SelectedNumberCategory) = ("57" + RandomNumberGenerator.GetInt32(1000000, 9999999), NumberTiers.Lucky);
            // The stored contract is changed directly in the repository; no service call validates
            // the new tier.
            await services.GetEContractRepository().Update(lucky);
            Assert.Contains((await contracts.GetContract(order.Id, ServiceLanguage.En)).Items, i => i.Content.Contains(lucky.SelectedMsisdn));
        }

        [Fact]
        public async Task ArabicContractFillsTheArabicFormWithArabicNames()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            await EnsureContractSettings(services);
            // The same steps as the English test, with the contract formed in Arabic.
            var (client, plan, order, contract) = await FormContract(services, ServiceLanguage.Arabic);
            var contracts = services.GetRequiredService<IEContractService>();

            // the contract's sections speak Arabic for ServiceLanguage.Arabic, its PDF for ServiceLanguage.Ar
            var draft = await contracts.GetContract(order.Id, ServiceLanguage.Arabic);
            Assert.Contains(draft.Items, i => i.Content.Contains(plan.DisplayNameAR));
            var fields = Fields(await contracts.DownloadContract(contract.ContractId, ServiceLanguage.Ar));
            Assert.Equal(plan.DisplayNameAR, fields["Bundle_Name"]);
            Assert.Equal(client.FirstNameAR + " " + client.LastNameAR, fields["Customer_Name"]);
            // A fixed text is expected here, not the client's name.
            Assert.Equal("منصة رقمية", fields["Full_Name"]);
            Assert.StartsWith("ريال", fields["Number_Fees"]);

            // With a pending promissory note, the number fee (not the bundle) is free with the commitment.
            await services.GetPromissoryNoteRepository().Add(new PromissoryNote { ClientId = client.Id, Status = PromissoryNoteStatus.Pending, MSISDN = contract.SelectedMsisdn });
            // Takes the section that holds the number-fee label and splits it into lines, so that
            // each fee line can be checked on its own.
            var fees = (await contracts.GetContract(order.Id, ServiceLanguage.Arabic)).Items.First(i => i.Content?.Contains("رسوم الرقم") == true).Content.Split('\n');
            Assert.Contains("(مجاني مع الالتزام)", fees.Single(l => l.Contains("رسوم الرقم")));
            Assert.DoesNotContain("(مجاني مع الالتزام)", fees.Single(l => l.Contains("الباقة + الشريحة")));
        }

        [Fact]
        public async Task ContractErrorsNameTheMissingClientOrContract()
        {
            using var scope = _fixture.Scope();
            var contracts = scope.ServiceProvider.GetRequiredService<IEContractService>();
            // int.MaxValue serves as an id no row has. Each missing item maps to its own EContract
            // code.
            var missingClient = await Assert.ThrowsAsync<KSAException>(() => contracts.FormEContract(int.MaxValue, ServiceLanguage.En, new FormEContractRequest()));
            Assert.Equal(KSAExceptionCode.EContract_0001, missingClient.Code);
            var missingContract = await Assert.ThrowsAsync<KSAException>(() => contracts.GetContract(int.MaxValue, ServiceLanguage.En));
            Assert.Equal(KSAExceptionCode.EContract_0004, missingContract.Code);
            var notApproved = await Assert.ThrowsAsync<KSAException>(() => contracts.Approve(int.MaxValue));
            Assert.Equal(KSAExceptionCode.EContract_0006, notApproved.Code);
        }

        [Fact]
        public async Task BillPdfIsDownloadedAndCopiedToTheAttachmentServer()
        {
            using var scope = _fixture.Scope();
            string name = $"bill-{Guid.NewGuid():N}.pdf";
            // Not a real PDF, only bytes with a PDF header; the test compares them byte for byte.
            byte[] bill = System.Text.Encoding.ASCII.GetBytes("%PDF-1.4 bill " + name);
            HuaweiStandIn.BillFiles[name] = bill;
            var uri = new Uri(new Uri(_fixture.StandIns.Urls.First()), "/huawei/bills/" + name);

            string url = await scope.ServiceProvider.GetRequiredService<IPDFAttachmentService>().DownloadPdfFile(name, uri.ToString());

            // The service returns BackendUrl + "/attachments/billing/" + a file name, and copies
            // the bytes into /srv/torrorex/billing. The copy is read back from the local disk.
            Assert.StartsWith(_fixture.Configuration["General:BackendUrl"] + "/attachments/billing/", url);
            string copied = Path.Combine("/srv/torrorex/billing", url.Split('/').Last());
            Assert.Equal(bill, File.ReadAllBytes(copied));
        }

        private static async Task<(Client Client, Commitment Commitment)> NoteClient(IServiceProvider services)
        {
            var client = await AddClient(services);
            var plan = await AddPlan(services);
            // A Gold-tier, 24-month commitment on a new plan. Only this tier has a commitment,
            // which the rules test relies on.
            var commitment = await services.GetCommitmentRepository().Add(new Commitment { PlanId = plan.Id, NumberTier = NumberTiers.Gold, CommitmentPeriod = 24 });
            return (client, commitment);
        }

        [Fact]
        public async Task PromissoryNoteIsCreatedCheckedSignedAndCancelledWhilePending()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var (client, commitment) = await NoteClient(services);
            var notes = services.GetRequiredService<IPromissoryNoteService>();
            // The number is sent with the 966 prefix, and MNP is the order type that passes
            // without a verified number.
            var request = new PromissoryNoteDTO { PlanId = commitment.PlanId, NumberTier = NumberTiers.Gold, OrderType = OrderType.MNP, MSISDN = "966" + NewNumber() };

            var created = await notes.CreatePromissoryNote(request, client.Id);
            Assert.False(string.IsNullOrEmpty(created.note_id));
            var stored = await services.GetPromissoryNoteRepository().Get(created.note_id);
            Assert.Equal(PromissoryNoteStatus.Pending, stored.Status);
            Assert.Equal(created.OtoOrderId, stored.OtoOrderId);
            // The stored number drops the first three characters, the 966 prefix.
            Assert.Equal(request.MSISDN.Substring(3), stored.MSISDN);
            Assert.Equal(client.NationalityId, SalesAppStandIn.Notes[created.note_id].NationalId);

            var check = new PromissoryNoteStatusRequest { ReferenceId = created.note_id };
            Assert.Equal(PromissoryNoteStatus.Pending, (await notes.CheckPromissoryNoteStatus(check)).Status);

            // a second note for the same client cancels the pending one
            var second = await notes.CreatePromissoryNote(request, client.Id);
            Assert.Equal(PromissoryNoteStatus.Cancelled, (await services.GetPromissoryNoteRepository().Get(created.note_id)).Status);

            SalesAppStandIn.Sign(second.note_id);
            Assert.Equal(PromissoryNoteStatus.Active, (await notes.CheckPromissoryNoteStatus(new PromissoryNoteStatusRequest { ReferenceId = second.note_id })).Status);
            Assert.Equal(SalesAppResult.Failed, (await notes.CancelPromissoryNote(new PromissoryNoteStatusRequest { ReferenceId = second.note_id })).Result);
            Assert.Equal(PromissoryNoteStatus.Active, (await services.GetPromissoryNoteRepository().Get(second.note_id)).Status);
        }

        [Fact]
        public async Task PromissoryNoteRulesRefuseWhatCannotBeNoted()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var (client, commitment) = await NoteClient(services);
            var notes = services.GetRequiredService<IPromissoryNoteService>();
            string msisdn = NewNumber();

            // Only a Gold commitment exists for the plan, so Diamond finds none.
            var noCommitment = await Assert.ThrowsAsync<KSAException>(() => notes.CreatePromissoryNote(
                new PromissoryNoteDTO { PlanId = commitment.PlanId, NumberTier = NumberTiers.Diamond, OrderType = OrderType.MNP, MSISDN = msisdn }, client.Id));
            Assert.Equal(KSAExceptionCode.Commitment.Commitment560001, noCommitment.Code);

            // The same request as an MNP order passes this check in the test above; a Sales order
            // needs the number verified first.
            var unverified = await Assert.ThrowsAsync<KSAException>(() => notes.CreatePromissoryNote(
                new PromissoryNoteDTO { PlanId = commitment.PlanId, NumberTier = NumberTiers.Gold, OrderType = OrderType.Sales, MSISDN = msisdn }, client.Id));
            Assert.Equal(KSAExceptionCode.Order__MSISDN_Has_Not_Been_Verified, unverified.Code);

            // a number another client's signed note holds
            var other = await AddClient(services);
            var held = await notes.CreatePromissoryNote(new PromissoryNoteDTO { PlanId = commitment.PlanId, NumberTier = NumberTiers.Gold, OrderType = OrderType.MNP, MSISDN = msisdn }, other.Id);
            SalesAppStandIn.Sign(held.note_id);
            // The status check records the signature locally. That is what makes the number held
            // for the next request.
            await notes.CheckPromissoryNoteStatus(new PromissoryNoteStatusRequest { ReferenceId = held.note_id });
            var taken = await Assert.ThrowsAsync<KSAException>(() => notes.CreatePromissoryNote(
                new PromissoryNoteDTO { PlanId = commitment.PlanId, NumberTier = NumberTiers.Gold, OrderType = OrderType.MNP, MSISDN = msisdn }, client.Id));
            Assert.Equal(KSAExceptionCode.PromissoryNote.PromissoryNote1000, taken.Code);

            var unknown = await Assert.ThrowsAsync<KSAException>(() => notes.CheckPromissoryNoteStatus(new PromissoryNoteStatusRequest { ReferenceId = "unknown" }));
            Assert.Equal(KSAExceptionCode.PromissoryNote.PromissoryNote600, unknown.Code);
        }

        [Fact]
        public async Task EInvoiceIsGeneratedStoredAndListedInTheHistory()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var client = await AddClient(services);
            var invoices = services.GetRequiredService<IEInvoiceService>();
            var request = new InvoiceRequest
            {
                InvoiceDate = DateTime.UtcNow.Date, TotalAmount = 100, VATAmount = 15,
                Items = new List<Item>
                {
                    new Item { ItemName = "SIM", ItemNameAr = "شريحة", Quantity = 1, UnitPrice = 25, TotalAmount = 25, VAT = 3.75m },
                    new Item { ItemName = "Plan", ItemNameAr = "باقة", Quantity = 1, UnitPrice = 75, TotalAmount = 75, VAT = 11.25m }
                }
            };

            var invoice = await invoices.GenerateInvoice(request, client.Id, 77);
            // 100 plus 15 VAT.
            Assert.Equal(115m, invoice.TotalAmountWithVat);
            // the sales app is sent the totals on the first item only
            var sent = SalesAppStandIn.Invoices[invoice.FileName]["Items"].ToString();
            // The items were priced 25 and 75, yet the sent items carry a unit price of 100, the
            // invoice total.
            Assert.Contains("\"UnitPrice\":100", sent);

            var history = await invoices.GetInvoiceHistory(new InvoiceHistoryParameters { Page = 1, PerPage = 10 }, client.Id, ServiceLanguage.En);
            // The client is new, so this is its only invoice.
            var listed = Assert.Single(history.AllInvoices);
            Assert.Equal(invoice.InvoiceNumber, listed.InvoiceNumber);
            Assert.Equal(1, history.Count);
            // The invoice URL is EInvoiceUrl followed by the file name.
            Assert.StartsWith(_fixture.Configuration["General:EInvoiceUrl"] + invoice.FileName, listed.InvoiceUrl);

            // A search for "115" still finds the single invoice.
            var searched = await invoices.GetInvoiceHistory(new InvoiceHistoryParameters { Page = 1, PerPage = 10, Search = "115" }, client.Id, ServiceLanguage.En);
            Assert.Single(searched.AllInvoices);
            // A ToDate of yesterday excludes today's invoice. Count drops to 0 as well, not only
            // the page.
            var before = await invoices.GetInvoiceHistory(new InvoiceHistoryParameters { Page = 1, PerPage = 10, ToDate = DateTime.UtcNow.Date.AddDays(-1) }, client.Id, ServiceLanguage.En);
            Assert.Empty(before.AllInvoices);
            Assert.Equal(0, before.Count);
        }

        [Fact]
        public async Task EsimInformationIsGivenOnlyForTheClientsOwnESims()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var client = await AddClient(services);
            string main = NewNumber(), extraEsim = NewNumber(), extraPhysical = NewNumber();
            await services.GetClientMsisdnRepository().Add(new ClientMsisdn { ClientId = client.Id, PhoneNumber = main });
            SalesAppStandIn.Sims[main] = new SalesAppStandIn.Sim
            {
                MSISDN = main, ICCID = "89966" + main, IsESIM = false,
                ExtraSims =
                {
                    new SalesAppStandIn.Sim { MSISDN = extraEsim, ICCID = "89967" + extraEsim, IsESIM = true, ActivationCode = "LPA:1$smdp.local$" + extraEsim },
                    new SalesAppStandIn.Sim { MSISDN = extraPhysical, ICCID = "89968" + extraPhysical, IsESIM = false }
                }
            };
            var esims = services.GetRequiredService<IEsimInformationService>();

            // A 966-prefixed number is accepted and answered in national form.
            var info = await esims.GetEsimInformation("966" + extraEsim, client.Id);
            Assert.Equal(extraEsim, info.MSISDN);
            Assert.Equal("89967" + extraEsim, info.ICCID);
            Assert.Equal("LPA:1$smdp.local$" + extraEsim, info.ActivationCode);

            // Listing by the main number returns only the eSIM extra.
            var listed = Assert.Single(await esims.GetAllEsimNumbers(main, client.Id));
            Assert.Equal(extraEsim, listed.MSISDN);
            foreach (var refused in new[] { extraPhysical, main, NewNumber() })
            {
                var error = await Assert.ThrowsAsync<KSAException>(() => esims.GetEsimInformation(refused, client.Id));
                Assert.Equal(KSAExceptionCode.EsimInfo_MsisdnNotRegisteredForClient, error.Code);
            }
            var stranger = await AddClient(services);
            // The eSIM exists, but the stranger has no line it belongs to.
            var noLine = await Assert.ThrowsAsync<KSAException>(() => esims.GetEsimInformation(extraEsim, stranger.Id));
            Assert.Equal(KSAExceptionCode.EsimInfo_MsisdnNotRegisteredForClient, noLine.Code);
        }

        // Activation and number porting

        private static string NewIccid()
        {
            // A 15-character ICCID: "8996601" and 8 random digits.
            return "8996601" + RandomNumberGenerator.GetInt32(10000000, 99999999);
        }

        // A client Semati knows, of the default nationality that a sign-up without one takes.
        private static async Task<Client> SematiClient(IServiceProvider services)
        {
            // Uses the nationality a sign-up without one receives. IsNewPool is set to false and
            // stored before any flow reads the client.
            var nationality = await services.GetNationalityService().GetDefaultNationality();
            var client = await AddClient(services, nationality);
            client.IsNewPool = false;
            await services.GetClientRepository().Update(client);
            // Semati's person record is keyed by the client's NationalityId, with the
            // nationality's Semati code, so identity checks against Semati match the client.
            SematiStandIn.Persons[client.NationalityId] = new SematiStandIn.Person { NationalityCode = nationality.SematiNationalityId, First = "نورة", TrFirst = "Nora", Family = "صالح", TrFamily = "Saleh", Gender = "Female", Birthdate = "1990-05-01" };
            return client;
        }

        // A client Semati knows, with an order of the type for a new number on a new plan.
        internal static async Task<(Client Client, PrimaryPlan Plan, OtoOrder Order)> SimOrder(IServiceProvider services, OrderType type, string number = null)
        {
            var client = await SematiClient(services);
            var plan = await AddPlan(services);
            // A physical-SIM order of the given type with a random OtoOrderId. The number defaults
            // to a fresh NewNumber.
            var order = await services.GetOtoOrderRepository().Add(new OtoOrder { ClientId = client.Id, OtoOrderId = Guid.NewGuid().ToString("N"), MSISDN = number ?? NewNumber(), SelectedPlanId = plan.Id, SimType = SimType.Physical, Type = type });
            return (client, plan, order);
        }

        // The order paid at the HyperPay stand-in: the payment's status check completes it, as the program does.
        internal static async Task PaidAtHyperPay(IServiceProvider services, Client client, OtoOrder order, decimal amount = 115)
        {
            var hyperPay = services.GetHyperPayService();
            var checkout = await hyperPay.CreatePayment(new CreateHyperPayRequest { AssociatedOrderId = order.OtoOrderId, Amount = amount, EntityType = HyperPayEntityType.Web }, client.Id, ServiceLanguage.English, DeviceType.Android);
            HyperPayStandIn.Pay(checkout.CheckoutId);
            await hyperPay.GetStatus(new ConfirmHyperPayRequest { CheckoutId = checkout.CheckoutId }, client.Id, ServiceLanguage.English);
        }

        // The eSIM order a client makes on the plan: a 57… number picked at the Free tier, the e-contract formed for it, and the
        // order creator's order with the code the client applied to the number, if any. Unless asked not to, it is paid at HyperPay.
        internal static async Task<(Client Client, OtoOrder Order)> ClientSimOrder(IServiceProvider services, PrimaryPlan plan, Func<Client, string, Task<string>> applyCode = null, bool pay = true)
        {
            await EnsureContractSettings(services);
            var client = await SematiClient(services);
            string number = "57" + RandomNumberGenerator.GetInt32(1000000, 9999999);
            HuaweiStandIn.Store.Numbers[number] = new HuaweiNumber { ServiceNumber = number, Level = (int)NumberTiers.Free };
            await services.GetRequiredService<IInventoryHuaweiService>().QueryAvailableNumbers(BrireroSimType.ESIM, number, NumberTiers.Free, 1, client.Id);
            var contract = await services.GetRequiredService<IEContractService>().FormEContract(client.Id, ServiceLanguage.English, new FormEContractRequest { SelectedPlanId = plan.Id, SelectedMsisdn = number, SelectedNumberCategory = NumberTiers.Free });
            // The eSIM stocking is done before the order is created.
            HuaweiLinesAndTicketsTests.StockEsim();
            // The code callback runs after the contract and before the order, and gets the client
            // and the chosen number.
            string code = applyCode == null ? null : await applyCode(client, number);
            var view = await services.GetOrderFactory().GetOrderCreator<CreateDeliveryOrderModel, SimOrderView>().CreateOrder(new CreateDeliveryOrderModel
            {
                MSISDN = number, PrimaryPlanId = plan.Id, SimType = SimType.eSIM, DeliveryType = PickupType.NoDelivery, EContractId = contract.Id, Code = code
            }, client.Id, ServiceLanguage.English);
            var order = await services.GetOtoOrderRepository().Find(view.Id);
            if (pay)
            {
                await PaidAtHyperPay(services, client, order);
            }
            return (client, order);
        }

        [Fact]
        public async Task PaidSimOrderIsActivatedWithSematiAndTheBssAndTheLineBecomesTheClients()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            // Left unpaid, so the first activation can be shown failing.
            var (client, order) = await ClientSimOrder(services, await AddPlan(services), pay: false);
            string msisdn = order.MSISDN;
            var onboarding = services.GetOnboardingService();
            Task<SimActivationResponseDTO> Activate() => onboarding.ActivateSim(new SimActivationRequest { OrderId = order.Id }, client.Id, IndividualServiceExceptionFlag.Success, OrderType.PrimaryOrder);
            // The order counts as reported when the totals report, searched by its number, lists
            // it.
            async Task<bool> Reported() => (await services.GetOtoOrderService().GetTotalsWithActiveData(new SimOrderReportViewParameters { Search = msisdn })).Data.Any(o => o.Id == order.Id);

            // Activation before payment throws Payment_NotFound, and the report does not list the
            // order yet.
            Assert.Equal(KSAExceptionCode.Payment_NotFound, (await Assert.ThrowsAsync<KSAException>(Activate)).Code);
            Assert.False(await Reported());
            await PaidAtHyperPay(services, client, order);

            Assert.True((await Activate()).ActivationSuccessfull);
            // Semati keys lines by "966" plus the number. The line belongs to the client's
            // national ID.
            Assert.Equal(client.NationalityId, SematiStandIn.Lines["966" + msisdn].PersonId);
            Assert.Equal(order.ICCID, HuaweiStandIn.Store.FindSubscriber(msisdn).ICCID);
            var stored = await services.GetOtoOrderRepository().Find(order.Id);
            // The stored tier is Free, the tier the number was picked at.
            Assert.Equal((NumberTiers.Free, true), (stored.NumberTier, stored.IndividualCheckComplete));
            Assert.Equal(ClientStatus.Registered, (await services.GetClientRepository().Find(client.Id)).Status);
            Assert.Contains(await services.GetClientMsisdnRepository().GetAll(), m => m.ClientId == client.Id && m.PhoneNumber == msisdn);
            Assert.True(await Reported());
        }

        // Only a postpaid number may have secondary lines.
        private static string PostpaidNumber()
        {
            // Nine digits: "5970" and five random ones.
            return "5970" + RandomNumberGenerator.GetInt32(10000, 99999);
        }

        // The client's active line on the plan: with the BSS, with Semati, and among the client's numbers.
        private static async Task<HuaweiSubscriber> ActiveLine(IServiceProvider services, Client client, PrimaryPlan plan, string number)
        {
            var nationality = await SomeNationality(services);
            var customer = HuaweiStandIn.Store.AddCustomer(new HuaweiCustomer { FirstName = client.FirstName, LastName = client.LastName, Nationality = nationality.SematiNationalityId.ToString() });
            var line = HuaweiStandIn.Store.AddSubscriber(new HuaweiSubscriber { ServiceNumber = number, CustId = customer.CustId, ICCID = NewIccid(), PrimaryOfferingId = plan.OfferingId });
            line.Offerings.Add(new HuaweiOffering { OfferingId = plan.OfferingId, Primary = true, PurchaseSeq = HuaweiStandIn.Store.NextId() });
            SematiStandIn.Lines["966" + number] = new SematiStandIn.Line { PersonId = client.NationalityId, Iccids = { line.ICCID } };
            await services.GetClientMsisdnRepository().Add(new ClientMsisdn { ClientId = client.Id, PhoneNumber = number, SimType = SimType.Physical });
            ((MemoryCache)services.GetRequiredService<IMemoryCache>()).Compact(1.0);
            return line;
        }

        [Fact]
        public async Task BlueJuniorSimIsActivatedForANewClientAndFinishesTheJuniorFlow()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var (client, _, order) = await SimOrder(services, OrderType.JUNIOR);
            await PaidAtHyperPay(services, client, order);
            var logs = services.GetJuniorBlueLogRepository();
            // A log in the Processing state at step AccountCreated, with a random parent number,
            // comes before the junior activation.
            await logs.Add(new JuniorBlueLog { ParentMsisdn = NewNumber(), OrderId = order.Id, Status = BlueFlowStatus.Processing, Step = BlueAccountStep.AccountCreated });
            string iccid = NewIccid();

            var activated = await services.GetOnboardingService().ActivateBlueJuniorSim(new SimBlueJuniorActivationRequest { OrderId = order.Id, ICCID = new List<string> { iccid } }, client.Id);
            Assert.True(activated.ActivationSuccessfull);
            Assert.Equal(iccid, HuaweiStandIn.Store.FindSubscriber(order.MSISDN).ICCID);
            var log = await logs.GetByOrderId(order.Id);
            // Afterwards the flow is Finished at OrderActivated and records the junior's number.
            Assert.Equal((BlueFlowStatus.Finished, BlueAccountStep.OrderActivated, order.MSISDN), (log.Status, log.Step, log.JuniorMsisdn));
            // The junior gets a client of its own, with the parent's e-mail plus "_Junior".
            Assert.Equal(client.Email + "_Junior", (await services.GetClientRepository().Find(log.JuniorClienId)).Email);
            Assert.Contains(await services.GetClientMsisdnRepository().GetAll(), m => m.ClientId == log.JuniorClienId && m.PhoneNumber == order.MSISDN);
        }

        [Fact]
        public async Task ExtraSimIsActivatedOnTheMainAccountAndBecomesASecondaryLine()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var (client, plan, order) = await SimOrder(services, OrderType.ExtraSim, PostpaidNumber());
            var main = await ActiveLine(services, client, plan, order.MSISDN);
            string extra = NewNumber(), iccid = NewIccid();
            var extras = services.GetExtraSimOtoOrderRepository();
            // The extra SIM row has a number but no ICCID; the activation request supplies it.
            var extraSim = await extras.Add(new ExtraSimOtoOrder { OtoOrderId = order.Id, SimType = SimType.Physical, Msisdn = extra, AddedDate = DateTime.UtcNow });

            var activated = await services.GetOnboardingService().ActivateExtraSim(new SimActivationRequest { OrderId = order.Id, ICCID = new List<string> { iccid } }, client.Id);
            var line = HuaweiStandIn.Store.FindSubscriber(extra);
            // The extra number becomes a BSS subscriber on the main line's account.
            Assert.Equal((iccid, main.AcctId), (line.ICCID, line.AcctId));
            Assert.Single(activated.HuaweiOrderIds);
            // Semati adds the new ICCID to the main line's ICCID list.
            Assert.Contains(iccid, SematiStandIn.Lines["966" + order.MSISDN].Iccids);
            Assert.True((await services.GetOtoOrderRepository().Find(order.Id)).IndividualCheckComplete);
            Assert.Equal(SimActivationStatus.Completed, (await extras.Find(extraSim.Id)).ActivationStatus);
            Assert.NotNull(await services.GetSecondaryLineRepository().GetByMSISDN(client.Id, extra));

            // An order of two extra SIMs, the first already holding its ICCID: the request sends only the missing one, for the second.
            var second = await services.GetOtoOrderRepository().Add(new OtoOrder { ClientId = client.Id, OtoOrderId = Guid.NewGuid().ToString("N"), MSISDN = order.MSISDN, SelectedPlanId = plan.Id, SimType = SimType.Physical, Type = OrderType.ExtraSim });
            await extras.Add(new ExtraSimOtoOrder { OtoOrderId = second.Id, SimType = SimType.Physical, Msisdn = NewNumber(), ICCID = NewIccid(), AddedDate = DateTime.UtcNow });
            var missing = await extras.Add(new ExtraSimOtoOrder { OtoOrderId = second.Id, SimType = SimType.Physical, Msisdn = NewNumber(), AddedDate = DateTime.UtcNow });
            string missingIccid = NewIccid();
            // One ICCID for an order with two rows: it goes to the row that lacks one.
            await services.GetOnboardingService().ActivateExtraSim(new SimActivationRequest { OrderId = second.Id, ICCID = new List<string> { missingIccid } }, client.Id);
            var stored = await extras.Find(missing.Id);
            Assert.Equal((missingIccid, SimActivationStatus.Completed), (stored.ICCID, stored.ActivationStatus));
            Assert.Equal(missingIccid, HuaweiStandIn.Store.FindSubscriber(missing.Msisdn).ICCID);
        }

        [Fact]
        public async Task FailedExtraSimsAreActivatedAgainByTheRetryEachAsASecondaryLine()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var extras = services.GetExtraSimOtoOrderRepository();
            // failed extra SIMs other tests left are put out of the days the retry looks back
            foreach (var other in await extras.GetFailedExtraSims(30))
            {
                // Pushed back 30 days; the existing comment above explains why.
                other.ModifiedDate = DateTime.UtcNow.AddDays(-30);
                await extras.Update(other);
            }
            var (client, plan, order) = await SimOrder(services, OrderType.SimOnly, PostpaidNumber());
            var main = await ActiveLine(services, client, plan, order.MSISDN);
            // A multi-SIM plan with the main plan's payment type.
            await services.GetPrimaryPlanRepository().Add(new PrimaryPlan { DisplayNameEN = "Extra SIM", IsMultiSimPlan = true, PaymentType = plan.PaymentType, Price = 10, OfferingId = "73" + RandomNumberGenerator.GetInt32(1000000, 9999999) });
            var failed = new List<ExtraSimOtoOrder>();
            for (int i = 0; i < 2; i++)
            {
                // Two failed rows that already hold ICCIDs, on the same order.
                failed.Add(await extras.Add(new ExtraSimOtoOrder { OtoOrderId = order.Id, SimType = SimType.Physical, Msisdn = NewNumber(), ICCID = NewIccid(), ActivationStatus = SimActivationStatus.Failed, AddedDate = DateTime.UtcNow }));
            }

            await services.GetOnboardingService().RetryExtraSimActivation();
            foreach (var extra in failed)
            {
                // The retry leaves Activated, whereas ActivateExtraSim in the test above leaves
                // Completed.
                Assert.Equal(SimActivationStatus.Activated, (await extras.Find(extra.Id)).ActivationStatus);
                var line = HuaweiStandIn.Store.FindSubscriber(extra.Msisdn);
                Assert.Equal((extra.ICCID, main.AcctId), (line.ICCID, line.AcctId));
                Assert.NotNull(await services.GetSecondaryLineRepository().GetByMSISDN(client.Id, extra.Msisdn));
            }
        }

        [Fact]
        public async Task SimReplacementMovesTheLineToTheNewSimWithSematiAndTheBss()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var (client, plan, order) = await SimOrder(services, OrderType.SimReplacement);
            await ActiveLine(services, client, plan, order.MSISDN);
            string iccid = NewIccid();

            var replaced = await services.GetOnboardingService().ActivateSimReplacement(new SimReplacementActivationRequest { OrderId = order.Id, ICCID = new List<string> { iccid } }, client.Id, SessionTokenType.Android);
            Assert.True(replaced.ActivationSuccessfull);
            Assert.Equal(iccid, HuaweiStandIn.Store.FindSubscriber(order.MSISDN).ICCID);
            // Semati's list holds exactly the new ICCID: the old one is replaced, not kept beside
            // it.
            Assert.Equal(new[] { iccid }, SematiStandIn.Lines["966" + order.MSISDN].Iccids);
            var stored = await services.GetOtoOrderRepository().Find(order.Id);
            Assert.Equal((iccid, SimActivationStatus.Succeeded), (stored.ICCID, stored.SimReplacementActivationStatus));
            // The client's number row from ActiveLine was physical, and that type is kept as
            // SimTypeBeforeReplacement.
            Assert.Equal(SimType.Physical, (await services.GetClientMsisdnRepository().Get(client.Id)).SimTypeBeforeReplacement);
        }

        [Fact]
        public async Task PortInIsOrderedPaidRequestedOnceTheDeliveredSimIsAvailableAndCompletesWhenTheBssDoes()
        {
            // Gives a city and an item name for delivery, taken from OrdersTests.
            var (city, item) = OrdersTests.DeliveryCityAndItem();
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            // A client of a nationality other than the first stored, as Semati knows the person.
            var nationality = await services.GetNationalityRepository().Add(new Nationality { NameEN = "Jordan", NameAR = "الأردن", EnglishName = "Jordanian", ArabicName = "أردني", SematiNationalityId = 106 });
            ((MemoryCache)services.GetRequiredService<IMemoryCache>()).Compact(1.0);
            // The cache was emptied just before, so the new nationality is seen when the client is
            // read.
            var client = await AddClient(services, nationality);
            client.IsNewPool = false;
            await services.GetClientRepository().Update(client);
            SematiStandIn.Persons[client.NationalityId] = new SematiStandIn.Person { NationalityCode = 106, First = "نورة", TrFirst = "Nora", Family = "صالح", TrFamily = "Saleh", Gender = "Female", Birthdate = "1990-05-01" };
            var plan = await AddPlan(services);
            var op = await services.GetOperatorRepository().Add(new Operator { NameEN = "Other Telecom", NameAR = "مشغل آخر" });
            // Another operator's number: a 57… number is one of ours, picked before its e-contract is formed.
            string number = "55" + RandomNumberGenerator.GetInt32(1000000, 9999999), iccid = NewIccid();
            // The OTP is stored directly, so the application can be submitted with "4321".
            await services.GetOTPCodeRepository().Add(new OTPCode { PhoneNumber = "966" + number, ConfirmationCode = "4321", Type = OTPType.SMS, RetryCount = 3, AddedDate = DateTime.UtcNow });
            var portability = services.GetNumberPortabilityService();
            var applied = await portability.SubmitPortInApplication(new SubmitPortInApplication { CurrentMsisdn = number, OtpCode = "4321", CurrentOperatorId = op.Id }, client.Id);

            // The port-in order of a physical SIM delivered home, its e-contract formed with it, paid at the gateway: the SIM is sent to OTO.
            await EnsureContractSettings(services);
            var view = await services.GetOrderFactory().GetOrderCreator<CreatePortInOrderModel, SimOrderView>().CreateOrder(new CreatePortInOrderModel
            {
                PortInRequestId = applied.Id, PrimaryPlanId = plan.Id, SimType = SimType.Sim, DeliveryType = PickupType.HomeDelivery, ItemToBeDeliveredName = item,
                Customer = new RequestCustomer { City = city, District = "Shafa", Address = "King Faisal Road", PostCode = "26513" }
            }, client.Id, ServiceLanguage.English);
            var order = await services.GetOtoOrderRepository().Find(view.Id);
            await PaidAtHyperPay(services, client, order);
            Assert.Equal((city, "sku-" + item), (OTOStandIn.Orders[order.OtoOrderId].City, OTOStandIn.Orders[order.OtoOrderId].Items.Single().Sku));

            // The delivered SIM is in the BSS inventory, not yet ready for sale.
            HuaweiStandIn.Store.Sims[iccid] = new HuaweiSim { ICCID = iccid, IMSI = "42001" + number, Status = 1 };
            var notReady = await Assert.ThrowsAsync<KSAException>(() => portability.RequestPortIn(new RequestPortInRequest { OrderId = order.Id, ICCID = new List<string> { iccid } }, client.Id));
            Assert.Equal(KSAExceptionCode.Activation.SimNotAvailable, notReady.Code);
            HuaweiStandIn.Store.Sims[iccid].Status = 2;

            var ported = await portability.RequestPortIn(new RequestPortInRequest { OrderId = order.Id, ICCID = new List<string> { iccid } }, client.Id);
            Assert.True(ported.ActivationSuccessfull);
            Assert.Equal(iccid, HuaweiStandIn.Store.FindSubscriber(number).ICCID);
            Assert.Equal(client.NationalityId, SematiStandIn.Lines["966" + number].PersonId);
            // The port request creates the BSS sales order, and the porting record moves to
            // SalesOrderCreated.
            Assert.Equal(NumberPortingStatus.SalesOrderCreated, (await services.GetNumberPortabilityRepository().GetLatestOrder(client.Id)).Status);
            var stored = await services.GetOtoOrderRepository().Find(order.Id);
            Assert.Equal((number, true), (stored.MSISDN, stored.IndividualCheckComplete));
            // The client is only PartiallyActive until the port itself completes.
            Assert.Equal(ClientStatus.PartiallyActive, (await services.GetClientRepository().Find(client.Id)).Status);

            // The BSS reports the port done under the number the sale order was made for: the number becomes the client's line.
            HuaweiStandIn.Store.FindSubscriber(number).MnpOrderStatus = "Completed";
            // The check takes the latest porting record, the order id and the order's address id.
            await portability.CheckMNPOrderStatus(await services.GetNumberPortabilityRepository().GetLatestOrder(client.Id), order.Id, order.ClientAddressId, ServiceLanguage.En);
            Assert.Equal(NumberPortingStatus.Completed, (await portability.GetOrder(client.Id)).Status);
            Assert.Contains(await services.GetClientMsisdnRepository().GetAll(), m => m.ClientId == client.Id && m.PhoneNumber == number);

            // A home-delivery port-in order made without customer data (so with no address) is completed by its payment all the same.
            var other = await SematiClient(services);
            string otherNumber = "55" + RandomNumberGenerator.GetInt32(1000000, 9999999);
            await services.GetOTPCodeRepository().Add(new OTPCode { PhoneNumber = "966" + otherNumber, ConfirmationCode = "4321", Type = OTPType.SMS, RetryCount = 3, AddedDate = DateTime.UtcNow });
            var otherApplied = await portability.SubmitPortInApplication(new SubmitPortInApplication { CurrentMsisdn = otherNumber, OtpCode = "4321", CurrentOperatorId = op.Id }, other.Id);
            var noAddress = await services.GetOrderFactory().GetOrderCreator<CreatePortInOrderModel, SimOrderView>().CreateOrder(new CreatePortInOrderModel
            {
                PortInRequestId = otherApplied.Id, PrimaryPlanId = plan.Id, SimType = SimType.Sim, DeliveryType = PickupType.HomeDelivery, ItemToBeDeliveredName = item
            }, other.Id, ServiceLanguage.English);
            var noAddressOrder = await services.GetOtoOrderRepository().Find(noAddress.Id);
            await PaidAtHyperPay(services, other, noAddressOrder);
            // Even with no customer data, the payment still sends the order to OTO and completes
            // its payment status.
            Assert.True(OTOStandIn.Orders.ContainsKey(noAddressOrder.OtoOrderId));
            Assert.Equal(DeliveryPaymentStatus.Completed, (await services.GetOtoOrderRepository().Find(noAddress.Id)).PaymentStatus);
        }

        // The eSIM order a client makes to port another operator's number to the plan: the port-in application, the code applied
        // to the number (its answer gives the price to pay), the e-contract and the order creator's porting order with the code,
        // paid at HyperPay at that price.
        private static async Task<(Client Client, OtoOrder Order)> PaidPortingSimOrder(IServiceProvider services, PrimaryPlan plan, string code, Func<Client, string, Task<decimal>> applyCode)
        {
            // The ValueToDevideBy setting is ensured, and the cache is then emptied so that the
            // value is read.
            await PlansTests.EnsureSetting(services, SettingsType.ValueToDevideBy, "10000");
            ((MemoryCache)services.GetRequiredService<IMemoryCache>()).Compact(1.0);
            var client = await SematiClient(services);
            var op = await services.GetOperatorRepository().Add(new Operator { NameEN = "Other Telecom", NameAR = "مشغل آخر" });
            string number = "55" + RandomNumberGenerator.GetInt32(1000000, 9999999);
            await services.GetOTPCodeRepository().Add(new OTPCode { PhoneNumber = "966" + number, ConfirmationCode = "4321", Type = OTPType.SMS, RetryCount = 3, AddedDate = DateTime.UtcNow });
            await services.GetNumberPortabilityService().SubmitPortInApplication(new SubmitPortInApplication { CurrentMsisdn = number, OtpCode = "4321", CurrentOperatorId = op.Id }, client.Id);
            // The price returned by the code callback is the amount paid at HyperPay below.
            decimal priceToPay = await applyCode(client, number);
            await EnsureContractSettings(services);
            // The contract is formed without a number category.
            var contract = await services.GetRequiredService<IEContractService>().FormEContract(client.Id, ServiceLanguage.English, new FormEContractRequest { SelectedPlanId = plan.Id, SelectedMsisdn = number });
            HuaweiLinesAndTicketsTests.StockEsim();
            var view = await services.GetOrderFactory().GetOrderCreator<CreateDeliveryOrderModel, SimOrderView>().CreateOrder(new CreateDeliveryOrderModel
            {
                MSISDN = number, PrimaryPlanId = plan.Id, SimType = SimType.eSIM, DeliveryType = PickupType.NoDelivery, EContractId = contract.Id, IsMNP = true, Code = code
            }, client.Id, ServiceLanguage.English);
            var order = await services.GetOtoOrderRepository().Find(view.Id);
            await PaidAtHyperPay(services, client, order, priceToPay);
            return (client, order);
        }

        [Fact]
        public async Task PortingSimOrderWithAPoolCodeIsPaidAtItsDiscountAndTheCodeActivatedByThePort()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var promo = services.GetRequiredService<IPromoCodeService>();
            var plan = await AddPlan(services);
            string code = "POOL" + NewNumber();
            // An acquisition pool giving 20 percent, for at most 5 uses, and ending a month from
            // now.
            await promo.CreatePool(new CreatePoolRequest { PoolName = "Switch", Code = code, UsageContext = PromoCodeUsageContext.Acquisition, MaxUsageCount = 5, DefaultDiscountPercentage = 20, ExpiryMonths = DateTime.UtcNow.AddMonths(1) }, "admin");

            var (client, order) = await PaidPortingSimOrder(services, plan, code, async (buyer, number) =>
                ((ApplyPromoCodeResultDTO)await promo.ApplyCode(new ApplyPromoCodeRequest { Code = code, PhoneNumber = number, OfferingId = plan.OfferingId, UsageContext = PromoCodeUsageContext.Acquisition, IsMNP = true }, buyer.Id, ServiceLanguage.English)).PriceToPay);
            // The payment moves the code's acquisition log for the order to Paid.
            Assert.Equal(AcquisitionPromoCodeStatus.Paid, (await promo.GetAcquisitionLogForOrder(order.Id, code)).Status);
            // No ICCID is sent for this eSIM port; the successful port turns the log Activated.
            Assert.True((await services.GetNumberPortabilityService().RequestPortIn(new RequestPortInRequest { OrderId = order.Id }, client.Id)).ActivationSuccessfull);
            Assert.Equal(AcquisitionPromoCodeStatus.Activated, (await promo.GetAcquisitionLogForOrder(order.Id, code)).Status);
        }

        [Fact]
        public async Task PortingSimOrderWithAReferralCodeIsPaidAtItsDiscountAndEarnsTheReferrerItsBonusAtThePort()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            // Sets up the referral offers and bonuses that this flow reads.
            await PromoCodesAndReferralsTests.ReferralOffersAndBonuses(services);
            var plan = await AddPlan(services);
            // A Blue client's referral code.
            string referrer = NewNumber(), code = "REF" + referrer;
            // The referrer's plan is a Blue one.
            var blue = await services.GetPrimaryPlanRepository().Add(new PrimaryPlan { OfferingId = "74" + RandomNumberGenerator.GetInt32(1000000, 9999999), IsBlue = true, PaymentType = PaymentType.Prepaid, Price = 200 });
            // The referrer's number carries the referral code in its client number row.
            await services.GetClientMsisdnRepository().Add(new ClientMsisdn { ClientId = (await AddClient(services)).Id, PhoneNumber = referrer, referralcode = code });
            // The referrer also holds a BSS line whose primary offering is the Blue plan.
            HuaweiStandIn.Store.AddSubscriber(new HuaweiSubscriber { ServiceNumber = referrer, PrimaryOfferingId = blue.OfferingId }).Offerings.Add(new HuaweiOffering { OfferingId = blue.OfferingId, Primary = true, PurchaseSeq = 1 });
            var logs = services.GetReferralCodeLogRepository();

            var (client, order) = await PaidPortingSimOrder(services, plan, code, async (buyer, number) =>
                (await services.GetRequiredService<IReferralCodeLogService>().ApplyReferralCode(new ReferralCodeReq { Code = code, PhoneNumber = number, PrimaryOfferingId = plan.OfferingId, IsMNP = true }, buyer.Id, ServiceLanguage.English)).PriceToPay);
            // Paying marks the referral log Paid, and the port turns it to Success.
            Assert.Equal(ReferralCodeStatus.Paid, (await logs.GetLogByOrderAndPromo(order.Id, code)).Status);
            Assert.True((await services.GetNumberPortabilityService().RequestPortIn(new RequestPortInRequest { OrderId = order.Id }, client.Id)).ActivationSuccessfull);
            Assert.Equal(ReferralCodeStatus.Success, (await logs.GetLogByOrderAndPromo(order.Id, code)).Status);
            // The referrer is told by SMS about the bonus the code earned, and gets an ITG push
            // that names the code.
            Assert.Contains($"using your referral code {code} , and you've earned a bonus of", string.Concat(SmscStandIn.Received.Where(m => m.To.EndsWith(referrer)).Select(m => m.Text)));
            Assert.Contains(ITGStandIn.Pushes, p => p.Msisdn == referrer && p.Content.Contains(code));
        }

        [Fact]
        public async Task PortInIsAppliedForWithItsCodeAndCompletesWhenTheBssDoes()
        {
            using var scope = _fixture.Scope();
            var services = scope.ServiceProvider;
            var client = await AddClient(services);
            var op = await services.GetOperatorRepository().Add(new Operator { NameEN = "Other Telecom", NameAR = "مشغل آخر" });
            string number = NewNumber();
            await services.GetOTPCodeRepository().Add(new OTPCode { PhoneNumber = "966" + number, ConfirmationCode = "4321", Type = OTPType.SMS, RetryCount = 3, AddedDate = DateTime.UtcNow });
            var portability = services.GetNumberPortabilityService();

            // A wrong OTP is refused, and the same number can still apply afterwards with the
            // right code.
            var wrongCode = await Assert.ThrowsAsync<KSAException>(() => portability.SubmitPortInApplication(new SubmitPortInApplication { CurrentMsisdn = number, OtpCode = "0000", CurrentOperatorId = op.Id }, client.Id));
            Assert.Equal(KSAExceptionCode.OTP.OtpConfirmationCodeInvalid, wrongCode.Code);
            var applied = await portability.SubmitPortInApplication(new SubmitPortInApplication { CurrentMsisdn = number, OtpCode = "4321", CurrentOperatorId = op.Id }, client.Id);
            var read = await portability.GetOrder(client.Id, ServiceLanguage.En);
            // The application reads back with the 966 prefix, the operator's name and InProgress.
            Assert.Equal((applied.Id, "966" + number, "Other Telecom", NumberPortingStatus.InProgress), (read.Id, read.MSISDN, read.CurrentOperator, read.Status));

            // The BSS reports the port done: the number becomes the client's line.
            var customer = HuaweiStandIn.Store.AddCustomer(new HuaweiCustomer { FirstName = "Nora" });
            HuaweiStandIn.Store.AddSubscriber(new HuaweiSubscriber { ServiceNumber = number, CustId = customer.CustId, MnpOrderStatus = "Completed" });
            var request = await services.GetNumberPortabilityRepository().GetLatestOrder(client.Id);
            // Checked with order id 0 and no address, since this port has no SIM order.
            await portability.CheckMNPOrderStatus(request, 0, null, ServiceLanguage.En);
            Assert.Equal((NumberPortingStatus.Completed, MNPStatus.Completed), ((await portability.GetOrder(client.Id)).Status, (await portability.GetOrder(client.Id)).MNPStatus));
            Assert.Contains(await services.GetClientMsisdnRepository().GetAll(), m => m.ClientId == client.Id && m.PhoneNumber == number);
            // A null client id is refused with NoClientId.
            Assert.Equal(KSAExceptionCode.Client.NoClientId, (await Assert.ThrowsAsync<KSAException>(() => portability.GetOrder(null))).Code);
        }
    }
}
