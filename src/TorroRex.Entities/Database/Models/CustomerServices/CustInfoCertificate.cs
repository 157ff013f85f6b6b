/*
 * Customer identity document, made of a numeric type and a number string.
 */
namespace TorroRex.Entities.Database.Models.CustomerServices
{
    public class CustInfoCertificate
    {
        public int IdType { get; set; }
        public string IdNum { get; set; }
    }
}
