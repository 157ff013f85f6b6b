// Stand-ins for the outside HTTP systems the back end calls: one minimal-API file per system, all served by one
// ASP.NET Core app on loopback (http://127.0.0.1:5090 by default, as appsettings.json of the program expects).
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace TorroRex.StandIns
{
    public static class StandInApp
    {
        public static WebApplication Build(string url)
        {
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls(url);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            // Each system's file maps its endpoints here.
            app.MapSemati();
            app.MapITG();
            app.MapDing();
            app.MapAdjust();
            app.MapAbsher();
            app.MapWBK();
            app.MapT2();
            app.MapDTone();
            app.MapPrireno();
            app.MapHuawei();
            app.MapVideoAPI();
            app.MapHyperPay();
            app.MapPayfort();
            app.MapHuaweiTroubleTickets();
            app.MapEtisal();
            app.MapTCC();
            app.MapOTO();
            app.MapSalesApp();
            return app;
        }

        // Starts the stand-ins on the given address (port 0: a free one) and answers the base address they listen on.
        public static (WebApplication App, string BaseUrl) Start(string url = "http://127.0.0.1:0")
        {
            var app = Build(url);
            app.StartAsync().GetAwaiter().GetResult();
            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return (app, address.TrimEnd('/'));
        }

        public static void Main(string[] args)
        {
            SmscStandIn.Start(2775);
            Build(args.FirstOrDefault() ?? "http://127.0.0.1:5090").Run();
        }
    }
}
