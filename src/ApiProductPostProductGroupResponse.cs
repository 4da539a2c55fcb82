/*
 * Adds the returned product group id, typed as an int, to the base success flag and error.
 */
using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNix
{
    public class ApiProductPostProductGroupResponse : DefaultResponse<string>
    {
        #region Public properties

        [JsonProperty("idProductGroup")]
        public int idProductGroup { get; set; }

        #endregion
    }
}
