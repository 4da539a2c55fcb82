using System.Collections.Generic;
using RestSharp;

namespace Resto.Front.Api.DalneNix
{
    /// <summary>
    /// Product groups of one exact name: GET with ?GroupName=, no body. The name goes into the
    /// query string unencoded, as CreateRequest adds every query value.
    /// </summary>
    public class ApiProductGetProductGroupsRequest : ARequest
    {
        public ApiProductGetProductGroupsRequest()
        {
            Method = Method.GET;
            EnumTallavanCommands = EnumTallavanCommands.ApiProductGetProductGroups;
        }

        public ApiProductGetProductGroupsRequest(string groupName) : this()
        {
            QueryParams = new Dictionary<string, string>
            {
                { "GroupName", groupName }
            };
        }
    }
}
