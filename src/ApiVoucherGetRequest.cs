using System.Collections.Generic;
using RestSharp;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Looks a voucher up by its code: GET with ?VoucherCode=, no body.
    /// </summary>
    public class ApiVoucherGetRequest : ARequest
    {
        public ApiVoucherGetRequest()
        {
            Method = Method.GET;
            EnumTallavanCommands = EnumTallavanCommands.ApiVoucherGet;
        }

        public ApiVoucherGetRequest(string voucherCode) : this()
        {
            QueryParams = new Dictionary<string, string>
            {
                { "VoucherCode", voucherCode }
            };
        }
    }
}
