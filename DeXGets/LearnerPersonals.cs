/*
 * Fetches learner personal details, birth and death dates and legal names, from the Learner
 * service and returns them keyed by ExternalID. GetValues requests the first page with a $select
 * limited to those fields, then keeps following NextLink pages, adding every record to one
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace DeXGets
{
    public class LearnerPersonals : BaseClass
    {
        public class LearnerPersonals_Response
        {
            public Guid ExternalID;
            /// <summary>
            /// Nullable, so a record with no date deserializes as null instead of failing.
            /// </summary>
            public DateTime? DateOfBirth;
            [Newtonsoft.Json.JsonProperty("LegalSurname")]
            public string LegalSurname;
            public string LegalForename;
            public DateTime? DateOfDeath;
        }

        public Dictionary<Guid, LearnerPersonals_Response> GetValues(string token, string key, HttpClient httpClient)
        {
            Dictionary<Guid, LearnerPersonals_Response> returnValue = new Dictionary<Guid, LearnerPersonals_Response>();
            string url = SetURL("Learner", "LearnerPersonals?$select=ExternalID,DateOfBirth,LegalSurname,LegalForename,DateOfDeath");

            string WebResp = DoCall(url, token, httpClient, key);
            ODataResponse<LearnerPersonals_Response> jResponse = null;
            try
            {
                jResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ODataResponse<LearnerPersonals_Response>>(WebResp);

                foreach (var p in jResponse.Value)
                {
                    returnValue.Add(p.ExternalID, p);
                }

                // Stops when the service sends no NextLink; each later page URL comes from
                // GetNextLink applied to that link.
                while (!String.IsNullOrEmpty(jResponse.NextLink))
                {
                    WebResp = DoCall(GetNextLink(jResponse.NextLink), token, httpClient, key);

                    jResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ODataResponse<LearnerPersonals_Response>>(WebResp);

                    foreach (var p in jResponse.Value)
                    {
                        returnValue.Add(p.ExternalID, p);
                    }


                }
            }
            catch (Exception e)
            {
                // Reached on bad JSON or a repeated ExternalID; the records added before that
                // point are still returned.
                ErrorMessage = "Error: " + WebResp;
            }

            return returnValue;
        }
    }
}
