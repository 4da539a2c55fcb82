namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Carries only the Response flag and error text. Callers call Error.ToString(), so Error
    /// starts as "" and stays so when the reply leaves the key out.
    /// </summary>
    public class ApiLoyaltyCancelReservePointsResponse : DefaultResponse<string>
    {
        public ApiLoyaltyCancelReservePointsResponse()
        {
            Error = string.Empty;
        }
    }
}
