/*
 * Runs the shared user paging against the Users resource and returns users keyed by sourcedId.
 */
using System.Net.Http;
using Newtonsoft.Json;
using static BaseClass;


namespace OneRosterExamples
{
    public class orUsers : _BaseUsers
    {
        public override string GetType
        {
            get
            { 
                return "Users";
            }
        }
    }
}
