// Stand-in of the loyalty REST service ("Tallavan"), written for the plug-in's tests and tries.
// The rules of each call, worked out from the state the seed file set up and the calls since.
// Every reply carries "Response" and "error": "" (or an empty list where the error is a list)
// when the call went through, the reason(s) when it did not. The caller holds Sync.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TallavanServer
{
    internal sealed class Reply
    {
        public int Status = 200;
        public JObject Body;
    }

    internal sealed class LoyaltyRules
    {
        internal readonly object Sync = new object();

        internal static readonly JsonSerializer ReplySerializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
        });

        internal readonly SeedData Data;
        internal readonly List<PointsReservation> Reservations = new List<PointsReservation>();
        internal readonly List<Redemption> Redemptions = new List<Redemption>();
        internal readonly List<GiftCardOperation> GiftCardOperations = new List<GiftCardOperation>();
        internal readonly List<RecordedTransaction> Transactions = new List<RecordedTransaction>();
        internal readonly Dictionary<string, DateTimeOffset> Tokens = new Dictionary<string, DateTimeOffset>(StringComparer.Ordinal);
        internal TimeSpan TokenLifetime;

        private long nextReservationCode = 700001;
        private long nextGroupId;

        public LoyaltyRules(SeedData data)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data));
            Data.Locations = Data.Locations ?? new List<Location>();
            Data.Contacts = Data.Contacts ?? new List<Contact>();
            Data.Vouchers = Data.Vouchers ?? new List<VoucherRecord>();
            Data.GiftCards = Data.GiftCards ?? new List<GiftCardRecord>();
            Data.ProductGroups = Data.ProductGroups ?? new List<ProductGroup>();
            Data.Products = Data.Products ?? new List<Product>();
            if (Data.PointsPerCurrencyUnit <= 0) throw new ArgumentException("PointsPerCurrencyUnit must be positive.");
            TokenLifetime = TimeSpan.FromSeconds(Data.TokenLifetimeSeconds > 0 ? Data.TokenLifetimeSeconds : 3600);
            nextGroupId = Math.Max(5001, Data.ProductGroups.Select(g => g.GroupId + 1).DefaultIfEmpty(0).Max());
        }

        #region Reply helpers

        /// <summary>Leaves null members out of a reply, at any depth.</summary>
        private static JObject WithoutNulls(JObject body)
        {
            foreach (var value in body.Descendants().OfType<JProperty>().Where(p => p.Value.Type == JTokenType.Null).ToList())
            {
                value.Remove();
            }
            return body;
        }

        private static Reply Ok(object fields = null, bool listError = false)
        {
            var body = new JObject
            {
                ["Response"] = true,
                ["error"] = listError ? (JToken)new JArray() : ""
            };
            if (fields != null)
            {
                body.Merge(JObject.FromObject(fields, ReplySerializer));
            }
            return new Reply { Body = WithoutNulls(body) };
        }

        private static Reply Fail(string error, object fields = null, int status = 200)
        {
            var body = new JObject { ["Response"] = false, ["error"] = error };
            if (fields != null)
            {
                body.Merge(JObject.FromObject(fields, ReplySerializer));
            }
            return new Reply { Status = status, Body = WithoutNulls(body) };
        }

        private static Reply FailList(IEnumerable<string> errors, object fields = null, int status = 200)
        {
            var body = new JObject { ["Response"] = false, ["error"] = new JArray(errors.Cast<object>().ToArray()) };
            if (fields != null)
            {
                body.Merge(JObject.FromObject(fields, ReplySerializer));
            }
            return new Reply { Status = status, Body = WithoutNulls(body) };
        }

        internal static Reply BadRequest(string error, bool listError = false)
        {
            return listError ? FailList(new[] { error }, null, 400) : Fail(error, null, 400);
        }

        private static decimal Money(decimal value) => decimal.Round(value, 2, MidpointRounding.AwayFromZero);

        private static string Text(decimal value) => value.ToString("0.00", CultureInfo.InvariantCulture);

        #endregion

        #region Lookups

        internal Contact FindContact(long? ctcId) =>
            ctcId.HasValue ? Data.Contacts.FirstOrDefault(c => c.CtcId == ctcId.Value) : null;

        internal VoucherRecord FindVoucher(string code) =>
            string.IsNullOrWhiteSpace(code) ? null : Data.Vouchers.FirstOrDefault(v => string.Equals(v.VoucherCode, code.Trim(), StringComparison.OrdinalIgnoreCase));

        internal GiftCardRecord FindGiftCard(string number) =>
            string.IsNullOrWhiteSpace(number) ? null : Data.GiftCards.FirstOrDefault(g => string.Equals(g.GiftCard, number.Trim(), StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// A location id may be left out (null is returned and no error); when given it must be
        /// numeric and name a known location.
        /// </summary>
        private bool CheckLocation(string locationId, out Location location, out string error)
        {
            location = null;
            error = null;
            if (string.IsNullOrWhiteSpace(locationId)) return true;
            if (!long.TryParse(locationId.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var id)
                || (location = Data.Locations.FirstOrDefault(l => l.LocationId == id)) == null)
            {
                error = $"Location {locationId} does not exist.";
                return false;
            }
            return true;
        }

        private static bool TryLong(string text, out long value) =>
            long.TryParse((text ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);

        private static string Digits(string text) => new string((text ?? "").Where(char.IsDigit).ToArray());

        private static string FullName(Contact c) => c == null ? null : $"{c.Firstname} {c.Lastname}".Trim();

        #endregion

        #region token

        internal Reply Token(IDictionary<string, string> form)
        {
            form.TryGetValue("grant_type", out var grantType);
            form.TryGetValue("username", out var username);
            form.TryGetValue("password", out var password);

            if (!string.Equals(grantType, "password", StringComparison.Ordinal))
            {
                return Fail("unsupported_grant_type", new Dictionary<string, object> { ["error_description"] = "grant_type must be \"password\"." }, 400);
            }

            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password)
                || !string.Equals(username, Data.Username, StringComparison.OrdinalIgnoreCase)
                || !string.Equals(password, Data.Password, StringComparison.Ordinal))
            {
                return Fail("invalid_grant", new Dictionary<string, object> { ["error_description"] = "The user name or password is incorrect." }, 400);
            }

            var token = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
            var issued = DateTimeOffset.UtcNow;
            var expires = issued + TokenLifetime;
            Tokens[token] = expires;

            return Ok(new Dictionary<string, object>
            {
                ["access_token"] = token,
                ["token_type"] = "bearer",
                ["expires_in"] = (long)TokenLifetime.TotalSeconds,
                ["userName"] = Data.Username,
                [".issued"] = issued,
                [".expires"] = expires,
            });
        }

        internal bool TokenValid(string token) =>
            token != null && Tokens.TryGetValue(token, out var expires) && expires > DateTimeOffset.UtcNow;

        #endregion

        #region api/Location, api/Contact

        internal Reply LocationGet() =>
            Ok(new
            {
                Locations = Data.Locations.Select(l => new
                {
                    LocationID = l.LocationId.ToString(CultureInfo.InvariantCulture),
                    l.LocationName
                }).ToList()
            });

        private static Reply ContactIds(IEnumerable<Contact> found)
        {
            var ids = found.Select(c => c.CtcId).ToList();
            return Ok(new
            {
                CtcIDs = ids.Select(id => new { CtcID = id }).ToList(),
                CtcID = ids.FirstOrDefault()
            });
        }

        internal Reply ContactByMobilePhone(IDictionary<string, string> query)
        {
            if (!query.TryGetValue("MobilePhone", out var phone) || string.IsNullOrWhiteSpace(phone))
                return BadRequest("MobilePhone is required.");
            var digits = Digits(phone);
            return ContactIds(digits.Length == 0 ? Enumerable.Empty<Contact>() : Data.Contacts.Where(c => Digits(c.MobilePhone) == digits));
        }

        internal Reply ContactByEmail(IDictionary<string, string> query)
        {
            if (!query.TryGetValue("Email", out var email) || string.IsNullOrWhiteSpace(email))
                return BadRequest("Email is required.");
            return ContactIds(Data.Contacts.Where(c => string.Equals((c.Email ?? "").Trim(), email.Trim(), StringComparison.OrdinalIgnoreCase)));
        }

        internal Reply ContactByMemberNumber(IDictionary<string, string> query)
        {
            if (!query.TryGetValue("MemberNumber", out var number) || string.IsNullOrWhiteSpace(number))
                return BadRequest("MemberNumber is required.");
            var found = TryLong(number, out var n) ? Data.Contacts.Where(c => c.MemberNumbers != null && c.MemberNumbers.Contains(n)) : Enumerable.Empty<Contact>();
            return ContactIds(found);
        }

        #endregion

        #region api/Loyalty

        private Contact CustomerFromQuery(IDictionary<string, string> query, out Reply error)
        {
            error = null;
            if (!query.TryGetValue("CustomerID", out var text) || !TryLong(text, out var id))
            {
                error = BadRequest("CustomerID is required and must be a number.");
                return null;
            }
            var contact = FindContact(id);
            if (contact == null)
            {
                error = Fail($"Customer {id} not found.");
            }
            return contact;
        }

        internal Reply CustomerDetails(IDictionary<string, string> query)
        {
            var c = CustomerFromQuery(query, out var error);
            if (c == null) return error;
            var numbers = c.MemberNumbers ?? new List<long>();
            return Ok(new Dictionary<string, object>
            {
                ["CustomerID"] = c.CtcId,
                ["Firstname"] = c.Firstname,
                ["Lastname"] = c.Lastname,
                ["BirthDate"] = c.BirthDate,
                ["Email"] = c.Email,
                ["MobilePhone"] = c.MobilePhone,
                ["Address1"] = c.Address1,
                ["PostCode"] = c.PostCode,
                ["City"] = c.City,
                ["CountryCode"] = c.CountryCode,
                ["LastVisiteDate"] = c.LastVisit,
                ["LoyaltyPointsBalance"] = c.PointsBalance,
                ["LoyaltyCashBalance"] = c.CashBalance,
                ["LoyaltyCardNumber"] = c.LoyaltyCardNumber,
                ["CurrentTiers"] = c.CurrentTier,
                ["MemberNumbersList"] = numbers,
                ["CurrentMemberNumber"] = numbers.Count > 0 ? numbers[0].ToString(CultureInfo.InvariantCulture) : null,
            });
        }

        internal Reply Balance(IDictionary<string, string> query)
        {
            var c = CustomerFromQuery(query, out var error);
            if (c == null) return error;
            return Ok(new { PointBalance = c.PointsBalance, CashBalance = c.CashBalance });
        }

        internal Reply ReservePoints(ReservePointsIn body)
        {
            var c = FindContact(body.CustomerId);
            if (c == null) return Fail($"Customer {body.CustomerId?.ToString() ?? "(none)"} not found.");
            if (!CheckLocation(body.LocationId, out _, out var locationError)) return Fail(locationError);
            var amount = body.Amount ?? 0m;
            if (amount <= 0) return Fail("Amount must be greater than zero.");
            if (amount > c.CashBalance)
                return Fail($"Amount {Text(amount)} is more than the cash balance {Text(c.CashBalance)}.");

            var points = Money(amount * Data.PointsPerCurrencyUnit);
            c.CashBalance -= amount;
            c.PointsBalance -= points;
            var reservation = new PointsReservation
            {
                Code = nextReservationCode++,
                CustomerId = c.CtcId,
                Amount = amount,
                Points = points,
                ExternalId = body.ExternalId,
                LocationId = body.LocationId,
                Status = ReservationStatus.Active,
                Created = DateTimeOffset.UtcNow,
            };
            Reservations.Add(reservation);

            // The reply's balances are whole numbers (the plug-in reads them as integers).
            return Ok(new
            {
                PointsReservationCode = reservation.Code,
                PointBalance = (long)Math.Floor(c.PointsBalance),
                CashBalance = (long)Math.Floor(c.CashBalance),
            });
        }

        private string ReservationRefusal(long? code, PointsReservation r)
        {
            if (r == null) return $"Points reservation {code?.ToString() ?? "(none)"} not found.";
            if (r.Status == ReservationStatus.Cancelled) return $"Points reservation {r.Code} has already been cancelled.";
            if (r.Status == ReservationStatus.Consumed) return $"Points reservation {r.Code} has already been used by a sale.";
            return null;
        }

        internal Reply CancelReservation(CancelReservationIn body)
        {
            var r = Reservations.FirstOrDefault(x => body.PointsReservationCode.HasValue && x.Code == body.PointsReservationCode.Value);
            var refusal = ReservationRefusal(body.PointsReservationCode, r);
            if (refusal != null) return Fail(refusal);

            var c = FindContact(r.CustomerId);
            if (c != null)
            {
                c.CashBalance += r.Amount;
                c.PointsBalance += r.Points;
            }
            r.Status = ReservationStatus.Cancelled;
            return Ok();
        }

        #endregion

        #region api/GiftCard

        internal Reply GiftCardGet(IDictionary<string, string> query)
        {
            if (!query.TryGetValue("GiftCard", out var number) || string.IsNullOrWhiteSpace(number))
                return BadRequest("GiftCard is required.");
            var card = FindGiftCard(number);
            if (card == null) return Fail($"Gift card {number} not found.");
            return Ok(new { card.GiftCard, card.CashBalance });
        }

        private Reply GiftCardOperation(GiftCardOperationIn body, bool withdraw)
        {
            var card = FindGiftCard(body.GiftCard);
            if (card == null) return Fail($"Gift card {body.GiftCard ?? "(none)"} not found.");
            if (!CheckLocation(body.LocationId, out _, out var locationError)) return Fail(locationError);
            var amount = body.Amount ?? 0m;
            if (amount <= 0) return Fail("Amount must be greater than zero.");
            if (withdraw && amount > card.CashBalance)
                return Fail($"Gift card {card.GiftCard} balance {Text(card.CashBalance)} does not cover {Text(amount)}.");

            card.CashBalance += withdraw ? -amount : amount;
            GiftCardOperations.Add(new GiftCardOperation
            {
                Kind = withdraw ? "Withdraw" : "Refund",
                GiftCard = card.GiftCard,
                Amount = amount,
                BalanceAfter = card.CashBalance,
                ExternalId = body.ExternalId,
                LocationId = body.LocationId,
                Date = DateTimeOffset.UtcNow,
            });
            return Ok(new { card.GiftCard, card.CashBalance });
        }

        internal Reply GiftCardWithdraw(GiftCardOperationIn body) => GiftCardOperation(body, true);

        internal Reply GiftCardRefund(GiftCardOperationIn body) => GiftCardOperation(body, false);

        #endregion

        #region api/Voucher, api/Basket

        /// <summary>Why the voucher cannot be used now; empty when it can.</summary>
        private List<string> VoucherProblems(VoucherRecord v)
        {
            var problems = new List<string>();
            var now = DateTimeOffset.UtcNow;
            if (v.Redeemed) problems.Add($"Voucher {v.VoucherCode} has already been redeemed.");
            if (v.ExpiryDate.HasValue && v.ExpiryDate.Value < now)
                problems.Add($"Voucher {v.VoucherCode} expired on {v.ExpiryDate.Value:yyyy-MM-dd}.");
            if (v.StartDate > now)
                problems.Add($"Voucher {v.VoucherCode} is not valid before {v.StartDate:yyyy-MM-dd}.");
            return problems;
        }

        private Dictionary<string, object> VoucherJson(VoucherRecord v)
        {
            var owner = v.CtcId == -1 ? null : FindContact(v.CtcId);
            return new Dictionary<string, object>
            {
                ["VoucherID"] = v.VoucherId,
                ["OfferID"] = v.OfferId,
                ["VoucherCode"] = v.VoucherCode,
                ["CtcID"] = v.CtcId,
                ["CustomerName"] = FullName(owner),
                ["Title"] = v.Title,
                ["Description"] = v.Description,
                ["Message"] = v.Description,
                ["VoucherTypeName"] = v.CtcId == -1 ? "Free voucher" : "Member voucher",
                ["DiscountType"] = v.IsPercentage ? "Percentage" : "Amount",
                ["Value"] = v.IsPercentage ? v.DiscountPercentage : v.DiscountAmount,
                ["DiscountAmount"] = v.IsPercentage ? 0m : v.DiscountAmount,
                ["DiscountPercentage"] = v.IsPercentage ? v.DiscountPercentage : 0m,
                ["QualifiedBasketAmount"] = 0m,
                ["StartDate"] = v.StartDate,
                ["ExpiryDate"] = v.ExpiryDate,
                ["Redeemed"] = v.Redeemed,
                ["RedemptionDate"] = v.RedemptionDate,
                ["Location"] = v.RedeemedAt,
                ["Disabled"] = false,
                ["ActiveOffer"] = true,
                ["CategoryID"] = 0,
                ["InterestNodeCode"] = 0,
                ["InfiniteVoucherRedemption"] = false,
                ["MaxVoucherRedemption"] = 1,
                ["MaxVoucherRedemptionOncePerNumberOfDays"] = 0,
                ["BrandID"] = Data.BrandId,
            };
        }

        internal Reply VoucherGet(IDictionary<string, string> query)
        {
            if (!query.TryGetValue("VoucherCode", out var code) || string.IsNullOrWhiteSpace(code))
                return BadRequest("VoucherCode is required.", listError: true);
            var v = FindVoucher(code);
            if (v == null)
                return FailList(new[] { $"Voucher {code} not found." }, new { redemptionerrors = new string[0] });
            return Ok(new { voucher = VoucherJson(v), redemptionerrors = VoucherProblems(v) }, listError: true);
        }

        private static decimal BasketTotal(BasketIn basket) =>
            basket?.BasketItems?.Where(i => i != null).Sum(i => i.TotalAmount) ?? 0m;

        internal Reply RedeemBenefit(RedeemBenefitIn body)
        {
            var errors = new List<string>();
            var v = FindVoucher(body.VoucherCode);
            if (v == null)
            {
                return FailList(new[] { string.IsNullOrWhiteSpace(body.VoucherCode) ? "VoucherCode is required." : $"Voucher {body.VoucherCode} not found." });
            }

            var customerId = body.CustomerId.HasValue && body.CustomerId.Value > 0 ? body.CustomerId : null;
            if (customerId.HasValue && FindContact(customerId) == null) errors.Add($"Customer {customerId} not found.");
            if (v.CtcId != -1 && customerId != v.CtcId)
                errors.Add($"Voucher {v.VoucherCode} belongs to another member.");
            errors.AddRange(VoucherProblems(v));
            if (Redemptions.Any(r => r.Status == RedemptionStatus.Pending && r.VoucherCode == v.VoucherCode))
                errors.Add($"Voucher {v.VoucherCode} is already held by a pending redemption.");
            if (!CheckLocation(body.Basket?.LocationId, out _, out var locationError)) errors.Add(locationError);

            var total = BasketTotal(body.Basket);
            if (body.Basket?.BasketItems == null || body.Basket.BasketItems.Count == 0) errors.Add("The basket is empty.");
            else if (total <= 0) errors.Add("The basket total must be greater than zero.");

            if (errors.Count > 0) return FailList(errors);

            var discount = v.IsPercentage ? Money(total * v.DiscountPercentage / 100m) : Math.Min(v.DiscountAmount, total);
            var redemption = new Redemption
            {
                RedemptionId = Guid.NewGuid().ToString(),
                VoucherCode = v.VoucherCode,
                CustomerId = customerId,
                OrderId = body.Basket.OrderId,
                LocationId = body.Basket.LocationId,
                BasketTotal = total,
                DiscountAmount = discount,
                Status = RedemptionStatus.Pending,
                Created = DateTimeOffset.UtcNow,
            };
            Redemptions.Add(redemption);

            return Ok(new
            {
                DiscountItem = new
                {
                    v.VoucherCode,
                    DiscountAmount = discount,
                    RedemptionID = redemption.RedemptionId
                }
            }, listError: true);
        }

        private Redemption FindRedemption(string id, out Reply refusal)
        {
            refusal = null;
            var r = string.IsNullOrWhiteSpace(id) ? null : Redemptions.FirstOrDefault(x => x.RedemptionId == id.Trim() && x.Status != RedemptionStatus.Reverted);
            if (r == null) refusal = Fail($"Redemption {id ?? "(none)"} not found.");
            return r;
        }

        internal Reply ConfirmRedeemBenefit(RedemptionIdIn body)
        {
            var r = FindRedemption(body.RedemptionId, out var refusal);
            if (r == null) return refusal;
            if (r.Status == RedemptionStatus.Confirmed) return Ok(); // already done: nothing changes

            var v = FindVoucher(r.VoucherCode);
            CheckLocation(r.LocationId, out var location, out _);
            v.Redeemed = true;
            v.RedemptionDate = DateTimeOffset.UtcNow;
            v.RedeemedAt = location?.LocationName;
            r.Status = RedemptionStatus.Confirmed;
            return Ok();
        }

        internal Reply RevertBenefitRedemption(RedemptionIdIn body)
        {
            var r = FindRedemption(body.RedemptionId, out var refusal);
            if (r == null) return refusal;

            if (r.Status == RedemptionStatus.Confirmed)
            {
                var v = FindVoucher(r.VoucherCode);
                v.Redeemed = false;
                v.RedemptionDate = null;
                v.RedeemedAt = null;
            }
            r.Status = RedemptionStatus.Reverted;
            return Ok();
        }

        #endregion

        #region api/Product

        internal Reply GetProductGroups(IDictionary<string, string> query)
        {
            if (!query.TryGetValue("GroupName", out var name) || string.IsNullOrEmpty(name))
                return BadRequest("GroupName is required.");
            return Ok(new { listProductGroup = Data.ProductGroups.Where(g => string.Equals(g.GroupName, name, StringComparison.Ordinal)).ToList() });
        }

        internal Reply PostProductGroup(ProductGroupIn body)
        {
            var name = body.GroupName;
            if (string.IsNullOrWhiteSpace(name)) return Fail("GroupName is required.");
            if (Data.ProductGroups.Any(g => string.Equals(g.GroupName, name, StringComparison.Ordinal)))
                return Fail($"Product group \"{name}\" already exists.");
            var group = new ProductGroup { GroupId = nextGroupId++, BrandId = Data.BrandId, GroupName = name };
            Data.ProductGroups.Add(group);
            return Ok(new { idProductGroup = group.GroupId });
        }

        internal Reply PostProducts(ProductPostIn body)
        {
            if (body.ProductsList == null || body.ProductsList.Count == 0) return Fail("ProductsList is empty.");
            var invalid = new List<object>();
            foreach (var p in body.ProductsList.Where(x => x != null))
            {
                var group = p.GroupId.HasValue ? Data.ProductGroups.FirstOrDefault(g => g.GroupId == p.GroupId.Value) : null;
                string problem = null;
                if (group == null) problem = $"Product group {p.GroupId?.ToString() ?? "(none)"} does not exist.";
                else if (string.IsNullOrWhiteSpace(p.ProductCode)) problem = "ProductCode is required.";
                if (problem != null)
                {
                    invalid.Add(new { GroupID = p.GroupId ?? 0, SubGroupID = 0L, ErrorMessage = problem, p.ProductCode });
                    continue;
                }

                var stored = Data.Products.FirstOrDefault(x => string.Equals(x.ProductCode, p.ProductCode, StringComparison.Ordinal));
                if (stored == null)
                {
                    stored = new Product { ProductCode = p.ProductCode };
                    Data.Products.Add(stored);
                }
                stored.Description = p.Description;
                stored.GroupId = group.GroupId;
                stored.GroupName = group.GroupName;
                stored.Price = p.Price ?? 0m;
            }
            return Ok(new { InvalidProductsList = invalid });
        }

        #endregion

        #region api/Transaction

        internal Reply PostTransaction(TransactionIn body, string json)
        {
            if (string.IsNullOrWhiteSpace(body.LocationId)) return Fail("LocationID is required.");
            if (!CheckLocation(body.LocationId, out var location, out var locationError)) return Fail(locationError);
            if (string.IsNullOrWhiteSpace(body.ExternalId)) return Fail("ExternalID is required.");

            var customerId = body.CustomerId.HasValue && body.CustomerId.Value > 0 ? body.CustomerId : null;
            var contact = FindContact(customerId);
            if (customerId.HasValue && contact == null) return Fail($"Customer {customerId} not found.");

            var code = body.PointsReservationCode.HasValue && body.PointsReservationCode.Value > 0 ? body.PointsReservationCode : null;
            PointsReservation reservation = null;
            if (code.HasValue)
            {
                reservation = Reservations.FirstOrDefault(x => x.Code == code.Value);
                var refusal = ReservationRefusal(code, reservation);
                if (refusal != null) return Fail(refusal);
                if (customerId.HasValue && reservation.CustomerId != customerId.Value)
                    return Fail($"Points reservation {code} belongs to another customer.");
            }

            if (reservation != null) reservation.Status = ReservationStatus.Consumed;
            if (contact != null) contact.LastVisit = DateTime.Now;

            Transactions.Add(new RecordedTransaction
            {
                LocationId = location.LocationId,
                ExternalId = body.ExternalId,
                CustomerId = customerId,
                PointsReservationCode = code,
                OrderType = body.OrderType,
                ServiceCharge = body.ServiceCharge,
                Payments = (body.Payments ?? new List<PaymentIn>()).Where(p => p != null)
                    .Select(p => new RecordedPayment { PaymentMethod = p.PaymentMethod, Amount = p.Amount }).ToList(),
                BasketItems = (body.Basket?.BasketItems ?? new List<BasketItemIn>()).Where(i => i != null)
                    .Select(i => new RecordedBasketItem
                    {
                        Name = i.Name,
                        ProductCode = i.ProductCode,
                        Quantity = i.Quantity,
                        UnitPrice = i.UnitPrice,
                        DiscountAmount = i.DiscountAmount,
                        TotalAmount = i.TotalAmount
                    }).ToList(),
                BasketTotal = BasketTotal(body.Basket),
                Json = json,
                Received = DateTimeOffset.UtcNow,
            });
            return Ok();
        }

        #endregion
    }
}
