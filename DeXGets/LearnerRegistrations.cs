/*
 * Fetches learner registration identifiers, admission number and unique pupil number, from the
 * Learner service and returns them keyed by ExternalID. GetValues reads the first page, then
 * follows each NextLink until the service sends none, adding every record to a single dictionary.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace DeXGets
{
    public class LearnerRegistrations : BaseClass
    {
        public class LearnerRegistrations_Response
        {
            public Guid ExternalID;
            public string AdmissionNumber;
            public string UniquePupilNumber;
        }
        
        public Dictionary<Guid, LearnerRegistrations_Response> GetValues(string token, string key, HttpClient httpClient)
        {
            Dictionary<Guid, LearnerRegistrations_Response> returnValue = new Dictionary<Guid, LearnerRegistrations_Response>();
            string url = SetURL("Learner", "LearnerRegistrations?$select=ExternalID,AdmissionNumber,UniquePupilNumber&");
            

            string WebResp = DoCall(url, token, httpClient, key);
            ODataResponse<LearnerRegistrations_Response> jResponse = null;
            try
            {
                jResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ODataResponse<LearnerRegistrations_Response>>(WebResp);

                foreach(var lr in jResponse.Value)
                {
                    // A second record with the same ExternalID makes Add throw, which ends the
                    // load through the catch below.
                    returnValue.Add(lr.ExternalID, lr);
                }

                while (!String.IsNullOrEmpty(jResponse.NextLink))
                {
                    // Each continuation call reuses the token, key and HttpClient of the first
                    // request.
                    WebResp = DoCall(GetNextLink(jResponse.NextLink), token, httpClient, key);

                    jResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ODataResponse<LearnerRegistrations_Response>>(WebResp);

                    foreach (var lr in jResponse.Value)
                    {
                        returnValue.Add(lr.ExternalID, lr);
                    }

                    
                }
            }
            catch (Exception e)
            {
                // The response text that failed is stored in ErrorMessage; callers must check it,
                // since the returned dictionary alone does not show the failure.
                ErrorMessage = "Error: " + WebResp;
            }

            return returnValue;
        }
    }
}
