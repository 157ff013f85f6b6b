/*
 * Runs the repositories' SQL through Dapper and holds at most one open transaction, together with
 * the connection it lives on. BeginTransaction opens that connection on first use and starts the
 * transaction. Commit or Rollback ends the transaction but keeps the connection for the next one.
 * Dispose rolls back anything still open and then closes the connection. A single-slot semaphore
 * orders transaction start, transaction end and transactional commands against one another.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Repositories.Base
{
    // Runs Dapper commands. Outside a transaction each command takes its own pooled connection;
    // inside one, every command shares the transaction's connection, one command at a time.
    public class DataStore : IDataStore, IDisposable
    {
        private readonly IDbConnectionFactory _connectionFactory;
        /// <summary>
        /// With a count of 1 it works as a mutex, so transactional commands never overlap with each
        /// other or with starting or ending the transaction on the shared connection.
        /// </summary>
        private readonly SemaphoreSlim _lock = new SemaphoreSlim(1, 1);
        private DbConnection _connection;
        private DbTransaction _transaction;

        public DataStore(IDbConnectionFactory connectionFactory)
        {
            _connectionFactory = connectionFactory;
        }

        public void BeginTransaction(IsolationLevel isolationLevel)
        {
            _lock.Wait();
            try
            {
                // The connection is created once and reused by later transactions; the wait for it
                // to open blocks, since this method is synchronous.
                _connection ??= _connectionFactory.CreateOpenConnection().GetAwaiter().GetResult();
                _transaction = _connection.BeginTransaction(isolationLevel);
            }
            finally
            {
                _lock.Release();
            }
        }

        public void Commit()
        {
            EndTransaction(t => t.Commit());
        }

        public void Rollback()
        {
            EndTransaction(t => t.Rollback());
        }

        private void EndTransaction(Action<DbTransaction> end)
        {
            _lock.Wait();
            try
            {
                // With no open transaction, Commit and Rollback do nothing, which lets Dispose
                // roll back unconditionally.
                if (_transaction == null)
                {
                    return;
                }
                end(_transaction);
                _transaction.Dispose();
                // Once the field is cleared, later commands go back to their own pooled
                // connections while the kept connection stays open.
                _transaction = null;
            }
            finally
            {
                _lock.Release();
            }
        }

        public Task<IEnumerable<T>> Query<T>(string sql, object param = null)
        {
            return Run((c, t) => c.QueryAsync<T>(sql, param, t));
        }

        public Task<T> QueryFirstOrDefault<T>(string sql, object param = null)
        {
            return Run((c, t) => c.QueryFirstOrDefaultAsync<T>(sql, param, t));
        }

        public Task<T> ExecuteScalar<T>(string sql, object param = null)
        {
            return Run((c, t) => c.ExecuteScalarAsync<T>(sql, param, t));
        }

        public Task<int> Execute(string sql, object param = null)
        {
            return Run((c, t) => c.ExecuteAsync(sql, param, t));
        }

        private async Task<TResult> Run<TResult>(Func<DbConnection, DbTransaction, Task<TResult>> command)
        {
            if (_transaction == null)
            {
                // Outside a transaction the connection lives only for this one command; Dapper's
                // default buffering reads every row before the connection is disposed.
                using var connection = await _connectionFactory.CreateOpenConnection();
                return await command(connection, null);
            }

            await _lock.WaitAsync();
            try
            {
                return await command(_connection, _transaction);
            }
            finally
            {
                _lock.Release();
            }
        }

        public void Dispose()
        {
            // Rolls back before closing, so an uncommitted transaction is undone rather than left
            // to the connection.
            Rollback();
            _connection?.Dispose();
            _connection = null;
        }
    }
}
