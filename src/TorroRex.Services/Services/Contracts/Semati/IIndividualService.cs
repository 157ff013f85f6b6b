using TorroRex.Entities.Enums;

namespace TorroRex.Services.Services.Contracts.Semati
{
    public interface IIndividualService
    {
        IndividualServiceMsisdnType GetMsisdnType(string msisdn);
    }
}
