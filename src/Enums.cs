using System.Runtime.Serialization;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Payment methods the loyalty service knows; the PaymentTypes setting maps host payment type
    /// names onto them ("Name,Method").
    /// </summary>
    public enum EnumPaymentMethods
    {
        Other,
        Card,
        Cash,
        Internet
    }

    /// <summary>
    /// Order types the loyalty service knows; the OrderTypes setting maps host order type names
    /// onto them ("Name,Type").
    /// </summary>
    public enum EnumOrderTypes
    {
        InStore,
        Collection,
        Delivery
    }

    /// <summary>
    /// Outcome of a plug-in window, read by its caller after the window has closed.
    /// </summary>
    public enum EnumWindowState
    {
        New,
        Yes,
        No,
        Cancel,
        AddMember,
        DeleteMember,
        Payment
    }

    /// <summary>
    /// Where a window was opened from.
    /// </summary>
    public enum EnumScreenType
    {
        OrderEditScreen,
        Order,
        FromPayments,
        FromOrderEditScreen
    }
}

namespace Resto.Front.Api.DalneNix.Enums
{
    /// <summary>
    /// Button sets of the confirm window; Ok and Cancel carry the labels shown on their buttons.
    /// </summary>
    public enum EnumConfirmWindowDialog
    {
        YesNo,
        OkCancel,
        YesNoCancel,
        [EnumMember(Value = "Ok")]
        Ok,
        [EnumMember(Value = "Cancel")]
        Cancel
    }
}
