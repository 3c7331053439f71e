/*
 * Downloads all enrollment records using the same offset and limit paging as the other fetchers,
 * with a fixed "enrollments" path. Each page is deserialized into RootEnrollment and merged into a
 * dictionary keyed by sourcedId, until a page arrives with fewer than 1000 entries.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using static BaseClass;

namespace OneRosterExamples
{
    public class orEnrollments
    {
        public string ErrorMessage = "";
        /// <summary>
        /// Static, so every instance shares the same path segment.
        /// </summary>
        protected static string GetType = "enrollments";

        public Dictionary<string, Enrollment> GetValues(string token, string key, HttpClient httpClient)
        {
            var pageSize = 1000;
            var offset = 0;
            var results = new Dictionary<string, Enrollment>();
            // This placeholder is replaced by the first deserialization.
            RootEnrollment root = new RootEnrollment();

            var url = Helper.SetURL(GetType, offset, pageSize);
            var response = BaseClass.DoCall(url, token, httpClient, key);

            try
            {
                root = JsonConvert.DeserializeObject<RootEnrollment>(response);
                foreach (var item in root.enrollments)
                {
                    results.Add(item.sourcedId, item);
                }

                // Checks the count of the page just fetched, not the running total, so 3000
                // enrollments take four calls.
                while (root.enrollments.Count == pageSize)
                {
                    offset += pageSize;
                    url = Helper.SetURL(GetType, offset, pageSize);
                    response = BaseClass.DoCall(url, token, httpClient, key);
                    root = JsonConvert.DeserializeObject<RootEnrollment>(response);
                    foreach (var item in root.enrollments)
                    { 
                        results.Add(item.sourcedId, item);
                    }
                }
            }
            catch (Exception)
            {
                ErrorMessage = "Error: " + response;
            }



            return results;
        }
    }
}
