using System;
using System.Linq;
using System.Reactive.Linq;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Watches the host's orders and puts the sale of each closed order into the transaction queue;
    /// the uploader's timer sends it to Tallavan.
    /// </summary>
    internal sealed class OrderStatusChangeNotifier : IDisposable
    {
        private readonly TallavanUploader uploader;
        private readonly IDisposable subscription;

        public OrderStatusChangeNotifier(TallavanUploader _uploader)
        {
            uploader = _uploader;
            subscription = PluginContext.Notifications.OrderChanged
                .Where(e => e.Entity.Status == OrderStatus.Closed)
                .Subscribe(e => QueueTransaction(e.Entity));
        }

        private void QueueTransaction(IOrder order)
        {
            var client = order.GetClientFromOrder();
            // Host payment type and order type names map onto the service's through the settings;
            // a name not listed there takes the default.
            var request = new ApiTransactionPostRequest
            {
                LocationId = uploader.LocationID.ToInt(),
                ExternalId = order.Id.ToString(),
                CustomerId = client?.CustomerId,
                PointsReservationCode = client?.PointsReservationCode,
                Basket = order.PrepareIOrderToBasket(),
                ServiceCharge = order.GetServiceChargeSum().Item2,
                OrderType = PluginHelpers.OrderTypes.FirstOrDefault(t => t.Name == order.OrderType?.Name)?.Id ?? PluginHelpers.DefaultOrderTypes,
                Payments = order.Payments.Select(p => new TransactionPayment
                {
                    PaymentMethod = PluginHelpers.PaymentMethod.FirstOrDefault(t => t.Name == p.Type.Name)?.Id ?? PluginHelpers.DefaultPaymentMethod,
                    Amount = p.Sum
                }).ToList()
            };

            PluginHelpers.QueueStorage.AddToQueue(request);
            PluginContext.Log.Info($"OrderStatusChangeNotifier :: Order #{order.Number} ({order.Id}) queued.");
        }

        public void Dispose()
        {
            subscription.Dispose();
        }
    }
}
