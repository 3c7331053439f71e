/*
 * Walks each site linked to the application. It gets a vendor token, lists the sites, reads each
 * site's client credentials, and exchanges a credential whose ClientId contains "oneroster" for a
 * site data token. That token then drives the roster loads for the site. One static HttpClient
 * built on a custom handler is reused for every request.
 */
using System;
using System.Collections.Generic;

namespace FullDemo
{
    public class Program
    {
        public static string OCP_Key = "YOUR_OCP_APIM_SUBSCRIPTION_KEY";
        public static string ApplicationID = "YOUR_APPLICATION_ID";

        public static PostitCommon.CallInfo callInfo = new PostitCommon.CallInfo();

        // ****** Http Client for HTTPs Call ******* ***********************************
        public static System.Net.Http.HttpClient httpClient = new System.Net.Http.HttpClient(new PostitCommon.SimsHostHandler());

        static void Main(string[] args)
        {

            // The log path is set before the first request so that every call after it can write
            // to this file.
            PostitCommon.Log.LogFile = @"c:\temp\demo.log";

            // First need to Authorise with Vendor API Portal for your token
            string _vendorManagementToken = VMC.VMCToken.VendorManagementToken(httpClient);

            // I need to know the organisationId - So use the Vendor Management API
            PostitCommon.Call getSchools = new PostitCommon.Call($"https://rap.sims.co.uk/api/v1/partner/{ApplicationID}/GetSiteByApplication");

            // Runs call and gets data returned
            string schoolsJson = getSchools.Execute(_vendorManagementToken, httpClient, "");
            var mySchools = Newtonsoft.Json.JsonConvert.DeserializeObject<List<VMC.Customer>>(schoolsJson);

            // If the response body deserializes to null, for example a JSON "null", this loop
            // throws.
            foreach (var school in mySchools)
            {
                PostitCommon.Call getOrgCredentials = new PostitCommon.Call($"https://rap.sims.co.uk/api/v1/partner/{ApplicationID}/{school.OrganisationId}/Clients");

                // Runs call and gets data returned
                string credentialsJson = getOrgCredentials.Execute(_vendorManagementToken, httpClient, "");

                var myOrgCred = Newtonsoft.Json.JsonConvert.DeserializeObject<List<VMC.Credential>>(credentialsJson);

                string oneRosterToken = "";
                // Every credential is checked, and the match is case-sensitive. If several
                // ClientIds contain "oneroster", the token from the last one is kept.
                foreach (var cred in myOrgCred)
                {
                    if (cred.ClientId.Contains("oneroster"))
                        oneRosterToken = VMC.SchoolTokens.SchoolOneRosterDataAccessToken(httpClient
                                        , cred.ClientId
                                        , cred.Secret
                                        , school.OrganisationId.ToString()
                                        );
                }
                // A site with no matching credential, or whose exchange gave an empty token, is
                // skipped before any roster request is made.
                if (string.IsNullOrEmpty(oneRosterToken))
                    continue;

                OneRosterExamples.orStudents students = new OneRosterExamples.orStudents();
                // Students are fetched here and again inside Load below, both times with the same
                // token and key.
                var Students = students.GetValues(oneRosterToken, OCP_Key, httpClient);

                GetMyOneRosterData oneRosterData = new GetMyOneRosterData();
                oneRosterData.Load(httpClient, oneRosterToken, OCP_Key);
            }
        }
    }
}
