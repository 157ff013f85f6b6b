/*
 * Copies the id, both titles, active flag and added date of an Offer into a flat row for list
 * views, leaving out description, content and image fields.
 */
using System;
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.OfferModels.Models
{
    public class OfferGridModel
    {
        public int Id { get; set; }
        public string TitleEN { get; set; }
        public string TitleAR { get; set; }
        public bool ActiveStatus { get; set; }
        public DateTime AddedDate { get; set; }

        public OfferGridModel(Offer offer)
        {
            Id = offer.Id;
            TitleEN = offer.TitleEN;
            TitleAR = offer.TitleAR;
            ActiveStatus = offer.ActiveStatus;
            AddedDate = offer.AddedDate;
        }
    }
}
