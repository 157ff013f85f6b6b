/*
 * Customer name split into first, middle and last parts.
 */
namespace TorroRex.Entities.Database.Models.CustomerServices
{
    public class CustInfoName
    {
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
    }
}
