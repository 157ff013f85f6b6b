/*
 * Builds a named service charge line in the requested language.
 */
using System.Collections.Generic;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.SimUsageModels
{
    public class ServiceDTO
    {
        public string Name { get; set; }
        public int Category { get; set; }
        public decimal Amount { get; set; }

        public ServiceDTO(ServiceType serviceType, decimal amount, Dictionary<SettingsType, string> settings, ServiceLanguage language)
        {
            // Only English picks the English name, and every other language gets the Arabic one. A
            // null service type gives a null name and category 0.
            Name = language == ServiceLanguage.English ? serviceType?.NameEN : serviceType?.NameAR;
            Category = serviceType?.Category ?? 0;
            Amount = amount;
        }
    }
}
