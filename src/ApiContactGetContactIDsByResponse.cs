using System.Collections.Generic;
using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Reply to the contact lookups. The phone and e-mail lookups fill CtcIDs (a contact may
    /// match more than once); the member number lookup fills the single CtcID. Nothing found
    /// gives an empty list or CtcID 0.
    /// </summary>
    public class ApiContactGetContactIDsByResponse : DefaultResponse<string>
    {
        #region Public properties

        [JsonProperty("CtcIDs")]
        public List<ContactIdItem> CtcIDs { get; set; }

        [JsonProperty("CtcID")]
        public long CtcID { get; set; }

        #endregion
    }

    public class ContactIdItem
    {
        #region Public properties

        [JsonProperty("CtcID")]
        public long CtcId { get; set; }

        #endregion
    }
}
