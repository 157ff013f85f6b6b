namespace TorroRex.Services.Services.Contracts.Semati
{
    public interface IIndividualService
    {
    }
}
