/*
 * Maps a product group listing: the base success flag and text error, plus a list of groups, each
 * with a group id, a brand id and a name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNix
{
    public class ApiProductGetProductGroupsResponse : DefaultResponse<string>
    {
        #region Public properties

        [JsonProperty("listProductGroup")]
        public List<ListProductGroup> ListProductGroup { get; set; }

        #endregion
    }

    public class ListProductGroup
    {
        #region Public properties

        [JsonProperty("GroupID")]
        public long GroupId { get; set; }

        [JsonProperty("BrandID")]
        public long BrandId { get; set; }

        [JsonProperty("GroupName")]
        public string GroupName { get; set; }

        #endregion
    }
}
