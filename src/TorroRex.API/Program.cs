/*
 * Registers the licence, then the back end, and runs the web host.
 */
using Microsoft.AspNetCore.Builder;
using TorroRex.API;
using TorroRex.Services.Base;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddSmppLicense();
builder.Services.AddBackEnd(builder.Configuration);

var app = builder.Build();
app.Run();
