using System;
using System.Data;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using TorroRex.Repositories.Repositories.Plans;

namespace TorroRex.Repositories.Base
{
    // Repositories reached through one unit share its data store, so its connection and transaction.
    public class UnitOfWork : IUnitOfWork, IDisposable
    {
        private readonly DataStore _dataStore;

        public UnitOfWork(IDbConnectionFactory connectionFactory)
        {
            _dataStore = new DataStore(connectionFactory);
        }

        public ISessionTokenRepository SessionTokenRepository => new SessionTokenRepository(_dataStore);
        public IUserRepository UserRepository => new UserRepository(_dataStore);
        public IUserClaimRepository UserClaimRepository => new UserClaimRepository(_dataStore);
        public IPlanTagRepository PlanTagRepository => new PlanTagRepository(_dataStore);
        public IPlanCategoryTagRepository PlanCategoryTagRepository => new PlanCategoryTagRepository(_dataStore);
        public ISecondaryPlanRepository SecondaryPlanRepository => new SecondaryPlanRepository(_dataStore);
        public IAssignedSecondaryPlanTagRepository AssignedSecondaryPlanRepository => new AssignedSecondaryPlanTagRepository(_dataStore);
        public IHeroPackageRepository HeroPackageRepository => new HeroPackageRepository(_dataStore);
        public ITagRepository TagRepository => new TagRepository(_dataStore);
        public IAttachmentRepository AttachmentRepository => new AttachmentRepository(_dataStore);
        public IEntertainmentRepository EntertainmentRepository => new EntertainmentRepository(_dataStore);
        public IRedeemedBenefitRepository RedeemedBenefitRepository => new RedeemedBenefitRepository(_dataStore);

        public void Begin(IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
        {
            _dataStore.BeginTransaction(isolationLevel);
        }

        public void Commit()
        {
            _dataStore.Commit();
        }

        public void Rollback()
        {
            _dataStore.Rollback();
        }

        public void Dispose()
        {
            _dataStore.Dispose();
        }

        public IClientAddressRepository ClientAddressRepository => new ClientAddressRepository(_dataStore);

        public IClientInterestRepository ClientInterestRepository => new ClientInterestRepository(_dataStore);

        public IInterestRepository InterestRepository => new InterestRepository(_dataStore);

        public void Begin()
        {
            Begin(IsolationLevel.ReadCommitted);
        }

        public ICarouselEntityRepository CarouselEntityRepository => new CarouselEntityRepository(_dataStore);

        public ITransactionHistoryRepository TransactionHistoryRepository => new TransactionHistoryRepository(_dataStore);

        public IItemPurchasedRepository ItemPurchasedRepository => new ItemPurchasedRepository(_dataStore);

        public IOtoOrderRepository OrderRepository => new OtoOrderRepository(_dataStore);

        public IClientRepository ClientRepository => new ClientRepository(_dataStore);
    }
}
