namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface IPromissoryNoteRepository
    {
    }
}
