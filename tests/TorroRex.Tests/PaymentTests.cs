using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.RechargeDenominationModels.Requests;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using Xunit;

namespace TorroRex.Tests
{
    [Collection("BackEnd")]
    public class PaymentTests
    {
        private readonly BackEndFixture _fixture;

        public PaymentTests(BackEndFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public async Task RechargeDenominationsAreManagedAndTheMobileListFollowsChanges()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetRechargeDenominationService();
            var before = (await service.GetAll(ServiceLanguage.English)).Items.Count();
            var large = await service.Create(new CreateRechargeDenominationRequest { Denomination = 100.456m, ValidityEN = "30 days", ValidityAR = "30 يوم" });
            var small = await service.Create(new CreateRechargeDenominationRequest { Denomination = 10m, ValidityEN = "7 days", ValidityAR = "7 أيام" });
            Assert.Equal(100.46m, (await service.Get(large.Id)).Denomination);

            var arabic = (await service.GetAll(ServiceLanguage.Arabic)).Items.ToList();
            Assert.Equal(before + 2, arabic.Count);
            Assert.True(arabic.FindIndex(d => d.Id == small.Id) < arabic.FindIndex(d => d.Id == large.Id));
            Assert.Equal("7 أيام", arabic.Single(d => d.Id == small.Id).Validity);

            await service.Update(new UpdateRechargeDenominationRequest { Id = small.Id, Denomination = 15m, ValidityEN = "10 days", ValidityAR = "10 أيام" });
            Assert.Equal("10 days", (await service.GetAll(ServiceLanguage.English)).Items.Single(d => d.Id == small.Id).Validity);

            var admin = await service.GetAll(new RechargeDenominationParameters { Denomination = 15m });
            Assert.Contains(admin.Items, d => d.Id == small.Id);
            var totals = await service.GetRechargeDenominationTotals(new RechargeDenominationParameters { PerPage = 1 });
            Assert.Equal((before + 2, before + 2), (totals.Count, totals.PageCount));

            await service.Delete(large.Id);
            var missing = await Assert.ThrowsAsync<KSAException>(() => service.Get(large.Id));
            Assert.Equal(KSAExceptionCode.RechargeDenomination.DenominationNotFound, missing.Code);
        }

        [Fact]
        public async Task RechargeDenominationErrorsAreReported()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetRechargeDenominationService();
            Assert.Equal(KSAExceptionCode.General.NullModel, (await Assert.ThrowsAsync<KSAException>(() => service.Create(null))).Code);
            Assert.Equal(KSAExceptionCode.RechargeDenomination.InvalidSearchParams, (await Assert.ThrowsAsync<KSAException>(() => service.GetAll((RechargeDenominationParameters)null))).Code);
            Assert.Equal(KSAExceptionCode.RechargeDenomination.DenominationNotFound,
                (await Assert.ThrowsAsync<KSAException>(() => service.Update(new UpdateRechargeDenominationRequest { Id = -1 }))).Code);
        }

        [Fact]
        public async Task TransferDenominationsComeSortedWithTheTransferFees()
        {
            using var scope = _fixture.Scope();
            var repository = scope.ServiceProvider.GetRequiredService<ITransferDenominationRepository>();
            var fifty = await repository.Add(new TransferDenomination { Denomination = 50m });
            var five = await repository.Add(new TransferDenomination { Denomination = 5m });

            var response = await scope.ServiceProvider.GetTransferDenominationService().GetAll();

            Assert.Equal(_fixture.Configuration.GetValue<decimal>("BalanceTransfer:TransferFees"), response.TransferFees);
            var ids = response.Denominations.Select(d => d.Id).ToList();
            Assert.True(ids.IndexOf(five.Id) < ids.IndexOf(fifty.Id));
            Assert.Equal(response.Denominations.OrderBy(d => d.Denomination).Select(d => d.Id), ids);
        }

        [Fact]
        public async Task RefundRequestsAreListedPerClaimCountedAndApproved()
        {
            using var scope = _fixture.Scope();
            var provider = scope.ServiceProvider;
            var repository = provider.GetRequiredService<IRefundRequestRepository>();
            var clientId = new Random().Next(100000, 900000);
            var valid = await repository.Add(new RefundRequest { ClientId = clientId, Msisdn = "966500000001", Amount = 20m, IsValid = true, AddedDate = DateTime.UtcNow });
            var invalid = await repository.Add(new RefundRequest { ClientId = clientId, Msisdn = "966500000002", Amount = 30m, IsValid = false, AddedDate = DateTime.UtcNow });
            var caseManager = clientId + 1;
            var viewer = clientId + 2;
            await provider.GetRequiredService<IUserClaimRepository>().Add(UserClaim.NewActiveClaim(caseManager, AdminClaimType.CaseManagement));
            await provider.GetRequiredService<IUserClaimRepository>().Add(UserClaim.NewActiveClaim(viewer, AdminClaimType.AdminView));
            var service = provider.GetRefundRequestService();
            var filter = new RefundRequestParameters { ClientId = clientId };

            Assert.Equal(new[] { valid.Id }, (await service.GetAll(filter, caseManager)).Select(r => r.Id));
            Assert.Equal(new[] { invalid.Id, valid.Id }, (await service.GetAll(filter, viewer)).Select(r => r.Id));
            Assert.Equal(2, (await service.GetTotals(filter)).Count);

            await service.UpdateStatus(invalid.Id, true, viewer);
            var stored = await repository.Find(invalid.Id);
            Assert.Equal((true, viewer), (stored.IsApproved.Value, stored.ModifiedBy.Value));
            Assert.Equal(KSAExceptionCode.RefundRequest.RefundRequest01, (await Assert.ThrowsAsync<KSAException>(() => service.UpdateStatus(-1, true, viewer))).Code);
        }
    }
}
