using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace Resto.Front.Api.DalneNix.Sql
{
    /// <summary>
    /// A loyalty member attached to an order, with the points reservation made for it.
    /// </summary>
    [Table(Name = "Clients")]
    public class Clients
    {
        [Column(IsPrimaryKey = true)]
        public Guid Id { get; set; }

        [Column]
        public Guid OrderId { get; set; }

        [Column]
        public long CustomerId { get; set; }

        [Column]
        public long? PointsReservationCode { get; set; }
    }

    /// <summary>
    /// A voucher added to an order. VoucherData holds the UTF-8 JSON of the voucher lookup reply;
    /// Clients is the member it belongs to, null for a free voucher.
    /// </summary>
    [Table(Name = "Vouchers")]
    public class Vouchers
    {
        private EntityRef<Clients> clients;

        [Column(IsPrimaryKey = true)]
        public Guid Id { get; set; }

        [Column]
        public Guid OrderId { get; set; }

        [Column]
        public string Voucher { get; set; }

        [Column]
        public decimal? VoucherSum { get; set; }

        [Column]
        public string RedemptionID { get; set; }

        [Column]
        public bool Redeem { get; set; }

        [Column(DbType = "Image", UpdateCheck = UpdateCheck.Never)]
        public Binary VoucherData { get; set; }

        [Column]
        public Guid? ClientId { get; set; }

        [Association(Storage = "clients", ThisKey = "ClientId", OtherKey = "Id", IsForeignKey = true)]
        public Clients Clients
        {
            get => clients.Entity;
            set => clients.Entity = value;
        }
    }

    /// <summary>
    /// A gift card used in an order, with its balance as last known.
    /// </summary>
    [Table(Name = "GiftCards")]
    public class GiftCards
    {
        [Column(IsPrimaryKey = true)]
        public Guid Id { get; set; }

        [Column]
        public Guid OrderId { get; set; }

        [Column]
        public string GiftCard { get; set; }

        [Column]
        public decimal? Balance { get; set; }
    }

    /// <summary>
    /// A transaction waiting to be sent: Data is the UTF-8 JSON of an ApiTransactionPostRequest,
    /// DateTime the moment it was queued.
    /// </summary>
    [Table(Name = "Queue")]
    public class Queue
    {
        [Column(IsPrimaryKey = true)]
        public Guid Id { get; set; }

        [Column(DbType = "Image", UpdateCheck = UpdateCheck.Never)]
        public Binary Data { get; set; }

        [Column]
        public DateTime DateTime { get; set; }
    }
}
