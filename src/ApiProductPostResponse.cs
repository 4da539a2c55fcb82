/*
 * Adds a list of rejected entries to the base success flag and text error, where each entry gives
 * a group id, a subgroup id and an error message.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNix
{
    public class ApiProductPostResponse : DefaultResponse<string>
    {
        #region Public properties

        [JsonProperty("InvalidProductsList")]
        public List<InvalidProductsList> InvalidProductsList { get; set; }

        #endregion
    }

    public class InvalidProductsList
    {
        #region Public properties

        [JsonProperty("GroupID")]
        public long GroupId { get; set; }

        [JsonProperty("SubGroupID")]
        public long SubGroupId { get; set; }

        [JsonProperty("ErrorMessage")]
        public string ErrorMessage { get; set; }

        #endregion
    }
}
