/*
 * Editable fields of an entertainment item: bilingual text, price, subscribe URL, active flag and
 * image ids for three image slots per language; EntertainmentDTO extends it.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models
{
    public class EntertainmentRequest
    {
        public int Id { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public decimal Price { get; set; }
        public string ValidityPeriodAR { get; set; }
        public string ValidityPeriodEN { get; set; }
        public string DetailsAR { get; set; }
        public string DetailsEN { get; set; }
        public string SubscribeURL { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Image ids are plain ints, so an unset id reads as 0.
        /// </summary>
        public int ImageIdAr { get; set; }
        public int ImageIdEn { get; set; }
        public int DetailsImageIdAr { get; set; }
        public int DetailsImageIdEn { get; set; }
        public int HomeImageIdAr { get; set; }
        public int HomeImageIdEn { get; set; }
        public EntertainmentType Type { get; set; }
    }
}
