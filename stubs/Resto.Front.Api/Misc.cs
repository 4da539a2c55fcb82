// Stand-in of the point-of-sale host's plug-in API: attributes, exceptions, view manager, extensions.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.View;

namespace Resto.Front.Api.Attributes
{
    /// <summary>The licence module a plug-in needs: the host loads it only when its licence holds that module.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId) { ModuleId = moduleId; }
        public int ModuleId { get; }
    }
}

namespace Resto.Front.Api.Attributes.JetBrains
{
    // The plug-in imports this namespace and uses nothing from it.
    internal static class JetBrainsNamespace
    {
    }
}

namespace Resto.Front.Api.Exceptions
{
    /// <summary>The host's licence does not allow what was asked.</summary>
    public class LicenseRestrictionException : Exception
    {
        public LicenseRestrictionException(string message) : base(message) { }
    }

    public class PaymentSystemRegistrationException : Exception
    {
        public PaymentSystemRegistrationException(string message) : base(message) { }
    }

    public class ServerConnectionException : Exception
    {
        public ServerConnectionException(string message) : base(message) { }
    }

    /// <summary>Thrown by a payment system: the payment action failed; the host shows the message.</summary>
    public class PaymentActionFailedException : Exception
    {
        public PaymentActionFailedException(string message) : base(message) { }
    }

    /// <summary>Thrown by a payment system: the cashier cancelled the payment action.</summary>
    public class PaymentActionCancelledException : Exception
    {
        public PaymentActionCancelledException() : base("Payment action cancelled.") { }
    }
}

namespace Resto.Front.Api.Editors
{
    public interface IEditSession
    {
    }

    public interface ISubmittedEntities
    {
    }
}

namespace Resto.Front.Api.OperationContexts
{
    public interface INavigatingToPaymentScreenOperationContext
    {
    }
}

namespace Resto.Front.Api.Extensions
{
    public static class ProductGroupExtensions
    {
        /// <summary>The group's child groups (empty when it has none).</summary>
        public static IReadOnlyList<IProductGroup> TryGetChildGroups(this IProductGroup productGroup)
        {
            return PluginContext.Operations.TryGetChildGroupsByProductGroup(productGroup);
        }
    }
}

namespace Resto.Front.Api.UI
{
    public enum ButtonWidth
    {
        Narrow
    }

    /// <summary>The host's dialogs, shown on the cashier's screen.</summary>
    public interface IViewManager
    {
        void ShowErrorPopup(string message);
        void ShowClosePopup(string title, string message);
        bool ShowYesNoPopup(string title, string message);
        void ChangeProgressBarMessage(string message);

        /// <summary>The item picked, or default(T) when the chooser was closed.</summary>
        T ShowChooserPopup<T>(string title, IReadOnlyList<T> items, Func<T, string> textSelector, T selectedItem, ButtonWidth buttonWidth);

        /// <summary>The text typed, or null when the keyboard was dismissed.</summary>
        string ShowKeyboard(string title, string initialText = "", bool isMultiline = false, int maxLength = int.MaxValue,
            bool capitalize = false, bool onlyDigits = false);

        /// <summary>Typed text, a scanned barcode or a swiped card; null when the dialog was dismissed.</summary>
        InputDialogResult ShowExtendedKeyboardDialog(string title, string initialText, bool isMultiline, int maxLength,
            bool capitalize, bool onlyDigits, bool enableCardSlider, bool enableBarcode);
    }
}
