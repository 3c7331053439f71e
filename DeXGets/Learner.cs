/*
 * Loads learner lookup lists, such as location types, meal types and titles, from an OData
 * endpoint and returns each list keyed by ExternalID. Each subclass constructor calls SetLookUp to
 * fix the service and lookup type, and the URL property turns those into a filtered query, so
 * GetValues depends on that call having run first. GetValues reads the first page, then follows
 * each NextLink, gathering every record into one dictionary.
 */
using System;
using System.Collections.Generic;

namespace DeXGets
{
    public class LearnerLocationTypeLookup : BaseLookups 
    {
        public LearnerLocationTypeLookup() : base()
        {
            SetLookUp("Learner", "LocationType");
        }
    }


    public class BaseLookups : BaseClass
    {
        public Guid ExternalID;
        /// <summary>
        /// Filled from the service's LookupType property, which is also the field the query filters
        /// on.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("LookupType")]
        public string Type;
        public string Description;

        string Service;
        /// <summary>
        /// Both are set only by SetLookUp; Table becomes the filter value and Service is passed to
        /// SetURL.
        /// </summary>
        string Table;

        public void SetLookUp(string service, string table)
        {
            Service = service;
            Table = table;
        }
        protected string URL
        {
            get
            {
                // For Table "MealType" this gives LearnerLookups?$filter=LookupType eq
                // 'MealType'&$select=ExternalID,LookupType,Description.
                string top = String.Format("LearnerLookups?$filter=LookupType eq '{0}'&$select=ExternalID,LookupType,Description", Table);
                return SetURL(Service, top);
            }
        }

        public Dictionary<Guid, BaseLookups> GetValues(string token, string key, System.Net.Http.HttpClient httpClient)
        {
            var returnValue = new Dictionary<Guid, BaseLookups>();
            string WebResp = DoCall(URL, token, httpClient, key);
           ODataResponse<BaseLookups> jResponse = null;
            try
            {
                jResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ODataResponse<BaseLookups>>(WebResp);

                foreach (var lt in jResponse.Value)
                {
                    // Add throws on a repeated ExternalID, which jumps to the catch and stops
                    // paging.
                    returnValue.Add(lt.ExternalID, lt);
                }

                while (!String.IsNullOrEmpty(jResponse.NextLink))
                {
                    WebResp = DoCall(GetNextLink(jResponse.NextLink), token, httpClient, key);
                    jResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ODataResponse<BaseLookups>>(WebResp);

                    foreach (var lr in jResponse.Value)
                    {
                        returnValue.Add(lr.ExternalID, lr);
                    }
                }
            }
            catch (Exception e)
            {
                // After any parse or add failure, the raw response is kept in ErrorMessage and the
                // partly filled dictionary is still returned.
                ErrorMessage = "Error: " + WebResp;
            }

            return returnValue;
        }

    }

    public class LearnerMealTypeLookup : BaseLookups
    {
        public LearnerMealTypeLookup(): base()
        {
            SetLookUp("Learner", "MealType");
        }
    }

    public class LearnerTitlesLookup : BaseLookups
    {
        public LearnerTitlesLookup() : base()
        {
            SetLookUp("Learner", "Title");
        }
    }

    public class ReferenceClass
    {
        public Guid ExternalID;
        public string Type;        
    }

}
