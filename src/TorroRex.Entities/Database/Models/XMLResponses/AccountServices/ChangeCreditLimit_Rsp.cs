/*
 * Envelope holding the credit-limit change response message.
 */
namespace TorroRex.Entities.Database.Models.XMLResponses.AccountServices
{
    public class ChangeCreditLimit_Rsp
    {
        public ChangeCreditLimitRspMsg ChangeCreditLimitRspMsg { get; set; }
    }
}
