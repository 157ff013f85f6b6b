/*
 * History query by nickname and client id. ClientId is not nullable, so it defaults to 0.
 */
using TorroRex.Entities.API.WebParams.Base;

namespace TorroRex.Entities.API.WebParams
{
    public class SharedBenefitsHistoryParameters : WebParameters
    {
        public string NickName { get; set; }
        public int ClientId { get; set; }
    }
}
