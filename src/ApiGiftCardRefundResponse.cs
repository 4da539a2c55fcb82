namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Reply to a refund onto a gift card.
    /// </summary>
    public class ApiGiftCardRefundResponse : DefaultResponse<string>
    {
    }
}
