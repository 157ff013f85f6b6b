/*
 * Holds one piece of text in both English and Arabic.
 */
namespace TorroRex.Entities.API.Models.Base
{
    public class LocalizedTextDTO
    {
        public string English { get; set; }
        public string Arabic { get; set; }
    }
}
