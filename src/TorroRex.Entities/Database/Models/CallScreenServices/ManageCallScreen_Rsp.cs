/*
 * Outer wrapper whose single property holds the manage call screen response message.
 */
namespace TorroRex.Entities.Database.Models.CallScreenServices
{
    public class ManageCallScreen_Rsp
    {
        public ManageCallScreenRspMsg ManageCallScreenRspMsg { get; set; }
    }
}
