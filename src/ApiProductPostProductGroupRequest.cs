using Newtonsoft.Json;
using RestSharp;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Creates a product group; the reply carries its new id.
    /// </summary>
    public class ApiProductPostProductGroupRequest : ARequest
    {
        public ApiProductPostProductGroupRequest()
        {
            Method = Method.POST;
            EnumTallavanCommands = EnumTallavanCommands.ApiProductPostProductGroup;
        }

        #region Public properties

        [JsonProperty("GroupName")]
        public string GroupName { get; set; }

        #endregion
    }
}
