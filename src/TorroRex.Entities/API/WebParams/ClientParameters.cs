/*
 * Client query adding an optional status and a nationality id to the shared paging fields.
 */
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.WebParams
{
    public class ClientParameters : WebParameters
    {
        public ClientStatus? Status { get; set; }
        public string NationalityId { get; set; }
    }
}
