/*
 * Narrows the academicSessions fetcher to the Terms resource and keeps its paging and error
 * handling.
 */
using System.Net.Http;
using Newtonsoft.Json;
using static BaseClass;

namespace OneRosterExamples
{
    public class orTerms : orAcademicSession
    {
        public override string GetType
        {
            get
            {
                return "Terms";
            }
        }

    }
}
