/*
 * Starts activation for an order by giving its id, the number, a list of ICCIDs and the action
 * type.
 */
using System.Collections.Generic;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.SematiModels
{
    public class InitiateActivationRequestModel
    {
        public int OrderId { get; set; }
        public string MSISDN { get; set; }
        public List<string> ICCID { get; set; }
        public ActivationActionType ActionType { get; set; }
    }
}
