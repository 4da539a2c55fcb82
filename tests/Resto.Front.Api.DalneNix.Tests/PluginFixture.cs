using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Resto.Front.Api.DalneNix.Properties;
using Resto.Front.Api.StandIn;
using TallavanServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Resto.Front.Api.DalneNix.Tests
{
    /// <summary>
    /// One start for all tests, behind the host's licence check: the loyalty service stand-in on a
    /// free local port, the plug-in's settings pointed at it, the stand-in host with a small menu,
    /// and the plug-in constructed as the host does once the licence holds. Its constructor ends in
    /// WPF, which does not run here; what it registered before stays in place.
    /// </summary>
    public sealed class PluginFixture : IDisposable
    {
        public LoyaltyServer Server { get; } = new LoyaltyServer();
        public StandInHost Host { get; }
        public TallavanLoyalty Plugin { get; }
        public Exception StartFailure { get; }
        public StandInProduct Burger { get; }
        public StandInProduct Cola { get; }
        public StandInProduct Cheese { get; }
        private int orderNumber;

        public PluginFixture()
        {
            Server.Start();
            Settings.Default["EndPoint"] = Server.BaseUrl;
            Settings.Default["TriedCount"] = 1;
            Settings.Default["TriedCountTimeout"] = 0;

            Host = new StandInHost(Path.Combine(Path.GetTempPath(), "tallavan-tests-" + Guid.NewGuid().ToString("N")));
            var food = Host.AddProductGroup("Food", "1");
            var drinks = Host.AddProductGroup("Drinks", "2", food);
            Burger = Host.AddProduct("Burger", "B1", 10m, food);
            Cola = Host.AddProduct("Cola", "C1", 2.5m, drinks);
            Host.AddProduct("Lemonade", "L1", 4m, drinks, MenuPlacement.OtherTerminal);
            Cheese = Host.AddProduct("Cheese", "M1", 1m, null, MenuPlacement.NotInMenu);

            // The instance is kept although its constructor throws, so the tests can reach what
            // it created.
            Plugin = (TallavanLoyalty)FormatterServices.GetUninitializedObject(typeof(TallavanLoyalty));
            try
            {
                typeof(TallavanLoyalty).GetConstructor(Type.EmptyTypes).Invoke(Plugin, null);
            }
            catch (TargetInvocationException e)
            {
                StartFailure = e.InnerException;
            }
        }

        public TallavanUploader Uploader => Field<TallavanUploader>("uploader");

        public T Field<T>(string name) =>
            (T)typeof(TallavanLoyalty).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Plugin);

        /// <summary>
        /// Lets the uploader's token run out, so that its next call logs in first.
        /// </summary>
        public void ExpireToken() =>
            typeof(TallavanUploader).GetField("TokenExpires", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Uploader, DateTime.MinValue);

        /// <summary>
        /// One pass of the uploader's queue sender, as its timer runs it.
        /// </summary>
        public void SendQueue() =>
            typeof(TallavanUploader).GetMethod("SendToTallavanQueue", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Uploader, new object[] { null });

        /// <summary>
        /// Runs the action while the loyalty service cannot be reached, then starts it again on its port.
        /// </summary>
        public void WhileServiceIsDown(Action action)
        {
            var port = Server.Port;
            Server.Stop();
            try
            {
                action();
            }
            finally
            {
                Server.Start(port);
            }
        }

        /// <summary>
        /// A new order: a burger with two cheese and a cola, 14.50.
        /// </summary>
        public StandInOrder NewOrder(string orderType = null)
        {
            var order = Host.CreateOrder(++orderNumber, null, orderType);
            Host.AddProductItem(order, Burger, 1, (Cheese, 2));
            Host.AddProductItem(order, Cola, 1);
            return order;
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    [CollectionDefinition("plugin")]
    public class PluginCollection : ICollectionFixture<PluginFixture>
    {
    }
}
