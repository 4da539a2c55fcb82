#pragma warning disable 1591

namespace Resto.Front.Api.DalneNix.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Language {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Language() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resto.Front.Api.DalneNix.Resources.Language", typeof(Language).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string TallavanLoyalty_AddButtonToOrderEditScreen_OrderHadIikoDiscountRemoveIt {
            get {
                return ResourceManager.GetString("TallavanLoyalty_AddButtonToOrderEditScreen_OrderHadIikoDiscountRemoveIt", resourceCulture);
            }
        }

        public static string TallavanLoyalty_AddButtonToPaymentScreen_OrderHadOtherDiscount {
            get {
                return ResourceManager.GetString("TallavanLoyalty_AddButtonToPaymentScreen_OrderHadOtherDiscount", resourceCulture);
            }
        }

        public static string TallavanLoyalty_NavigatingToPaymentScreenSubscribe_Voucher0CantbeCanceledOperationHalted {
            get {
                return ResourceManager.GetString("TallavanLoyalty_NavigatingToPaymentScreenSubscribe_Voucher0CantbeCanceledOperationH" +
                        "alted", resourceCulture);
            }
        }

        public static string TallavanLoyalty_NavigatingToPaymentScreenSubscribe_VoucherCantBeAppliedNoConditionVoucherDeletedOperationCanceled {
            get {
                return ResourceManager.GetString("TallavanLoyalty_NavigatingToPaymentScreenSubscribe_VoucherCantBeAppliedNoConditionVou" +
                        "cherDeletedOperationCanceled", resourceCulture);
            }
        }

        public static string TallavanLoyalty_NavigatingToPaymentScreenSubscribe_WhenYouUseLoyaltyOtherDiscountProhibited {
            get {
                return ResourceManager.GetString("TallavanLoyalty_NavigatingToPaymentScreenSubscribe_WhenYouUseLoyaltyOtherDiscountPro" +
                        "hibited", resourceCulture);
            }
        }
        
        public static string TallavanUploader_Login_ConnectionEstablished {
            get {
                return ResourceManager.GetString("TallavanUploader_Login_ConnectionEstablished", resourceCulture);
            }
        }
        
        public static string TallavanUploader_Login_NoConnection {
            get {
                return ResourceManager.GetString("TallavanUploader_Login_NoConnection", resourceCulture);
            }
        }
        
        public static string Add {
            get {
                return ResourceManager.GetString("Add", resourceCulture);
            }
        }
        
        public static string AddButtonToOrderEditScreen_AreDeleteGuestFromOrder {
            get {
                return ResourceManager.GetString("AddButtonToOrderEditScreen_AreDeleteGuestFromOrder", resourceCulture);
            }
        }
        
        public static string AddButtonToOrderEditScreen_ClientNotFound {
            get {
                return ResourceManager.GetString("AddButtonToOrderEditScreen_ClientNotFound", resourceCulture);
            }
        }
        
        public static string AddButtonToOrderEditScreen_DoAction {
            get {
                return ResourceManager.GetString("AddButtonToOrderEditScreen_DoAction", resourceCulture);
            }
        }
        
        public static string AddButtonToOrderEditScreen_GettingDataFromTallavan {
            get {
                return ResourceManager.GetString("AddButtonToOrderEditScreen_GettingDataFromTallavan", resourceCulture);
            }
        }
        
        public static string AddButtonToOrderEditScreen_Guest {
            get {
                return ResourceManager.GetString("AddButtonToOrderEditScreen_Guest", resourceCulture);
            }
        }
        
        public static string AddButtonToOrderEditScreen_GuestFoundAtTallavan {
            get {
                return ResourceManager.GetString("AddButtonToOrderEditScreen_GuestFoundAtTallavan", resourceCulture);
            }
        }
        
        public static string AddButtonToOrderEditScreen_ReadQrOrEnterMemberId {
            get {
                return ResourceManager.GetString("AddButtonToOrderEditScreen_ReadQrOrEnterMemberId", resourceCulture);
            }
        }
        
        public static string AddOrDeleteVoucherInOrder_NoGoodsInOrder {
            get {
                return ResourceManager.GetString("AddOrDeleteVoucherInOrder_NoGoodsInOrder", resourceCulture);
            }
        }
        
        public static string AddToStackPanel_AreYouSureToDeleteVoucher0 {
            get {
                return ResourceManager.GetString("AddToStackPanel_AreYouSureToDeleteVoucher0", resourceCulture);
            }
        }
        
        public static string AddToStackPanel_Warning {
            get {
                return ResourceManager.GetString("AddToStackPanel_Warning", resourceCulture);
            }
        }
        
        public static string AddToStackPanel_WoLimit {
            get {
                return ResourceManager.GetString("AddToStackPanel_WoLimit", resourceCulture);
            }
        }
        
        public static string BtnAdd_OnClick_CanAddedJustClientVouchers {
            get {
                return ResourceManager.GetString("BtnAdd_OnClick_CanAddedJustClientVouchers", resourceCulture);
            }
        }
        
        public static string BtnAdd_OnClick_CanAddingJustFreeVouchers {
            get {
                return ResourceManager.GetString("BtnAdd_OnClick_CanAddingJustFreeVouchers", resourceCulture);
            }
        }
        
        public static string BtnAdd_OnClick_Error {
            get {
                return ResourceManager.GetString("BtnAdd_OnClick_Error", resourceCulture);
            }
        }
        
        public static string BtnAdd_OnClick_NoMoreVouchersInOneOrder {
            get {
                return ResourceManager.GetString("BtnAdd_OnClick_NoMoreVouchersInOneOrder", resourceCulture);
            }
        }
        
        public static string BtnAdd_OnClick_UnknownError {
            get {
                return ResourceManager.GetString("BtnAdd_OnClick_UnknownError", resourceCulture);
            }
        }
        
        public static string BtnAdd_OnClick_VoucherAlreadyRegistred {
            get {
                return ResourceManager.GetString("BtnAdd_OnClick_VoucherAlreadyRegistred", resourceCulture);
            }
        }
        
        public static string BtnAdd_OnClick_VoucherNotFound {
            get {
                return ResourceManager.GetString("BtnAdd_OnClick_VoucherNotFound", resourceCulture);
            }
        }
        
        public static string btnNo_Content {
            get {
                return ResourceManager.GetString("btnNo.Content", resourceCulture);
            }
        }
        
        public static string btnOther_Content {
            get {
                return ResourceManager.GetString("btnOther.Content", resourceCulture);
            }
        }
        
        public static string btnPayHeader_ContentPaymentBtn {
            get {
                return ResourceManager.GetString("btnPayHeader.ContentPaymentBtn", resourceCulture);
            }
        }

        public static string btnVouchers_Content {
            get {
                return ResourceManager.GetString("btnVouchers.Content", resourceCulture);
            }
        }

        public static string btnYes_Content {
            get {
                return ResourceManager.GetString("btnYes.Content", resourceCulture);
            }
        }
        
        public static string CashChequePrintingSubscribe_Balance {
            get {
                return ResourceManager.GetString("CashChequePrintingSubscribe_Balance", resourceCulture);
            }
        }
        
        public static string CashChequePrintingSubscribe_CardNo {
            get {
                return ResourceManager.GetString("CashChequePrintingSubscribe_CardNo", resourceCulture);
            }
        }
        
        public static string CollectData_CantUseMoreThanOnePaymentByTallavan {
            get {
                return ResourceManager.GetString("CollectData_CantUseMoreThanOnePaymentByTallavan", resourceCulture);
            }
        }
        
        public static string CollectData_CardExistInOrder {
            get {
                return ResourceManager.GetString("CollectData_CardExistInOrder", resourceCulture);
            }
        }
        
        public static string CollectData_ErrorUserNotFoundPaymentCanceled {
            get {
                return ResourceManager.GetString("CollectData_ErrorUserNotFoundPaymentCanceled", resourceCulture);
            }
        }
        
        public static string CollectData_UserNotAddedInOrderDoYouWantAddNow {
            get {
                return ResourceManager.GetString("CollectData_UserNotAddedInOrderDoYouWantAddNow", resourceCulture);
            }
        }
        
        public static string CreateVoucherButton_Sum {
            get {
                return ResourceManager.GetString("CreateVoucherButton_Sum", resourceCulture);
            }
        }
        
        public static string FreeVoucherWindow_ExpiryDate {
            get {
                return ResourceManager.GetString("FreeVoucherWindow_ExpiryDate", resourceCulture);
            }
        }

        public static string Label_Birtday {
            get {
                return ResourceManager.GetString("Label.Birtday", resourceCulture);
            }
        }

        public static string Label_Content {
            get {
                return ResourceManager.GetString("Label.Content", resourceCulture);
            }
        }

        public static string Label_ContentCash {
            get {
                return ResourceManager.GetString("Label.ContentCash", resourceCulture);
            }
        }

        public static string Label_ContentClose {
            get {
                return ResourceManager.GetString("Label.ContentClose", resourceCulture);
            }
        }

        public static string Label_ContentDelete {
            get {
                return ResourceManager.GetString("Label.ContentDelete", resourceCulture);
            }
        }

        public static string Label_ContentEmal {
            get {
                return ResourceManager.GetString("Label.ContentEmal", resourceCulture);
            }
        }

        public static string Label_ContentPoints {
            get {
                return ResourceManager.GetString("Label.ContentPoints", resourceCulture);
            }
        }

        public static string lblVoucher_MouseLeftButtonDown_EnterVoucherNumber {
            get {
                return ResourceManager.GetString("lblVoucher_MouseLeftButtonDown_EnterVoucherNumber", resourceCulture);
            }
        }
        
        public static string LoadProductsToTallavan_ErrorWhileDataWasTransfered {
            get {
                return ResourceManager.GetString("LoadProductsToTallavan_ErrorWhileDataWasTransfered", resourceCulture);
            }
        }
        
        public static string LoadProductsToTallavan_GetDataFromIiko {
            get {
                return ResourceManager.GetString("LoadProductsToTallavan_GetDataFromIiko", resourceCulture);
            }
        }
        
        public static string LoadProductsToTallavan_NoConnection {
            get {
                return ResourceManager.GetString("LoadProductsToTallavan_NoConnection", resourceCulture);
            }
        }
        
        public static string LoadProductsToTallavan_TransferDataToTallavan {
            get {
                return ResourceManager.GetString("LoadProductsToTallavan_TransferDataToTallavan", resourceCulture);
            }
        }
        
        public static string MenuHelper_UserCantBeDeletetBecausePaymentExist {
            get {
                return ResourceManager.GetString("MenuHelper_UserCantBeDeletetBecausePaymentExist", resourceCulture);
            }
        }
        
        public static string NavigatingToPaymentScreenSubscribe_RemoveGiftCards {
            get {
                return ResourceManager.GetString("NavigatingToPaymentScreenSubscribe_RemoveGiftCards", resourceCulture);
            }
        }
        
        public static string NavigatingToPaymentScreenSubscribe_Voucher0NotCanceledOperationHalted {
            get {
                return ResourceManager.GetString("NavigatingToPaymentScreenSubscribe_Voucher0NotCanceledOperationHalted", resourceCulture);
            }
        }
        
        public static string NavigatingToPaymentScreenSubscribe_WorkingWithVouchers {
            get {
                return ResourceManager.GetString("NavigatingToPaymentScreenSubscribe_WorkingWithVouchers", resourceCulture);
            }
        }
        
        public static string OnPaymentAdded_CardBalance {
            get {
                return ResourceManager.GetString("OnPaymentAdded_CardBalance", resourceCulture);
            }
        }
        
        public static string OnPaymentAdded_CardBalanseIsNull {
            get {
                return ResourceManager.GetString("OnPaymentAdded_CardBalanseIsNull", resourceCulture);
            }
        }
        
        public static string OnPaymentAdded_GuestBalance {
            get {
                return ResourceManager.GetString("OnPaymentAdded_GuestBalance", resourceCulture);
            }
        }
        
        public static string OnPaymentAdded_GuestNotRegistredInOrder {
            get {
                return ResourceManager.GetString("OnPaymentAdded_GuestNotRegistredInOrder", resourceCulture);
            }
        }
        
        public static string OnPaymentAdded_OperationFailedNoDataToReturn {
            get {
                return ResourceManager.GetString("OnPaymentAdded_OperationFailedNoDataToReturn", resourceCulture);
            }
        }
        
        public static string OnPaymentAdded_SumNotEntered {
            get {
                return ResourceManager.GetString("OnPaymentAdded_SumNotEntered", resourceCulture);
            }
        }
        
        public static string OrderEditScreenWindow_Balance {
            get {
                return ResourceManager.GetString("OrderEditScreenWindow_Balance", resourceCulture);
            }
        }
        
        public static string OrderEditScreenWindow_Cash {
            get {
                return ResourceManager.GetString("OrderEditScreenWindow_Cash", resourceCulture);
            }
        }
        
        public static string OrderEditScreenWindow_Delete {
            get {
                return ResourceManager.GetString("OrderEditScreenWindow_Delete", resourceCulture);
            }
        }
        
        public static string OrderEditScreenWindow_EarnPoints {
            get {
                return ResourceManager.GetString("OrderEditScreenWindow_EarnPoints", resourceCulture);
            }
        }
        
        public static string OrderEditScreenWindow_FirstName {
            get {
                return ResourceManager.GetString("OrderEditScreenWindow_FirstName", resourceCulture);
            }
        }
        
        public static string OrderEditScreenWindow_LastName {
            get {
                return ResourceManager.GetString("OrderEditScreenWindow_LastName", resourceCulture);
            }
        }
        
        public static string OrderEditScreenWindow_OK {
            get {
                return ResourceManager.GetString("OrderEditScreenWindow_OK", resourceCulture);
            }
        }
        
        public static string OrderEditScreenWindow_Value {
            get {
                return ResourceManager.GetString("OrderEditScreenWindow_Value", resourceCulture);
            }
        }
        
        public static string OrderEditScreenWindow_VoucherCode {
            get {
                return ResourceManager.GetString("OrderEditScreenWindow_VoucherCode", resourceCulture);
            }
        }

        public static string Pay_NotAllVouchersRedeemRepeat {
            get {
                return ResourceManager.GetString("Pay_NotAllVouchersRedeemRepeat", resourceCulture);
            }
        }

        public static string Pay_NotAllVouchersReedem {
            get {
                return ResourceManager.GetString("Pay_NotAllVouchersReedem", resourceCulture);
            }
        }

        public static string PluginMenu_GuestCheckIn {
            get {
                return ResourceManager.GetString("PluginMenu_GuestCheckIn", resourceCulture);
            }
        }
        
        public static string PluginMenu_VouchersAction {
            get {
                return ResourceManager.GetString("PluginMenu_VouchersAction", resourceCulture);
            }
        }
        
        public static string ReturnPayment_NoResponseFromServer {
            get {
                return ResourceManager.GetString("ReturnPayment_NoResponseFromServer", resourceCulture);
            }
        }
        
        public static string ReturnPayment_NotAllVoucherReturned {
            get {
                return ResourceManager.GetString("ReturnPayment_NotAllVoucherReturned", resourceCulture);
            }
        }
        
        public static string ReturnPayment_NotAllVouchersReturnedRepeat {
            get {
                return ResourceManager.GetString("ReturnPayment_NotAllVouchersReturnedRepeat", resourceCulture);
            }
        }
        
        public static string ReturnPayment_ReturnPaymentWarning {
            get {
                return ResourceManager.GetString("ReturnPayment_ReturnPaymentWarning", resourceCulture);
            }
        }
        
        public static string ReturnPaymentWithoutOrderNotImplemented {
            get {
                return ResourceManager.GetString("ReturnPaymentWithoutOrderNotImplemented", resourceCulture);
            }
        }
        
        public static string VouchersOperation {
            get {
                return ResourceManager.GetString("VouchersOperation", resourceCulture);
            }
        }
    }
}
#pragma warning restore 1591
