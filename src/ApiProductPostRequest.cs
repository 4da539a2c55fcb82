/*
 * Batch upload of products. The constructor fixes POST and the product-post command. Callers fill
 * ProductsList, and the serializer sends the list under ProductsList, each entry with its
 * description, group id and name, price and code.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using RestSharp;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Uploads products, each naming the service's product group it belongs to.
    /// </summary>
    public class ApiProductPostRequest : ARequest
    {
        public ApiProductPostRequest()
        {
            Method = Method.POST;
            EnumTallavanCommands = EnumTallavanCommands.ApiProductPost;
        }

        #region Public properties

        /// <summary>
        /// Starts empty; callers add to it.
        /// </summary>
        [JsonProperty("ProductsList")]
        public List<ProductsList> ProductsList { get; set; } = new List<ProductsList>();

        #endregion
    }

    /// <summary>
    /// One product line of the upload; each property goes out under the JSON name in its attribute.
    /// </summary>
    public class ProductsList
    {
        #region Public properties

        [JsonProperty("Description")]
        public string Description { get; set; }

        /// <summary>
        /// Id of a group at the service, as the group create call returns it.
        /// </summary>
        [JsonProperty("GroupID")]
        public long GroupId { get; set; }

        [JsonProperty("GroupName")]
        public string GroupName { get; set; }

        /// <summary>
        /// Decimal keeps the price exact and is sent as a JSON number.
        /// </summary>
        [JsonProperty("Price")]
        public decimal Price { get; set; }

        [JsonProperty("ProductCode")]
        public string ProductCode { get; set; }

        #endregion
    }
}
