/*
 * Turns a benefit into an offer card for mobile in one language. Its tag ids are pulled from a tag
 * list that may cover many benefits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorroRex.Entities.API.Models.AttachmentModels;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.BenefitModels.Mobile
{
    public class BenefitOfferMobile
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string DescriptionTeaser { get; set; }
        public BenefitType Type { get; set; }
        public BenefitCategory Category { get; set; }
        public DateTime? EndDate { get; set; }
        public IEnumerable<int> Tags { get; set; }
        public IEnumerable<AttachmentMobileView> TeaserImages { get; set; }

        public BenefitOfferMobile(BenefitMobileView benefit, ServiceLanguage language, IEnumerable<BenefitTagView> benefitTags)
        {
            // Only Arabic selects the Arabic text; every other language falls back to English.
            bool arabic = language == ServiceLanguage.Arabic;
            Id = benefit.Id;
            Name = arabic ? benefit.NameAR : benefit.NameEN;
            DescriptionTeaser = arabic ? benefit.DescriptionTeaserAR : benefit.DescriptionTeaserEN;
            Type = benefit.Type;
            Category = benefit.Category;
            EndDate = benefit.EndDate;
            // Filters by benefit id, so the caller can pass tag rows for many benefits at once. A
            // benefit with no matching rows gets an empty list, not null.
            Tags = benefitTags.Where(t => t.BenefitId == benefit.Id).Select(t => t.TagId).ToList();
            TeaserImages = benefit.TeaserImages;
        }
    }
}
