/*
 * Base for the Semati request models, each of which carries an API key.
 */
namespace TorroRex.Entities.Database.Models.Semati
{
    public class BaseSematiRequest
    {
        public string ApiKey { get; set; }
    }
}
