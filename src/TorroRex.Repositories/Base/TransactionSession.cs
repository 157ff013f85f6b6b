/*
 * Wraps a UnitOfWork built from the registered connection factory and disposes it with the
 * session; construction throws if no factory is registered.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Base
{
    public class TransactionSession : IDisposable
    {
        public UnitOfWork UnitOfWork { get; }

        public TransactionSession(IServiceProvider services)
        {
            UnitOfWork = new UnitOfWork(services.GetRequiredService<IDbConnectionFactory>());
        }

        public void Dispose()
        {
            UnitOfWork.Dispose();
        }
    }
}
