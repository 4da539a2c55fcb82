/*
 * Static helpers for the plugin. They turn settings strings into lookup lists that pair names with
 * enum values. They keep one external payment on an order equal to the rounded total of the
 * order's stored vouchers. They also mask strings for display and build a basket redemption
 * request from an order's live items. State lives in static properties: PaymentMethod and
 * OrderTypes stay null until InitializeCollection runs, and RecalculateVoucherSum reads
 * TallavanStorage, so both must be set before use.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Resto.Front.Api.DalneNix.PaymentProcessors;
using Resto.Front.Api.DalneNix.Properties;
using Resto.Front.Api.DalneNix.Sql;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.DalneNix
{
    internal static class PluginHelpers
    {
        public static string TallavanButtonImage => "F1 M240,300z M0,0z M220,1046C220,1044 242,1005 268,959 295,913 379,767 455,635 631,329 660,280 668,280 672,280 680,290 686,303 692,315 741,402 795,495 978,810 1110,1041 1110,1045 1110,1048 1086,1050 1058,1050L1005,1050 944,942C759,617 667,460 661,460 657,460 578,593 484,755L315,1049 268,1050C241,1050,220,1048,220,1046zM240,300z M0,0z M1454,1041C1437,1030 1418,1007 1411,989 1394,939 1396,369 1414,326 1442,259 1438,260 1808,260 2017,260 2148,264 2161,270 2207,295 2210,318 2210,666L2210,992 2176,1026 2142,1060 1813,1060C1508,1060,1483,1059,1454,1041z M240,300z M0,0z M1760,1805L1760,1450 1625,1450 1490,1450 1490,1405 1490,1360 1811,1360 2131,1360 2128,1403 2125,1445 1993,1448 1860,1451 1860,1805 1860,2160 1810,2160 1760,2160 1760,1805z M240,300z M0,0z M324,2160C312,2156 293,2139 281,2124 261,2098 260,2089 260,1764 260,1546 264,1423 271,1407 296,1352 310,1350 665,1350 977,1350 994,1351 1025,1370 1043,1381 1063,1405 1069,1422 1076,1442 1080,1566 1080,1765 1080,2073 1080,2077 1057,2111 1018,2169 1015,2170 665,2169 489,2169 335,2165 324,2160z";

        public static string PluginName => "Resto.Front.Api.DalneNix";

        public static string FrontName => "Tallavan Loyalty";

        public static string VersionDB => "001.9";

        /// <summary>
        /// Holds the storage that RecalculateVoucherSum asks for an order's vouchers; only this
        /// assembly can replace it.
        /// </summary>
        public static TallavanContext TallavanStorage { get; internal set; }

        /// <summary>
        /// Filled from the PaymentTypes setting by InitializeCollection; null until that call.
        /// </summary>
        public static List<Types<EnumPaymentMethods>> PaymentMethod { get; set; }

        /// <summary>
        /// Filled from the OrderTypes setting by InitializeCollection; null until that call.
        /// </summary>
        public static List<Types<EnumOrderTypes>> OrderTypes { get; set; }

        public static QueueContext QueueStorage { get; internal set; }

        /// <summary>
        /// Read from the host terminal culture on every access rather than cached, and used as the
        /// rounding precision for voucher sums.
        /// </summary>
        public static int NumberDecimalDigits => PluginContext.Operations.GetHostTerminalSettings().Culture.NumberFormat.CurrencyDecimalDigits;

        /// <summary>
        /// Parsed from the setting on every access, with Other passed to ToEnum as the fallback
        /// value.
        /// </summary>
        public static EnumPaymentMethods DefaultPaymentMethod => Settings.Default.PaymentTypesDefault.ToEnum(EnumPaymentMethods.Other);

        /// <summary>
        /// Parsed from the setting on every access, with InStore passed to ToEnum as the fallback
        /// value.
        /// </summary>
        public static EnumOrderTypes DefaultOrderTypes => Settings.Default.OrderTypesDefault.ToEnum(EnumOrderTypes.InStore);

        /// <summary>
        /// Each entry is either "Name" or "Name,Value". A lone name gets defaultId, a two-part
        /// entry parses its trimmed second part with defaultId as the fallback, and an entry with
        /// more than two comma parts is skipped. Names are trimmed and compared case-sensitively,
        /// so "Hall,InStore" followed by "Hall" yields a single item mapped to InStore.
        /// </summary>
        private static List<Types<TEnum>> FillTypes<TEnum>(StringCollection collection, TEnum defaultId)
        {
            var types = new List<Types<TEnum>>();

            foreach (var sourceString in collection.Cast<string>().ToList())
            {
                var split = sourceString.Split(',');
                // A name already taken by an earlier entry is skipped, so the first mapping for a
                // name wins.
                if (split.Length == 0
                    || types.FirstOrDefault(n => n.Name.Equals(split[0].Trim())) != null) continue;

                if (split.Length == 2)
                {
                    var id = split[1].Trim().ToEnum(defaultId);                    
                    types.Add(new Types<TEnum>
                    {
                        Id = id,
                        Name = split[0].Trim()
                    });
                }
                else if (split.Length == 1)
                {
                    types.Add(new Types<TEnum>
                    {
                        Id = defaultId,
                        Name = split[0].Trim()
                    });
                }
            }

            return types;
        }

        /// <summary>
        /// Makes the order's payment of TallavanDiscountProcessor.PaymentType equal the voucher
        /// total. A positive total creates that payment if it is absent and then sets its sum,
        /// while a zero total removes an existing payment. Any exception is logged and swallowed,
        /// so callers never see a failure.
        /// </summary>
        public static void RecalculateVoucherSum(Guid orderId, IOperationService os)
        {
            PluginContext.Log.Debug("RecalculateVoucherSum :: started");
            try
            {
                var vouchers = TallavanStorage.GetAllVouchersInOrder(orderId);
                // A null result from storage counts as zero, which leads to removal of an existing
                // discount payment.
                var vouchersSum = vouchers?.Sum(sm => sm.VoucherSum) ?? 0;
                PluginContext.Log.Debug($"Before sum =  {vouchersSum}");
                // Uses banker's rounding to the currency's decimal digits: with 2 digits, 10.125
                // becomes 10.12 and 10.135 becomes 10.14.
                vouchersSum = decimal.Round(vouchersSum, NumberDecimalDigits, MidpointRounding.ToEven);

                PluginContext.Log.Debug($"After sum =  {vouchersSum}");

                // Without a configured payment type the order is left untouched, and the user and
                // the log get a warning instead.
                if (TallavanDiscountProcessor.PaymentType != null)
                {
                    // Only the first payment of the configured type is managed; any further ones
                    // are ignored.
                    var tallavanDiscountPayment = os.GetOrderById(orderId).Payments
                        .FirstOrDefault(pd => pd.Type.Id == TallavanDiscountProcessor.PaymentType.Id);
                    if (vouchersSum > decimal.Zero)
                    {
                        if (tallavanDiscountPayment == null)
                            tallavanDiscountPayment = os.AddExternalPaymentItem(vouchersSum, false, null, null,
                                TallavanDiscountProcessor.PaymentType, os.GetOrderById(orderId),
                                os.GetCredentials());
                        // Runs for both a freshly added and an already present payment, setting
                        // all three sum arguments to the rounded total; the order is looked up
                        // again for each call rather than held in a variable.
                        os.ChangePaymentItemSum(vouchersSum, vouchersSum,vouchersSum, tallavanDiscountPayment, os.GetOrderById(orderId),
                            os.GetCredentials());
                    }
                    else if (tallavanDiscountPayment != null)
                        os.DeleteExternalPaymentItem(tallavanDiscountPayment, os.GetOrderById(orderId),
                            os.GetCredentials());
                }
                else
                {
                    var warningMessage = "TallavanDiscount payment type not configured.";
                    PluginContext.Operations.AddWarningMessage(FrontName, warningMessage);
                    PluginContext.Log.Warn(warningMessage);
                }
                 
            }
            catch (Exception e)
            {
                // Only the message and the exception are logged. If the failure came after the
                // payment was added, the order keeps that payment with its earlier state.
                PluginContext.Log.Error(e.Message, e);
            }
            PluginContext.Log.Debug("RecalculateVoucherSum :: finished");
        }

        /// <summary>
        /// Keeps the first `first` and last `last` characters and stars the middle: "1234567890"
        /// with 2 and 2 gives "12", six stars, then "90". A string no longer than first + last
        /// comes back unchanged.
        /// </summary>
        public static string MaskNumber(this string source, int first, int last)
        {
            if (source.Length <= first + last)
                return source;

            var firstPart = source.Substring(0, first);
            // Removing everything before the final `last` characters leaves just the tail.
            var lastPart = source.Remove(0, source.Length - last);

            return firstPart + new string('*', source.Length - (first + last)) + lastPart;
        }

        /// <summary>
        /// Must run before PaymentMethod or OrderTypes are read; each call replaces both lists with
        /// new ones built from the current settings.
        /// </summary>
        public static void InitializeCollection()
        {
            PaymentMethod = new List<Types<EnumPaymentMethods>>(FillTypes(Settings.Default.PaymentTypes, EnumPaymentMethods.Other));
            OrderTypes = new List<Types<EnumOrderTypes>>(FillTypes(Settings.Default.OrderTypes, EnumOrderTypes.InStore));
        }

        /// <summary>
        /// Builds the redemption request for a voucher from the order's current state. Each
        /// non-deleted item becomes one or more basket lines that carry CtcId, and modifiers follow
        /// their item as lines of their own.
        /// </summary>
        internal static ApiBasketRedeemBenefitRequest PrepareBasket(Guid orderId, string voucher, long? CtcId = null, string LocationId = null)
        {
            var order = PluginContext.Operations.GetOrderById(orderId);

            // The basket's OrderId is the current Unix time in seconds, not the order's Guid, so
            // requests built for the same order in different seconds carry different ids.
            var requestBody = new ApiBasketRedeemBenefitRequest()
            {
                VoucherCode = voucher,
                CustomerId = CtcId,
                Basket = new Basket()
                {
                    LocationId = LocationId,
                    OrderDate = order.OpenTime,
                    SourceId = "iiko",
                    OrderId = DateTimeOffset.Now.ToUnixTimeSeconds()
                }
            };


            requestBody.Basket.BasketItems = new List<BasketItem>();

            var items = new List<BasketItem>();

            foreach (var item in order.Items.Where(del => !del.Deleted))
            {
                if (item is IOrderProductItem product)
                {
                    // DiscountAmount is the result sum minus the list total, so it is zero or
                    // negative: 2 units at price 5 with ResultSum 8 give -(10 - 8) = -2.
                    items.Add(new BasketItem()
                    {
                        CustomerId = CtcId,
                        Name = product.Product.Name,
                        ProductCode = product.Product.Number,
                        TotalAmount = product.ResultSum,
                        Quantity = product.Amount,
                        UnitPrice = product.Price,
                        DiscountAmount = -(product.Amount * product.Price - product.ResultSum)
                    });

                    // Only non-deleted assigned modifiers are added, each with the same discount
                    // formula.
                    foreach (var modifier in product.AssignedModifiers?.Where(m => !m.Deleted))
                    {
                        items.Add(new BasketItem()
                        {
                            CustomerId = CtcId,
                            Name = modifier.Product.Name,
                            ProductCode = modifier.Product.Number,
                            TotalAmount = modifier.ResultSum,
                            Quantity = modifier.Amount,
                            UnitPrice = modifier.Price,
                            DiscountAmount = -(modifier.Amount * modifier.Price - modifier.ResultSum)
                        });
                    }
                }

                if (item is IOrderServiceItem service)
                {
                    // A service always counts as quantity 1, so its discount is ResultSum minus
                    // Price: price 30 with ResultSum 27 gives -3.
                    items.Add(new BasketItem()
                    {
                        CustomerId = CtcId,
                        Name = service.Service.Name,
                        ProductCode = service.Service.Number,
                        TotalAmount = service.ResultSum,
                        Quantity = 1,
                        UnitPrice = service.Price,
                        DiscountAmount = -(service.Price - service.ResultSum)
                    });
                }

                if (item is IOrderCompoundItem compoundItem)
                {
                    // A compound item without a secondary component counts its primary as one
                    // portion, and both halves count as half a portion each when present.
                    var amount = compoundItem.SecondaryComponent == null ? 1 : 0.5M;

                    if (compoundItem.PrimaryComponent != null)
                    {
                        var pc = compoundItem.PrimaryComponent;
                        // When a secondary component is present, the half quantity feeds the
                        // discount: price 12 with ResultSum 6 gives -(0.5 * 12 - 6) = 0.
                        items.Add(new BasketItem()
                        {
                            CustomerId = CtcId,
                            Name = pc.Product.Name,
                            ProductCode = pc.Product.Number,
                            TotalAmount = pc.ResultSum,
                            Quantity = amount,
                            UnitPrice = pc.Price,
                            DiscountAmount = -(amount * pc.Price - pc.ResultSum)
                        });

                        // Common modifiers are added once, inside the primary branch, so a
                        // compound item without a primary component sends none of them.
                        foreach (var modifier in compoundItem.CommonModifiers?.Where(m => !m.Deleted))
                        {
                            items.Add(new BasketItem()
                            {
                                CustomerId = CtcId,
                                Name = modifier.Product.Name,
                                ProductCode = modifier.Product.Number,
                                TotalAmount = modifier.ResultSum,
                                Quantity = modifier.Amount,
                                UnitPrice = modifier.Price,
                                DiscountAmount = -(modifier.Amount * modifier.Price - modifier.ResultSum)
                            });
                        }

                        // The primary component's own modifiers follow the common ones.
                        foreach (var modifier in pc.Modifiers?.Where(m => !m.Deleted))
                        {
                            items.Add(new BasketItem()
                            {
                                CustomerId = CtcId,
                                Name = modifier.Product.Name,
                                ProductCode = modifier.Product.Number,
                                TotalAmount = modifier.ResultSum,
                                Quantity = modifier.Amount,
                                UnitPrice = modifier.Price,
                                DiscountAmount = -(modifier.Amount * modifier.Price - modifier.ResultSum)
                            });
                        }
                    }

                    if (compoundItem.SecondaryComponent != null)
                    {
                        var sc = compoundItem.SecondaryComponent;
                        // Same line shape as the primary component, using the shared quantity from
                        // the compound check.
                        items.Add(new BasketItem()
                        {
                            CustomerId = CtcId,
                            Name = sc.Product.Name,
                            ProductCode = sc.Product.Number,
                            TotalAmount = sc.ResultSum,
                            Quantity = amount,
                            UnitPrice = sc.Price,
                            DiscountAmount = -(amount * sc.Price - sc.ResultSum)
                        });

                        foreach (var modifier in sc.Modifiers?.Where(m => !m.Deleted))
                        {
                            items.Add(new BasketItem()
                            {
                                CustomerId = CtcId,
                                Name = modifier.Product.Name,
                                ProductCode = modifier.Product.Number,
                                TotalAmount = modifier.ResultSum,
                                Quantity = modifier.Amount,
                                UnitPrice = modifier.Price,
                                DiscountAmount = -(modifier.Amount * modifier.Price - modifier.ResultSum)
                            });
                        }
                    }
                }
            }

            // Replaces the empty list assigned earlier with the collected lines.
            requestBody.Basket.BasketItems = items;
            return requestBody;
        }
    }
}
