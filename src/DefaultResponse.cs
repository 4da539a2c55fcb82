using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Common base of all replies: a success flag plus an error payload whose type varies per
    /// endpoint.
    /// </summary>
    public class DefaultResponse<T>
    {
        #region Public properties

        /// <summary>
        /// When false, read Error for the reason; the other fields may be unset.
        /// </summary>
        [JsonProperty("Response")]
        public bool Response { get; set; }

        [JsonProperty("error")]
        public T Error { get; set; }

        #endregion
    }
}
