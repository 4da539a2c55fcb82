using RestSharp;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Asks for the locations of the account; GET without parameters or body.
    /// </summary>
    public class ApiLocationGetRequest : ARequest
    {
        public ApiLocationGetRequest()
        {
            Method = Method.GET;
            EnumTallavanCommands = EnumTallavanCommands.ApiLocationGet;
        }
    }
}
