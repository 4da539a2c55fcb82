using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNix.Sql
{
    /// <summary>
    /// Transactions waiting to be sent to Tallavan, in Queue.sdf. Filled by the order notifier and
    /// drained by the uploader's timer, so every call takes the lock.
    /// </summary>
    public class QueueContext : DataContext
    {
        private readonly object lockQueue = new object();

        public Table<Queue> Queue => GetTable<Queue>();

        public QueueContext(SqlCeConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Opens the database in the plug-in's storage folder, creating it when missing.
        /// </summary>
        public static void CreateDB()
        {
            var path = Path.Combine(SQLCompact.SQL40.EnsureStoragePath(PluginContext.Integration.GetDataStorageDirectoryPath()), "Queue.sdf");
            var context = new QueueContext(new SqlCeConnection("Data Source=" + path));
            if (!context.DatabaseExists())
            {
                context.CreateDatabase();
            }
            PluginHelpers.QueueStorage = context;
        }

        public void AddToQueue(ApiTransactionPostRequest request)
        {
            lock (lockQueue)
            {
                Queue.InsertOnSubmit(new Queue
                {
                    Id = Guid.NewGuid(),
                    Data = new Binary(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request))),
                    DateTime = DateTime.Now
                });
                SubmitChanges();
            }
        }

        public bool OperationsExist()
        {
            lock (lockQueue)
            {
                return Queue.Any();
            }
        }

        public List<Queue> GetQueue()
        {
            lock (lockQueue)
            {
                return Queue.OrderBy(q => q.DateTime).ToList();
            }
        }

        public void DeleteFromQueue(Queue item)
        {
            lock (lockQueue)
            {
                Queue.DeleteOnSubmit(item);
                SubmitChanges();
            }
        }
    }
}
