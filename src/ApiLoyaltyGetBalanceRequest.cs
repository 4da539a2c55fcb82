using System.Collections.Generic;
using System.Globalization;
using RestSharp;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Point and cash balance of one member: GET with ?CustomerID=, no body.
    /// </summary>
    public class ApiLoyaltyGetBalanceRequest : ARequest
    {
        public ApiLoyaltyGetBalanceRequest()
        {
            Method = Method.GET;
            EnumTallavanCommands = EnumTallavanCommands.ApiLoyaltyGetBalance;
        }

        public ApiLoyaltyGetBalanceRequest(long ctcId) : this()
        {
            QueryParams = new Dictionary<string, string>
            {
                { "CustomerID", ctcId.ToString(CultureInfo.InvariantCulture) }
            };
        }
    }
}
