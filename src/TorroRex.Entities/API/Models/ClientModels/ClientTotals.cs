/*
 * Totals for client lists, adding nothing beyond TotalsBase.
 */
using TorroRex.Entities.API.Models.Base;

namespace TorroRex.Entities.API.Models.ClientModels
{
    public class ClientTotals : TotalsBase
    {

    }
}
