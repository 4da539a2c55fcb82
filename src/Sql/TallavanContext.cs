/*
 * Keeps per-order loyalty state in a SQL Server Compact file through LINQ to SQL: the members
 * attached to an order, the vouchers added to it, and gift cards with their balances. CreateDB
 * opens or creates the file and publishes a single shared instance through
 * PluginHelpers.TallavanStorage, so it must run before any other method is reached through that
 * field. Each write method ends with SubmitChanges, so each call is saved on its own. Queries
 * filter by order id, except CheckVoucherExist and UpdateVoucher, which look across all orders.
 * Unlike QueueContext, no lock is taken here.
 */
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
    /// Per-order loyalty state: members, vouchers and gift cards, in Tallavan.sdf.
    /// </summary>
    public class TallavanContext : DataContext
    {
        public Table<Clients> Clients => GetTable<Clients>();
        public Table<Vouchers> Vouchers => GetTable<Vouchers>();
        public Table<GiftCards> GiftCards => GetTable<GiftCards>();

        public TallavanContext(SqlCeConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Opens the database in the plug-in's storage folder, creating it when missing.
        /// </summary>
        public static void CreateDB()
        {
            var path = Path.Combine(SQLCompact.SQL40.EnsureStoragePath(PluginContext.Integration.GetDataStorageDirectoryPath()), "Tallavan.sdf");
            var context = new TallavanContext(new SqlCeConnection("Data Source=" + path));
            // The database is created only when the file is missing, so rows stored earlier are
            // kept.
            if (!context.DatabaseExists())
            {
                context.CreateDatabase();
            }
            // The instance stays open and is shared. It tracks every entity it has loaded, so a
            // change made on a returned object is saved by the next SubmitChanges of any method.
            PluginHelpers.TallavanStorage = context;
        }

        public Clients GetOrAddGuestInOrder(Guid orderId, ApiLoyaltyGetCustomerDetailsResponse clientDetail)
        {
            // A member is matched on order and customer id together. The same customer in two
            // orders gets two rows, and a repeat call for the same pair returns the stored row
            // without writing.
            var client = Clients.FirstOrDefault(c => c.OrderId == orderId && c.CustomerId == clientDetail.CustomerId);
            if (client == null)
            {
                client = new Clients { Id = Guid.NewGuid(), OrderId = orderId, CustomerId = clientDetail.CustomerId };
                Clients.InsertOnSubmit(client);
                SubmitChanges();
            }
            return client;
        }

        public void DeleteGuestFromOrder(Guid orderId, long ctcId)
        {
            // The matches are materialised before they are marked for deletion. When there is no
            // match, SubmitChanges has nothing to write.
            Clients.DeleteAllOnSubmit(Clients.Where(c => c.OrderId == orderId && c.CustomerId == ctcId).ToList());
            SubmitChanges();
        }

        /// <summary>
        /// The member attached to the order, or null.
        /// </summary>
        public Clients GetClient(Guid orderId)
        {
            // There is no ordering, so when an order holds several members, which one comes back
            // is not fixed.
            return Clients.FirstOrDefault(c => c.OrderId == orderId);
        }

        /// <summary>
        /// Stores code as the member's points reservation, or clears it when delete is set.
        /// </summary>
        public void AddOrDeletePointsReservationCode(Guid orderId, long ctcId, long code, bool delete)
        {
            var client = Clients.FirstOrDefault(c => c.OrderId == orderId && c.CustomerId == ctcId);
            if (client == null)
            {
                return;
            }
            // The cast gives the conditional the type long?. When delete is true, code is ignored.
            // When no member matches, the method has already returned without storing or reporting
            // anything.
            client.PointsReservationCode = delete ? (long?)null : code;
            SubmitChanges();
        }

        public long? GetPointsReservationCode(Guid orderId, long ctcId)
        {
            // Returns null both when no member row exists and when the row has no code.
            return Clients.FirstOrDefault(c => c.OrderId == orderId && c.CustomerId == ctcId)?.PointsReservationCode;
        }

        public List<Vouchers> GetAllVouchersInOrder(Guid orderId)
        {
            return Vouchers.Where(v => v.OrderId == orderId).ToList();
        }

        public void AddCustomerVoucher(Guid orderId, ApiLoyaltyGetCustomerDetailsResponse clientDetail, string voucherCode,
            ApiVoucherGetResponse voucherData, ApiBasketRedeemBenefitResponse redeem)
        {
            // GetOrAddGuestInOrder may submit a new member first, so adding a customer voucher can
            // take two commits.
            AddVoucher(orderId, GetOrAddGuestInOrder(orderId, clientDetail), voucherCode, voucherData, redeem);
        }

        public void AddFreeVoucher(Guid orderId, string voucherCode, ApiVoucherGetResponse voucherData, ApiBasketRedeemBenefitResponse redeem)
        {
            AddVoucher(orderId, null, voucherCode, voucherData, redeem);
        }

        private void AddVoucher(Guid orderId, Clients client, string voucherCode, ApiVoucherGetResponse voucherData, ApiBasketRedeemBenefitResponse redeem)
        {
            // VoucherSum and RedemptionID stay null when redeem or its DiscountItem is null.
            // Redeem starts false until MarkAsRedeemed. ClientId and the Clients reference are set
            // from the same member, or both null for a free voucher.
            Vouchers.InsertOnSubmit(new Vouchers
            {
                Id = Guid.NewGuid(),
                OrderId = orderId,
                Voucher = voucherCode,
                VoucherSum = redeem?.DiscountItem?.DiscountAmount,
                RedemptionID = redeem?.DiscountItem?.RedemptionId,
                VoucherData = new Binary(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(voucherData))),
                ClientId = client?.Id,
                Clients = client
            });
            SubmitChanges();
        }

        /// <summary>
        /// True when the voucher is stored in any order.
        /// </summary>
        public bool CheckVoucherExist(string voucherCode)
        {
            // The search is not limited to one order, so a code stored for any order makes this
            // true.
            return Vouchers.Any(v => v.Voucher == voucherCode);
        }

        public void DeleteVoucher(Guid orderId, string voucherCode)
        {
            Vouchers.DeleteAllOnSubmit(Vouchers.Where(v => v.OrderId == orderId && v.Voucher == voucherCode).ToList());
            SubmitChanges();
        }

        public void MarkAsRedeemed(Guid orderId, string voucherCode)
        {
            // The loop only changes tracked entities. Nothing is written until the single
            // SubmitChanges after it, and when nothing matches, nothing changes.
            foreach (var voucher in Vouchers.Where(v => v.OrderId == orderId && v.Voucher == voucherCode))
            {
                voucher.Redeem = true;
            }
            SubmitChanges();
        }

        /// <summary>
        /// Stores the new redemption of the voucher that the reply names.
        /// </summary>
        public void UpdateVoucher(ApiBasketRedeemBenefitResponse response)
        {
            // Matches on voucher code alone, in every order. A null DiscountItem throws here.
            foreach (var voucher in Vouchers.Where(v => v.Voucher == response.DiscountItem.VoucherCode))
            {
                voucher.RedemptionID = response.DiscountItem.RedemptionId;
                voucher.VoucherSum = response.DiscountItem.DiscountAmount;
            }
            SubmitChanges();
        }

        public List<GiftCards> GetGiftCardsInOrder(Guid orderId)
        {
            return GiftCards.Where(g => g.OrderId == orderId).ToList();
        }

        public bool CheckExistGiftCardInOrder(Guid orderId, string giftCard)
        {
            return GiftCards.Any(g => g.OrderId == orderId && g.GiftCard == giftCard);
        }

        /// <summary>
        /// Works as an upsert: a card not yet in the order gets a new row, and the given balance is
        /// then set on the new or found row.
        /// </summary>
        public void AddGiftCardBalance(Guid orderId, string giftCard, decimal balance)
        {
            var card = GiftCards.FirstOrDefault(g => g.OrderId == orderId && g.GiftCard == giftCard);
            if (card == null)
            {
                card = new GiftCards { Id = Guid.NewGuid(), OrderId = orderId, GiftCard = giftCard };
                GiftCards.InsertOnSubmit(card);
            }
            // The balance is replaced, not added to: a stored 50 followed by a call with 80 leaves
            // 80.
            card.Balance = balance;
            SubmitChanges();
        }

        /// <summary>
        /// Takes sum off the stored balance; a negative sum gives it back.
        /// </summary>
        public void UpdateGiftCardBalance(Guid orderId, string giftCard, decimal sum)
        {
            foreach (var card in GiftCards.Where(g => g.OrderId == orderId && g.GiftCard == giftCard))
            {
                // A null balance counts as 0. For example, a balance of 100 with sum 30 gives 70,
                // sum -30 gives 130, and a null balance with sum 30 gives -30.
                card.Balance = card.Balance.GetValueOrDefault() - sum;
            }
            SubmitChanges();
        }

        public void DeleteGiftCardFromOrder(Guid orderId, string giftCard)
        {
            GiftCards.DeleteAllOnSubmit(GiftCards.Where(g => g.OrderId == orderId && g.GiftCard == giftCard).ToList());
            SubmitChanges();
        }

        /// <summary>
        /// Empties every table.
        /// </summary>
        public void CleanDataBase()
        {
            // Vouchers and gift cards are submitted first and members in a second SubmitChanges,
            // so the vouchers that refer to members through ClientId are removed before those
            // members.
            Vouchers.DeleteAllOnSubmit(Vouchers.ToList());
            GiftCards.DeleteAllOnSubmit(GiftCards.ToList());
            SubmitChanges();
            Clients.DeleteAllOnSubmit(Clients.ToList());
            SubmitChanges();
        }
    }
}
