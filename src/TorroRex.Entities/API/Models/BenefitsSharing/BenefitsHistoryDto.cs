/*
 * Represents one row of the benefit-sharing history in the shape returned by the API.
 */
using System;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.BenefitsSharing
{
    public class BenefitsHistoryDto
    {
        public string PhoneNumber { get; set; }
        public string NickName { get; set; }
        public int BenefitType { get; set; }
        public int SharedCount { get; set; }
        public string Date { get; set; }

        public BenefitsHistoryDto(SharedBenefitsHistory history, ServiceLanguage language)
        {
            PhoneNumber = history.PhoneNumber;
            NickName = history.NickName;
            // The history type is sent as its numeric enum value.
            BenefitType = (int)history.Type;
            SharedCount = history.SharedCount;
            // Formats the date as year-month-day with the invariant culture, so the text does not
            // change with the server's culture and it sorts correctly as a string.
            Date = history.AddedDate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
