/*
 * Reuses the academic-session paging against the Gradingperiods resource and returns sessions
 * keyed by sourcedId.
 */
using System.Net.Http;
using Newtonsoft.Json;
using static BaseClass;

namespace OneRosterExamples
{
    public class orGradingPeriods : _AcademicSession
    {
        public override string GetType
        {
            get
            {
                return "Gradingperiods";
            }
        }
    }
}
