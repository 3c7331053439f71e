/*
 * Downloads every class record from the roster service one page at a time and returns the records
 * keyed by sourcedId. GetValues builds each page address with Helper.SetURL, fetches it with
 * BaseClass.DoCall, and deserializes the JSON into ClassRoot and Classes_Response. Any failure
 * stops the download and leaves the raw response in ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;

namespace OneRosterExamples
{
    public class Classes
    {
        /// <summary>
        /// Set only when GetValues fails, to "Error: " plus the last response text; GetValues never
        /// clears it.
        /// </summary>
        public string ErrorMessage = "";
        /// <summary>
        /// Path segment appended to the service base path.
        /// </summary>
        private string GetType = "classes";

        public class ClassRoot
        {
            public List<Classes_Response> classes { get; set; }
        }

        public class Classes_Response
        {
            public string sourcedId { get; set; }
            public string status { get; set; }
            public DateTime dateLastModified { get; set; }
            public string title { get; set; }
            public string classCode { get; set; }
            public string classType { get; set; }
            public string location { get; set; }
            public object course { get; set; }
            public List<BaseClass.Org> orgs { get; set; }
            public List<object> grades { get; set; }
            public List<object> subjects { get; set; }
            public BaseClass.School school { get; set; }
            public List<BaseClass.AcademicSession> terms { get; set; }
            public List<object> subjectCodes { get; set; }
            public List<object> resources { get; set; }
        }

        /// <summary>
        /// Returns whatever was gathered before a failure; a repeated sourcedId makes
        /// Dictionary.Add throw, which ends paging early.
        /// </summary>
        public Dictionary<string, Classes_Response> GetValues(string token, string key, HttpClient httpClient)
        {
            var pageSize = 1000;
            var offset = 0;
            var results = new Dictionary<string, Classes_Response>();


            var url = Helper.SetURL(GetType, offset, pageSize);
            var response = BaseClass.DoCall(url, token, httpClient, key);

            try
            {
                ClassRoot root = JsonConvert.DeserializeObject<ClassRoot>(response);
                foreach (var item in root.classes)
                {
                    results.Add(item.sourcedId, item);
                }

                // A full page means more may follow. With 2500 classes the pages hold 1000, 1000
                // and 500, and the loop stops after the third call. With exactly 2000, a fourth,
                // empty page ends it.
                while (root.classes.Count == pageSize)
                {
                    offset += pageSize;
                    url = Helper.SetURL(GetType, offset, pageSize);
                    response = BaseClass.DoCall(url, token, httpClient, key);
                    root = JsonConvert.DeserializeObject<ClassRoot>(response);
                    foreach (var item in root.classes)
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
