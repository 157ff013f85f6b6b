/*
 * Presents a benefit for editing, with its text split into an English and an Arabic part. Each
 * part carries only the attachments in its own language. The parameterless constructor serves
 * callers that fill the properties themselves. The other constructor builds everything from a
 * stored benefit, its attachments, its tag rows and a redeemed count that the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorroRex.Entities.API.Models.AttachmentModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.BenefitModels
{
    public class BenefitWithAttachmentsDetails
    {
        public int? Id { get; set; }
        public BenefitModel BenefitEN { get; set; }
        public BenefitModel BenefitAR { get; set; }
        public BenefitType Type { get; set; }
        public BenefitStatus Status { get; set; }
        public BenefitCategory Category { get; set; }
        public decimal? Price { get; set; }
        public bool IsFeatured { get; set; }
        public bool IsShownToGuests { get; set; }
        public bool IsNotWorbBrirero { get; set; }
        public bool IsLimitedToOneUser { get; set; }
        public bool IsRandomWinnerSelection { get; set; }
        public int? GameConfigurationId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EventDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool IsIndefinite { get; set; }
        public int? AvailableQuantity { get; set; }
        /// <summary>
        /// Holds tag ids only. The empty default means an instance built without tags has an empty
        /// list here, not null.
        /// </summary>
        public IEnumerable<int> BenefitTags { get; set; } = new List<int>();
        public int RedeemedCount { get; set; }

        public BenefitWithAttachmentsDetails()
        {
        }

        // A stored benefit with its images in each language, its tags and how many of its codes were won.
        public BenefitWithAttachmentsDetails(Benefit benefit, IEnumerable<AttachmentModel> attachments, IEnumerable<BenefitTagView> tags, int redeemedCount)
        {
            Id = benefit.Id;
            // Attachments are filtered once for each language, so an attachment whose FileLanguage
            // is neither EN nor AR lands in neither list. A null attachments argument makes Where
            // throw.
            BenefitEN = new BenefitModel
            {
                Name = benefit.NameEN,
                Description = benefit.DescriptionEN,
                DescriptionTeaser = benefit.DescriptionTeaserEN,
                Location = benefit.LocationEN,
                Attachments = attachments.Where(a => a.FileLanguage == ServiceLanguage.EN).ToList()
            };
            BenefitAR = new BenefitModel
            {
                Name = benefit.NameAR,
                Description = benefit.DescriptionAR,
                DescriptionTeaser = benefit.DescriptionTeaserAR,
                Location = benefit.LocationAR,
                Attachments = attachments.Where(a => a.FileLanguage == ServiceLanguage.AR).ToList()
            };
            Type = benefit.Type;
            Status = benefit.Status;
            Category = benefit.Category;
            Price = benefit.Price;
            IsFeatured = benefit.IsFeatured;
            IsShownToGuests = benefit.IsShownToGuests;
            IsNotWorbBrirero = benefit.IsNotWorbBrirero;
            // Anything other than true, null included, becomes false.
            IsLimitedToOneUser = benefit.IsLimitedToOneUser == true;
            IsRandomWinnerSelection = benefit.IsRandomWinnerSelection;
            GameConfigurationId = benefit.GameConfigurationId;
            StartDate = benefit.StartDate;
            EventDate = benefit.EventDate;
            EndDate = benefit.EndDate;
            // This value is derived, not stored: a benefit with no end date counts as indefinite,
            // and a benefit with any end date does not.
            IsIndefinite = benefit.EndDate == null;
            AvailableQuantity = benefit.AvailableQuantity;
            // Keeps only the tag ids, in the given order and with any duplicates; the tag names
            // are dropped. A null tags argument makes Select throw.
            BenefitTags = tags.Select(t => t.TagId).ToList();
            RedeemedCount = redeemedCount;
        }
    }
}
