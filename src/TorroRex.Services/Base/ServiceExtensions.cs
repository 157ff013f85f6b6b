/*
 * Loads the Inetlab.SMPP license from a file beside the executing assembly and hands it to
 * LicenseManager, returning the service collection unchanged.
 */
using Inetlab.SMPP;
using Microsoft.Extensions.DependencyInjection;
using System.IO;
using System.Reflection;

namespace TorroRex.Services.Base
{
    public static partial class ServiceExtensions
    {
        public static IServiceCollection AddSmppLicense(this IServiceCollection services)
        {

            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // FileMode.Open throws if the license file is missing, which stops service
            // registration.
            using (FileStream _licFile = new FileStream(Path.Combine(path, "Inetlab.SMPP.license"), FileMode.Open))
            {
                LicenseManager.SetLicense(_licFile);
                return services;
            }

        }
    }
}
