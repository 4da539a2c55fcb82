/*
 * Static helpers for a voucher list shown in a WPF window: one takes a voucher off an order and
 * one builds the button that displays a voucher. RemoveVoucher finds the voucher among the order's
 * stored vouchers. If the voucher has a redemption ID, it asks the uploader to revert it and stops
 * unless that succeeds. It then deletes the stored row, removes the button from the panel and
 * recalculates the order's voucher sum. CreateVoucherButton downloads the voucher image, lays out
 * the code, optional sum and expiry date in nested grids, and stores the code in the button's Tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Markup;
using Resto.Front.Api.DalneNix.Resources;
using System.Reactive.Linq;
using System.Windows.Media.Imaging;
using Resto.Front.Api.DalneNix.Sql;

namespace Resto.Front.Api.DalneNix.Helpers
{
    /// <summary> Helpers for working with windows </summary>
    public static class WindowHelpers
    {
        #region Constants

        /// <summary>
        /// These are static but not readonly, so assigning either one changes the value for every
        /// later reader in the process.
        /// </summary>
        public static double GeneralTextBlockStyleFontSize = 24;
        public static double GeneralButtonStyleFontSize = 24;

        #endregion

        #region Methods

        /// <summary> Remove voucher from StackPanel on voucher's window </summary>
        /// <param name="orderId">Order ID in which find voucher</param>
        /// <param name="voucherCode">Number of voucher to delete</param>
        /// <param name="tallavanUploader">Tallavan's connection</param>
        /// <param name="os">Iiko operation</param>
        /// <param name="stpVoucherList">Panel where contain voucher buttons</param>
        /// <param name="voucher">Voucher button to</param>
        public static void RemoveVoucher(Guid orderId, string voucherCode, TallavanUploader tallavanUploader,
            IOperationService os,
            StackPanel stpVoucherList, Button voucher)
        {
            //Find voucher
            var voucherObj = PluginHelpers.TallavanStorage.GetAllVouchersInOrder(orderId)
                .FirstOrDefault(ds => ds.Voucher.Equals(voucherCode));

            //Check null
            if (voucherObj != null)
            {
                //Cancel benefit redemption if voucher is not free
                if (!string.IsNullOrEmpty(voucherObj.RedemptionID))
                {
                    // The remote revert runs before anything local is touched. If it fails, the
                    // stored voucher, its button and the order sum stay as they were, so they
                    // still match the server.
                    var result = tallavanUploader.RevertBasketBenefitRedemption(voucherObj.RedemptionID);
                    // Only a successful revert is logged. A voucher whose revert failed stays, so
                    // its redemption is not lost.
                    if (result != null && result.Response)
                    {
                        PluginContext.Log.Warn(
                            $"Voucher {voucherCode} in order {orderId} had RedemptionID and was return.");
                    }
                    else
                    {
                        // Returning here leaves the stored row in place. A later call finds the
                        // voucher again and retries the revert.
                        return;
                    }
                }

                //Remove voucher from database (for this order)
                PluginHelpers.TallavanStorage.DeleteVoucher(orderId, voucherCode);

                //remove button from stackPanel 
                stpVoucherList.Children.Remove(voucher);

                //Recalculate sum for order
                PluginHelpers.RecalculateVoucherSum(orderId, os);
            }
        }

        /// <summary> Create button with voucher info </summary>
        /// <returns> Button with voucher info </returns>
        public static Button CreateVoucherButton(TallavanUploader uploader, string url, string voucherCode,
            string expiryDate, decimal? sum)
        {
            //Download image to icon
            var icon = new BitmapImage { CacheOption = BitmapCacheOption.OnLoad };
            // Without a URL no download is attempted and the icon is never given a source, so the
            // image column shows nothing.
            if (!string.IsNullOrEmpty(url))
            {
                // Any failure in downloading or building the URI is swallowed, so the button is
                // still built without an icon.
                try
                {
                    // BeginInit must come before UriSource is set and EndInit after it. With
                    // CacheOption OnLoad, the whole file is read at EndInit.
                    icon.BeginInit();
                    var imgPath = uploader.DownloadImage(url, voucherCode);
                    // The path returned by DownloadImage must be absolute; otherwise the Uri
                    // constructor throws and the catch below takes over.
                    icon.UriSource = new Uri(imgPath, UriKind.Absolute);
                    icon.EndInit();
                }
                catch (Exception)
                {
                }
            }

            var button = new Button
            {
                Height = 120,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                BorderBrush = Brushes.Black,
                BorderThickness = new Thickness(2, 2, 2, 2),
                Margin = new Thickness(5, 5, 5, 5),
                Tag = voucherCode
            };
            var image = new Image
            {
                Source = icon,
                Width = 100
            };
            var buttonGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Center,
                Background = Brushes.Bisque
            };
            // The fixed 120-unit first column holds the 100-wide image, and the second column
            // takes the remaining width for the text.
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(120) });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition());

            var additionalInfo = new Grid();
            additionalInfo.RowDefinitions.Add(new RowDefinition());
            additionalInfo.RowDefinitions.Add(new RowDefinition());
            additionalInfo.ColumnDefinitions.Add(new ColumnDefinition());
            // The second column gets 2* against 1*. For example, 300 units of width split into 100
            // for the sum and 200 for the expiry date.
            additionalInfo.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

            var voucherTb = new TextBlock
            {
                FontSize = 30,
                FontWeight = FontWeights.Bold,
                Margin = new Thickness(5, 5, 5, 5),
                Text = voucherCode
            };
            additionalInfo.Children.Add(voucherTb);
            // The voucher code sits in row 0, the default row, and spans both columns above the
            // sum and expiry blocks.
            Grid.SetColumnSpan(voucherTb, 2);
            Grid.SetColumn(voucherTb, 0);


            var expiryStackPanel = new StackPanel
            {
                Margin = new Thickness(5, 5, 5, 5),
                Orientation = System.Windows.Controls.Orientation.Vertical
            };

            // When there is no sum, row 1 column 0 stays empty and only the expiry block appears
            // in row 1.
            if (sum.HasValue)
            {
                var sumStackPanel = new StackPanel
                {
                    Margin = new Thickness(5, 5, 5, 5),
                    Orientation = System.Windows.Controls.Orientation.Vertical
                };
                var sumLableTb = new TextBlock
                {
                    FontSize = 18,
                    Text = Language.CreateVoucherButton_Sum
                };
                // The "#0.00" format always shows two decimals and at least one integer digit,
                // with no group separator, using the current culture's decimal mark. For example,
                // 0.5 becomes "0.50" and 1234.5 becomes "1234.50".
                var sumTb = new TextBlock
                {
                    FontSize = 18,
                    Text = sum.Value.ToString("#0.00")
                };
                sumStackPanel.Children.Add(sumLableTb);
                sumStackPanel.Children.Add(sumTb);
                additionalInfo.Children.Add(sumStackPanel);
                Grid.SetColumn(sumStackPanel, 0);
                Grid.SetRow(sumStackPanel, 1);
            }

            var expiryDateLableTb = new TextBlock
            {
                FontSize = 18,
                Text = Language.FreeVoucherWindow_ExpiryDate
            };
            var expiryDateTb = new TextBlock
            {
                FontSize = 18,
                Text = expiryDate,
                TextAlignment = TextAlignment.Right
            };

            expiryStackPanel.Children.Add(expiryDateLableTb);
            expiryStackPanel.Children.Add(expiryDateTb);
            additionalInfo.Children.Add(expiryStackPanel);
            // The expiry block goes in the wider second column of row 1, beside the optional sum.
            Grid.SetColumn(expiryStackPanel, 1);
            Grid.SetRow(expiryStackPanel, 1);

            buttonGrid.Children.Add(image);
            Grid.SetColumn(image, 0);
            buttonGrid.Children.Add(additionalInfo);
            // The image and the text grid share one row of buttonGrid and are separated only by
            // column.
            Grid.SetColumn(additionalInfo, 1);

            button.Content = buttonGrid;
            return button;
        }

        #endregion
    }
}
