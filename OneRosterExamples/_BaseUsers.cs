/*
 * Fetches every user-type record, 1000 per request, from an endpoint named by a subclass's GetType
 * override, and keys the records by sourcedId. Each page is deserialized into RootUser and its
 * users list is merged in; paging continues while a page comes back full.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using static BaseClass;

namespace OneRosterExamples
{
    public class _BaseUsers
    {
        public string ErrorMessage = "";
        
        /// <summary>
        /// Empty in the base; orUsers, orStudents and orTeachers override it with their resource
        /// names.
        /// </summary>
        public virtual string GetType
        {
            get
            {
                return "";
            }

        }


        public Dictionary<string, User> GetValues(string token, string key, HttpClient httpClient)
        {
            var pageSize = 1000;
            var offset = 0;
            var results = new Dictionary<string, User>();
            RootUser root = new RootUser();

            var url = Helper.SetURL(GetType, offset, pageSize);
            var response = BaseClass.DoCall(url, token, httpClient, key);

            try
            {

                root = JsonConvert.DeserializeObject<RootUser>(response);
                foreach (var item in root.users)
                {
                    results.Add(item.sourcedId, item);
                }

                // For example, 1000 users followed by an empty page costs two calls, while 999
                // users cost one.
                while (root.users.Count == pageSize)
                {
                    offset += pageSize;
                    url = Helper.SetURL(GetType, offset, pageSize);
                    response = BaseClass.DoCall(url, token, httpClient, key);
                    root = JsonConvert.DeserializeObject<RootUser>(response);
                    foreach (var item in root.users)
                    {
                        results.Add(item.sourcedId, item);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, including a duplicate key or a null users list, ends the fetch
                // with partial results.
                ErrorMessage = "Error: " + response;
            }
            return results;
        }
    }
}
