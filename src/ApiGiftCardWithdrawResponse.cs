namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Reply to a withdrawal; when refused (e.g. the balance does not cover the amount) Error
    /// says why.
    /// </summary>
    public class ApiGiftCardWithdrawResponse : DefaultResponse<string>
    {
    }
}
