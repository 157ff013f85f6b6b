/*
 * Declares an asynchronous contract for managing links between a parent and a junior number.
 * Shared free-unit benefits, group numbers and payment relations each return a string result,
 * while the two subscription calls take no arguments and return no value.
 */
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IBlueHuaweiService
    {
        Task<string> AddOrModifySharedBenifits(string Parentmsisdn, string jouniorMsisdn, string freeUnitOfferId, string freeUnitType, string measureUnit);
        Task<string> DeleteSharedBenifits(string msisdn, string desMsisdn, string freeUnitType);
        Task<string> AddFNFNum(string parentMsisdn, string jouniorMsisdn, BlueGroupOperationType operationType);
        Task<string> ManagePaymentRelation(string parentMsisdn, string jouniorMsisdn, BluePaymentRelationOperationType actionType);
        Task SubscribeToJunior();
        Task UnSubscribeFromJunior();
    }
}
