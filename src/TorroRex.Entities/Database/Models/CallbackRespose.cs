/*
 * Carries a callback's response as a single string.
 */
namespace TorroRex.Entities.Database.Models
{
    public class CallbackRespose
    {
        public string Response { get; set; }
    }
}
