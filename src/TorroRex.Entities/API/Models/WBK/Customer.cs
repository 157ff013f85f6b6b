/*
 * Customer email, name and phone, with lower-case property names.
 */
namespace TorroRex.Entities.API.Models.WBK
{
    public class Customer
    {
        public string email { get; set; }
        public string name { get; set; }
        public string phone { get; set; }
    }
}
