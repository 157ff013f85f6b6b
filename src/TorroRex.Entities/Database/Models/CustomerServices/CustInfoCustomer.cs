/*
 * Customer returned by a customer-info query: a long id, status, nationality, an identity
 * Certificate and a Name.
 */
namespace TorroRex.Entities.Database.Models.CustomerServices
{
    public class CustInfoCustomer
    {
        public long CustId { get; set; }
        public string Status { get; set; }
        public string Nationality { get; set; }
        public CustInfoCertificate Certificate { get; set; }
        public CustInfoName Name { get; set; }
    }
}
