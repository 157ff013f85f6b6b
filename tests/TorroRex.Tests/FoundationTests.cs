/*
 * Checks the back end's basic wiring and the measure-unit service through the shared fixture of
 * the "BackEnd" xUnit collection. The tests cover five things: registration refuses to start
 * without an SMPP licence, each non-generic registered service resolves, measure units go through
 * create, read, search, paging, update and delete, bad requests raise KSAException with the
 * expected codes, and two API-key action filters accept only their configured key. Each test opens
 * its own scope from the fixture and resolves everything from that scope's provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.API;
using TorroRex.API.Attributes;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.MeasureUnitModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using Xunit;

namespace TorroRex.Tests
{
    [Collection("BackEnd")]
    public class FoundationTests
    {
        private readonly BackEndFixture _fixture;

        public FoundationTests(BackEndFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void StartRefusesWithoutSmppLicenceAndCompositionResolvesEveryService()
        {
            // A bare ServiceCollection carries no configuration, so adding the SMPP licence must
            // throw before anything else is registered.
            Assert.ThrowsAny<Exception>(() => new ServiceCollection().AddSmppLicense());

            // Resolved from the fixture's own provider: a second one would take over Hangfire's static logger and storage.
            var services = new ServiceCollection().AddBackEnd(_fixture.Configuration);
            using var scope = _fixture.Scope();
            // Open generic definitions are skipped because GetService cannot resolve a type that
            // has no type arguments; each closed registration must resolve to a non-null instance.
            foreach (var descriptor in services.Where(d => !d.ServiceType.IsGenericTypeDefinition))
            {
                Assert.NotNull(scope.ServiceProvider.GetService(descriptor.ServiceType));
            }
        }

        [Fact]
        public async Task MeasureUnitsAreCreatedListedCountedUpdatedAndDeleted()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetMeasureUnitService();
            // Appends six hex characters of a new Guid to each code so runs against the same
            // database don't collide, e.g. "MB" becomes "MB3f9a1c".
            var codes = new[] { "MB", "GB", "MIN" }.Select(c => c + Guid.NewGuid().ToString("N").Substring(0, 6)).ToArray();
            var created = new List<MeasureUnitDTO>();
            foreach (var code in codes)
            {
                created.Add(await service.Create(new CreateMeasureUnitRequest { UnitCode = code, NameEN = "Unit " + code, NameAR = "وحدة", HuaweiUnitName = "H" + code }));
            }

            var first = await service.Get(created[0].Id);
            Assert.Equal(codes[0], first.UnitCode);
            Assert.Equal("وحدة", first.NameAR);

            // Substring(2) drops the "MB" and keeps only the random suffix, so exactly one row can
            // match the search.
            var parameters = new MeasureUnitParameters { Search = codes[0].Substring(2), Sort = "UnitCode", SortDir = "DESC", PerPage = 10 };
            var page = await service.GetAll(parameters);
            Assert.Equal(codes[0], Assert.Single(page.Items).UnitCode);

            // All three names start with "Unit ", and with Id descending, two per page and Page 1,
            // the first page is expected to hold the two newest rows, created[2] then created[1].
            var byName = new MeasureUnitParameters { Search = "Unit ", Sort = "Id", SortDir = "DESC", PerPage = 2, Page = 1 };
            Assert.Equal(new[] { created[2].Id, created[1].Id }, (await service.GetAll(byName)).Items.Select(i => i.Id));
            var totals = await service.GetTotals(byName);
            Assert.True(totals.Count >= 3);
            // PageCount is the count divided by the page size of 2, rounded up: 3 rows give 2
            // pages and 5 rows give 3.
            Assert.Equal((totals.Count + 1) / 2, totals.PageCount);

            await service.Update(new UpdateMeasureUnitRequest { Id = created[1].Id, UnitCode = "SMS", NameEN = "Message", NameAR = "رسالة", HuaweiUnitName = "HSMS" });
            var updated = await service.Get(created[1].Id);
            Assert.Equal(("SMS", "Message", "HSMS"), (updated.UnitCode, updated.NameEN, updated.HuaweiUnitName));

            // After the delete, Get must raise MeasureUnitNotFound rather than return null.
            await service.Delete(created[2].Id);
            var missing = await Assert.ThrowsAsync<KSAException>(() => service.Get(created[2].Id));
            Assert.Equal(KSAExceptionCode.MeasureUnit.MeasureUnitNotFound, missing.Code);
        }

        [Fact]
        public async Task InvalidMeasureUnitRequestsAreRefused()
        {
            using var scope = _fixture.Scope();
            var service = scope.ServiceProvider.GetMeasureUnitService();

            // A null request is refused with InvalidRequest before any lookup, while an id of -1
            // passes that check and fails on the lookup with MeasureUnitNotFound.
            Assert.Equal(KSAExceptionCode.General.InvalidRequest, (await Assert.ThrowsAsync<KSAException>(() => service.Create(null))).Code);
            Assert.Equal(KSAExceptionCode.General.InvalidRequest, (await Assert.ThrowsAsync<KSAException>(() => service.Update(null))).Code);
            Assert.Equal(KSAExceptionCode.MeasureUnit.MeasureUnitNotFound, (await Assert.ThrowsAsync<KSAException>(() => service.Update(new UpdateMeasureUnitRequest { Id = -1 }))).Code);
            Assert.Equal(KSAExceptionCode.MeasureUnit.MeasureUnitNotFound, (await Assert.ThrowsAsync<KSAException>(() => service.Delete(-1))).Code);
        }

        /// <summary>
        /// Runs once per filter; both filters are expected to report the Adjust key codes when a
        /// key is wrong or missing.
        /// </summary>
        [Theory]
        [InlineData(typeof(AdjustEventKeyAttribute), "AdjustApiKey", "local-adjust-api-key")]
        [InlineData(typeof(PortalEventKeyAttribute), "PortalApiKey", "local-portal-api-key")]
        public void ApiKeyFiltersPassTheRightKeyAndRefuseOthers(Type filter, string header, string key)
        {
            using var scope = _fixture.Scope();
            // The attribute is resolved from the container, so it gets the configured key that it
            // compares against.
            var attribute = (ActionFilterAttribute)scope.ServiceProvider.GetRequiredService(filter);

            // The exact configured key must pass without throwing; appending "x" must fail as
            // invalid.
            attribute.OnActionExecuting(Context(header, key));
            Assert.Equal(KSAExceptionCode.AdjustEventApiKeyInvalid, Assert.Throws<KSAException>(() => attribute.OnActionExecuting(Context(header, key + "x"))).Code);
            // Without a header name no header is set, which must be reported as missing rather
            // than invalid.
            Assert.Equal(KSAExceptionCode.AdjustEventApiKeyMissing, Assert.Throws<KSAException>(() => attribute.OnActionExecuting(Context(null, null))).Code);
        }

        /// <summary>
        /// Builds the smallest ActionExecutingContext the filters need: a DefaultHttpContext with
        /// at most one request header, empty route data, no filters, no action arguments and a null
        /// controller.
        /// </summary>
        private static ActionExecutingContext Context(string header, string key)
        {
            var http = new DefaultHttpContext();
            if (header != null)
            {
                http.Request.Headers[header] = key;
            }
            var action = new ActionContext(http, new RouteData(), new ActionDescriptor());
            return new ActionExecutingContext(action, new List<IFilterMetadata>(), new Dictionary<string, object>(), null);
        }
    }
}
