/*
 * Builds the member details call. The parameterless constructor fixes GET and the command. The
 * long overload chains to it, then sets CustomerID in the query string as invariant-culture text,
 * so 1207 goes as "1207" whatever the machine's culture.
 */
using System.Collections.Generic;
using System.Globalization;
using RestSharp;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Details of one member: GET with ?CustomerID=, no body.
    /// </summary>
    public class ApiLoyaltyGetCustomerDetailsRequest : ARequest
    {
        public ApiLoyaltyGetCustomerDetailsRequest()
        {
            Method = Method.GET;
            EnumTallavanCommands = EnumTallavanCommands.ApiLoyaltyGetCustomerDetails;
        }

        public ApiLoyaltyGetCustomerDetailsRequest(long customerId) : this()
        {
            QueryParams = new Dictionary<string, string>
            {
                { "CustomerID", customerId.ToString(CultureInfo.InvariantCulture) }
            };
        }
    }
}
