/*
 * Pages through one academic-session endpoint, chosen by a subclass's GetType override, and
 * collects the records keyed by sourcedId. Requests go through Helper.SetURL and BaseClass.DoCall,
 * and each page's academicSessions list is read from BaseClass.RootAcademicSession.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;

namespace OneRosterExamples
{
    public class _AcademicSession
    {
        public string ErrorMessage = "";

        /// <summary>
        /// The base returns an empty segment, so subclasses supply the real resource name.
        /// </summary>
        public virtual string GetType
        {
            get
            {
                return "";
            }
        }

        public Dictionary<string, BaseClass.AcademicSession> GetValues(string token, string key, HttpClient httpClient)
        {
            var pageSize = 1000;
            var offset = 0;
            var results = new Dictionary<string, BaseClass.AcademicSession>();
            var lstResults = new List<BaseClass.AcademicSession>();

            var url = Helper.SetURL(GetType, offset, pageSize);
            var response = BaseClass.DoCall(url, token, httpClient, key);

            try
            {
                lstResults = JsonConvert.DeserializeObject<BaseClass.RootAcademicSession>(response).academicSessions;
                foreach (var item in lstResults)
                {
                    results.Add(item.sourcedId, item);
                }

                // Paging stops at the first page holding fewer than 1000 items; a missing
                // academicSessions list or a duplicate sourcedId throws and is caught below.
                while (lstResults.Count == pageSize)
                {
                    offset += pageSize;
                    url = Helper.SetURL(GetType, offset, pageSize);
                    response = BaseClass.DoCall(url, token, httpClient, key);
                    lstResults = JsonConvert.DeserializeObject<BaseClass.RootAcademicSession>(response).academicSessions;
                    foreach (var item in lstResults)
                    {
                        results.Add(item.sourcedId, item);
                    }
                }
            }
            catch (Exception)
            {
                // Records already added stay in the returned dictionary.
                ErrorMessage = "Error: " + response;
            }



            return results;
        }

    }
}
