/*
 * Groups the seven repositories of one unit of work with its transaction control: Begin, at
 * ReadCommitted isolation unless told otherwise, then Commit or Rollback to end it.
 */
using System.Data;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Base.Contracts
{
    public interface IUnitOfWork
    {
        ISessionTokenRepository SessionTokenRepository { get; }
        IUserRepository UserRepository { get; }
        IUserClaimRepository UserClaimRepository { get; }
        ITagRepository TagRepository { get; }
        IAttachmentRepository AttachmentRepository { get; }
        IEntertainmentRepository EntertainmentRepository { get; }
        IRedeemedBenefitRepository RedeemedBenefitRepository { get; }
        void Begin(IsolationLevel isolationLevel = IsolationLevel.ReadCommitted);
        void Commit();
        void Rollback();
    }
}
