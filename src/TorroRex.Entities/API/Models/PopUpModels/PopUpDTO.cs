/*
 * Copies a PopUp's key, bilingual title and description and active flag, and attaches a display
 * status string the caller works out.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.PopUpModels
{
    public class PopUpDTO
    {
        public int Id { get; set; }
        public string Key { get; set; }
        public string TitleEN { get; set; }
        public string TitleAR { get; set; }
        public string DescriptionEN { get; set; }
        public string DescriptionAR { get; set; }
        public bool IsActive { get; set; }
        public string DisplayStatus { get; set; }

        /// <summary>
        /// A null popUp gives Id 0, null texts and IsActive false, while DisplayStatus still takes
        /// the given value.
        /// </summary>
        public PopUpDTO(PopUp popUp, string displayStatus)
        {
            Id = popUp?.Id ?? 0;
            Key = popUp?.Key;
            TitleEN = popUp?.TitleEN;
            TitleAR = popUp?.TitleAR;
            DescriptionEN = popUp?.DescriptionEN;
            DescriptionAR = popUp?.DescriptionAR;
            IsActive = popUp?.IsActive ?? false;
            DisplayStatus = displayStatus;
        }
    }
}
