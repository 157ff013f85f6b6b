/*
 * One offer with id, name, description, category and a decimal price, all under lowercase property
 * names.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.ITGModels
{
    public class ITGOffer
    {
        public string offerId { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public decimal price { get; set; }
        public string category { get; set; }
    }
}
