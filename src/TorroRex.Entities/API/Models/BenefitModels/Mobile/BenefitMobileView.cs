/*
 * Holds a benefit with its text in both languages, so that each mobile model built from it can
 * pick one language later.
 */
using System;
using System.Collections.Generic;
using TorroRex.Entities.API.Models.AttachmentModels;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.BenefitModels.Mobile
{
    // A benefit as the mobile lists and details read it, with how many of its codes are still free.
    public class BenefitMobileView
    {
        /// <summary>
        /// Each text field is kept in both languages. BenefitDetailsMobile, BenefitFeaturedMobile
        /// and BenefitOfferMobile each copy only the version for the requested language.
        /// </summary>
        public int Id { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public string DescriptionEN { get; set; }
        public string DescriptionAR { get; set; }
        public string DescriptionTeaserEN { get; set; }
        public string DescriptionTeaserAR { get; set; }
        public string LocationEN { get; set; }
        public string LocationAR { get; set; }
        public BenefitType Type { get; set; }
        public BenefitCategory Category { get; set; }
        public decimal? Price { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EventDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool IsNotWorbBrirero { get; set; }
        public bool IsShownToGuests { get; set; }
        /// <summary>
        /// BenefitDetailsMobile copies this value as it is.
        /// </summary>
        public int QuantityRemaining { get; set; }
        /// <summary>
        /// Starts as an empty list, so the models that copy this reference see null only if it was
        /// explicitly set to null.
        /// </summary>
        public IEnumerable<AttachmentMobileView> TeaserImages { get; set; } = new List<AttachmentMobileView>();
    }
}
