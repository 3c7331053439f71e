using System;
using System.Collections.Generic;
using System.Net.Http;

namespace DeXGets
{
    /// <summary>
    /// The base of the DeX (OData) calls.
    /// </summary>
    public class BaseClass
    {
        public string ErrorMessage = "";
        string PageURL = "";

        /// <summary>
        /// The DeX url of a call to a service.
        /// </summary>
        /// <param name="service">The DeX service, such as Learner or Staff.</param>
        /// <param name="call">The entity with its query.</param>
        protected string SetURL(string service, string call)
        {
            return String.Format("https://seli00apm01.azure-api.net/ssli01/{0}/V3/{1}", service, call);
        }

        /// <summary>
        /// GET a DeX url with the bearer token and the subscription key.
        /// </summary>
        /// <returns>The body of the answer, or "" when the call fails.</returns>
        protected string DoCall(string url, string token, HttpClient httpClient, string key)
        {
            // Remembered so that GetNextLink can resolve a relative nextLink against the page that
            // returned it. Page calls on one instance must therefore not interleave.
            PageURL = url;
            return new PostitCommon.Call(url).Execute(token, httpClient, key);
        }

        /// <summary>
        /// The url of the next page: the @odata.nextLink, resolved against the page that gave it.
        /// </summary>
        protected string GetNextLink(string nextLink)
        {
            // An absolute nextLink replaces PageURL entirely. A relative one keeps PageURL's
            // scheme and host.
            return new Uri(new Uri(PageURL), nextLink).AbsoluteUri;
        }
    }

    /// <summary>
    /// The shape of one OData page: the rows under "value" and, while more rows follow, the url of
    /// the next page.
    /// </summary>
    public class ODataResponse<T>
    {
        [Newtonsoft.Json.JsonProperty("value")]
        public List<T> Value { get; set; }

        [Newtonsoft.Json.JsonProperty("@odata.nextLink")]
        public string NextLink { get; set; }
    }
}
