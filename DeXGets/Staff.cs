/*
 * Fetches staff records whose CurrentStatus is Current from the Staff service and returns them
 * keyed by ExternalID. The query has no $select, so each returned property whose name matches a
 * field of StaffIdentifiers_Response is filled and the rest are ignored by the deserializer.
 * GetValues follows each NextLink page until none remains.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace DeXGets
{
    public class StaffIdentifiers : BaseClass
    {
        public class StaffIdentifiers_Response
        {
            public Guid ExternalID;
            public string Forename;
            public string Surname;
            public string GenderCategory;
            public string Title;
            public string Photograph;
            public string StaffCode;
            /// <summary>
            /// Nullable, so an absent or null value stays null rather than being read as false.
            /// </summary>
            public bool? DoNotCommunicate;
            public string CurrentStatus;
            public string WorkTelephone;
            public string WorkEmail;
        }


        public Dictionary<Guid, StaffIdentifiers_Response> GetValues(string token, string key, HttpClient httpClient)
        {
            Dictionary<Guid, StaffIdentifiers_Response> returnValue = new Dictionary<Guid, StaffIdentifiers_Response>();
            string url = SetURL("Staff", "StaffIdentifiers?$filter=CurrentStatus eq 'Current'");

            string WebResp = DoCall(url, token, httpClient, key);
            ODataResponse<StaffIdentifiers_Response> jResponse = null;
            try
            {
                jResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ODataResponse<StaffIdentifiers_Response>>(WebResp);

                foreach (var p in jResponse.Value)
                {
                    returnValue.Add(p.ExternalID, p);
                }

                // Paging stops when NextLink is null or empty; each page's records join the same
                // dictionary.
                while (!String.IsNullOrEmpty(jResponse.NextLink))
                {
                    WebResp = DoCall(GetNextLink(jResponse.NextLink), token, httpClient, key);

                    jResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ODataResponse<StaffIdentifiers_Response>>(WebResp);

                    foreach (var p in jResponse.Value)
                    {
                        returnValue.Add(p.ExternalID, p);
                    }


                }

            }
            catch (Exception e)
            {
                // Any parse error or repeated ExternalID lands here, keeping the raw response in
                // ErrorMessage and returning whatever was gathered.
                ErrorMessage = "Error: " + WebResp;
            }
            
            return returnValue;
        }
    }
}
