/*
 * Code-behind for a confirmation window: a dialog kind chooses which buttons show, and the button
 * pressed is left in WindowStateLocal. Construction loads the XAML, sets the state to New and
 * copies the host terminal's cultures onto the current thread. The dialog constructor then hides
 * or relabels buttons, and the two longer constructors also keep a basket-redeem or voucher
 * response. Header and Message are copied into text boxes when the window loads, and each button
 * handler stores its result and closes the window.
 */
using System.Threading;
using System.Windows;
using Resto.Front.Api.DalneNix.Enums;

namespace Resto.Front.Api.DalneNix.WindowTallavan
{
    public partial class ConfirmWindow
    {
        #region Class constructors

        public ConfirmWindow()
        {
            // Loads the XAML; it must run before anything touches btnYes, btnNo, btnOther or the
            // text boxes.
            InitializeComponent();

            // New marks that no button has been pressed, and it stays New if the window closes
            // without a button handler running.
            WindowStateLocal = EnumWindowState.New;

            // Определение текущей культуры
            var hostTerminalSettings = PluginContext.Operations.GetHostTerminalSettings();
            // This sets the culture of the whole calling thread, so it stays in effect for later
            // code on that thread after the window closes.
            Thread.CurrentThread.CurrentCulture = hostTerminalSettings.Culture;
            Thread.CurrentThread.CurrentUICulture = hostTerminalSettings.UICulture;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the XAML is loaded and the state is New
        /// before the switch adjusts the buttons.
        /// </summary>
        public ConfirmWindow(EnumConfirmWindowDialog dialog):this()
        {
            // A dialog value that matches no case leaves every button as the XAML defines it.
            switch (dialog)
            {
                case EnumConfirmWindowDialog.YesNo:
                    btnOther.Visibility = Visibility.Hidden;
                    break;
                case EnumConfirmWindowDialog.OkCancel:
                    btnOther.Visibility = Visibility.Hidden;
                    // Relabels the Yes and No buttons, so pressing Cancel still sets WindowStateLocal
                    // to No, not Cancel.
                    btnYes.Content = EnumConfirmWindowDialog.Ok.GetEnumMemberValue();
                    btnNo.Content = EnumConfirmWindowDialog.Cancel.GetEnumMemberValue();
                    break;
                case EnumConfirmWindowDialog.YesNoCancel:
                    // All three buttons show: Yes, Cancel and No.
                    btnYes.Visibility = Visibility.Visible;
                    btnNo.Visibility = Visibility.Visible;
                    btnOther.Visibility = Visibility.Visible;
                    break;
                case EnumConfirmWindowDialog.Ok:
                case EnumConfirmWindowDialog.Cancel:
                    btnYes.Visibility = Visibility.Hidden;
                    btnNo.Visibility = Visibility.Hidden;
                    // Single button: it sets WindowStateLocal to Cancel whether labelled Ok or left as
                    // Cancel.
                    if (dialog == EnumConfirmWindowDialog.Ok) btnOther.Content = EnumConfirmWindowDialog.Ok.GetEnumMemberValue();
                    break;
            }
        }

        /// <summary>
        /// this(dialog) has already set up the buttons before the response is kept.
        /// </summary>
        public ConfirmWindow(EnumConfirmWindowDialog dialog, ApiBasketRedeemBenefitResponse redeemResponse) : this(dialog)
        {
            this.redeemResponse = redeemResponse;
        }

        public ConfirmWindow(EnumConfirmWindowDialog dialog, ApiVoucherGetResponse voucherResponse) : this(dialog)
        {
            this.voucherResponse = voucherResponse;
        }
        #endregion

        #region Public properties

        public string Header { get; set; }

        public string Message { get; set; }

        #endregion

        #region Private fields

        private ApiBasketRedeemBenefitResponse redeemResponse;
        private ApiVoucherGetResponse voucherResponse;

        /// <summary>
        /// Public so code outside the window can read which button closed it (Yes, No or Cancel),
        /// or New if none did.
        /// </summary>
        public EnumWindowState WindowStateLocal;

        #endregion

        #region Private methods

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            WindowStateLocal = EnumWindowState.Yes;
            // The result is stored before Close, so it is already set when the window's closing
            // and closed events run.
            Close();
        }

        private void btnOther_Click(object sender, RoutedEventArgs e)
        {
            WindowStateLocal = EnumWindowState.Cancel;
            Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            WindowStateLocal = EnumWindowState.No;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Header and Message are read only here, when the window loads, so they must be set
            // before then; null or empty values leave the XAML's text in place.
            if (!string.IsNullOrEmpty(Header))
            {
                tbxHeader.Text = Header;
            }
            if (!string.IsNullOrEmpty(Message))
            {
                tbxMessage.Text = Message;
            }
        }
        #endregion
    }
}
