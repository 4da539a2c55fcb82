/*
 * Groups an uploader, order, free flag, operation service and view manager in one object; internal
 * setters let only this assembly fill it.
 */
namespace Resto.Front.Api.DalneNix.WindowTallavan
{
    public class VoucherHelper
    {
        public TallavanUploader uploader { get; internal set; }
        public Resto.Front.Api.Data.Orders.IOrder order { get; internal set; }
        public bool isFree { get; internal set; }
        public IOperationService os { get; internal set; }
        public UI.IViewManager vm { get; internal set; }
    }
}
