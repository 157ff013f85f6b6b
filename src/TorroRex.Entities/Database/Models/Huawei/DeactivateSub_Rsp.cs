/*
 * Outer envelope holding a single DeactivateSubRspMsg.
 */
namespace TorroRex.Entities.Database.Models.Huawei
{
    public class DeactivateSub_Rsp
    {
        public DeactivateSubRspMsg DeactivateSubRspMsg { get; set; }
    }
}
