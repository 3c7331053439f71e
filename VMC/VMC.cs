using System;
using System.Net.Http;

namespace VMC
{
    /// <summary>
    /// The vendor management API's token.
    /// </summary>
    public class VMCToken
    {
        public static string ClientID = "YOUR_VENDOR_CLIENT_ID";
        public static string Secret = "YOUR_VENDOR_CLIENT_SECRET";

        /// <summary>
        /// Get a client credentials token from the SIMS STS for the vendor's own client.
        /// </summary>
        /// <param name="httpClient">A HttpClient to perform the request.</param>
        /// <returns>The bearer token.</returns>
        public static string VendorManagementToken(HttpClient httpClient)
        {
            PostitCommon.CallInfo callInfo = new PostitCommon.CallInfo();
            // No organisation id is given, so the token is for the vendor's own client rather than
            // a school.
            callInfo.SetCredentials(httpClient, ClientID, Secret, "");
            // Blocks on the STS call. An answer without access_token gives null.
            return callInfo.bearerToken.Token;
        }
    }

    /// <summary>
    /// A school's tokens.
    /// </summary>
    public class SchoolTokens
    {
        /// <summary>
        /// Get a client credentials token from the SIMS STS for a school's OneRoster client.
        /// </summary>
        /// <param name="httpClient">A HttpClient to perform the request.</param>
        /// <param name="clientId">The school's client id, from the vendor management API.</param>
        /// <param name="secret">The client's secret.</param>
        /// <param name="organisationId">The school's organisation id.</param>
        /// <returns>The bearer token.</returns>
        public static string SchoolOneRosterDataAccessToken(HttpClient httpClient, string clientId, string secret, string organisationId)
        {
            PostitCommon.CallInfo callInfo = new PostitCommon.CallInfo();
            // The organisation id selects the school in the token request. The four-argument
            // overload stores the default subscription key.
            callInfo.SetCredentials(httpClient, clientId, secret, organisationId);
            return callInfo.bearerToken.Token;
        }
    }

    /// <summary>
    /// A site of GetSiteByApplication's answer.
    /// </summary>
    public class Customer
    {
        /// <summary>
        /// Newtonsoft fills public fields by name, so these names must match the JSON fields, case
        /// aside.
        /// </summary>
        public Guid OrganisationId;
    }

    /// <summary>
    /// A client of a site's Clients answer.
    /// </summary>
    public class Credential
    {
        public string ClientId;
        public string Secret;
    }
}
