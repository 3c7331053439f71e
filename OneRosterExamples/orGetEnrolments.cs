/*
 * Makes one unpaged request to the Schools resource and returns the orgs from the response as a
 * list.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using static BaseClass;

namespace OneRosterExamples
{
    public class Enrolments
    {
        protected static string Type = "Schools";
        /// <summary>
        /// Static, so a failure in any call stays visible to every later caller.
        /// </summary>
        public static string ErrorMessage = "";
        public static List<School> GetValues(string token, string key, HttpClient httpClient)
        {
            var results = new List<School>();
            var url = Helper.SetURL(Type);
            var response = BaseClass.DoCall(url, token, httpClient, key);

            try
            {
                // An exact empty-orgs reply skips deserialization, and the method returns the
                // empty list.
                if (response != "{\"orgs\":[]}")
                {
                    results = JsonConvert.DeserializeObject<RootOrg>(response).orgs;
                }
            }
            catch
            {
                ErrorMessage = "Error: " + response;
            }

            return results;
        }
    }
}
