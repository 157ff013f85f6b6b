/*
 * Product reference inside a transaction reply: numeric id and name.
 */
namespace TorroRex.Entities.API.Models.DToneModels
{
    public class DToneTransactionProduct
    {
        public long id { get; set; }
        public string name { get; set; }
    }
}
