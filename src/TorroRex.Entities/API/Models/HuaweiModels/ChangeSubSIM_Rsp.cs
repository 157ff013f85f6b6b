/*
 * Wrapper that holds the SIM change response message under its own name.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class ChangeSubSIM_Rsp
    {
        public ChangeSubSIMRspMsg ChangeSubSIMRspMsg { get; set; }
    }
}
