/*
 * Builds the detail view of a benefit for mobile in a single language. The constructor picks
 * Arabic text when Arabic is asked for and English otherwise, and it leaves Images empty.
 * AssignAttachments must be called afterwards to fill the images from stored attachments in a
 * given language. Clone makes a shallow copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorroRex.Entities.API.Models.AttachmentModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.BenefitModels.Mobile
{
    public class BenefitDetailsMobile : ICloneable
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public BenefitType Type { get; set; }
        public BenefitCategory Category { get; set; }
        public decimal? Price { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EventDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int QuantityRemaining { get; set; }
        public IEnumerable<AttachmentMobileView> Images { get; set; } = new List<AttachmentMobileView>();

        public BenefitDetailsMobile(BenefitMobileView benefit, ServiceLanguage language)
        {
            bool arabic = language == ServiceLanguage.Arabic;
            Id = benefit.Id;
            Name = arabic ? benefit.NameAR : benefit.NameEN;
            Description = arabic ? benefit.DescriptionAR : benefit.DescriptionEN;
            Location = arabic ? benefit.LocationAR : benefit.LocationEN;
            Type = benefit.Type;
            Category = benefit.Category;
            Price = benefit.Price;
            StartDate = benefit.StartDate;
            EventDate = benefit.EventDate;
            EndDate = benefit.EndDate;
            QuantityRemaining = benefit.QuantityRemaining;
        }

        public void AssignAttachments(IEnumerable<Attachment> attachments, ServiceLanguage language)
        {
            // Replaces Images with a new list instead of changing the old one, so a clone made
            // earlier keeps its own images. Attachments in any other language are skipped.
            Images = attachments.Where(a => a.FileLanguage == language).Select(a => new AttachmentMobileView(new AttachmentModel(a))).ToList();
        }

        public object Clone()
        {
            // Makes a shallow copy: strings and values are copied, but both objects share the same
            // Images collection until AssignAttachments gives one of them a new list.
            return MemberwiseClone();
        }
    }
}
