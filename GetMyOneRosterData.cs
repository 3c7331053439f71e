/*
 * Fetches a school's roster data by running one GetValues request per resource type, each with the
 * same token, key and shared HttpClient. Load runs these requests one after another and keeps each
 * result only in a local variable, so nothing is returned to the caller. JointDemo stores three
 * credentials and issues one authenticated call for school data.
 */
using OneRosterExamples;
using System.Net.Http;

namespace FullDemo
{
    public class GetMyOneRosterData
    {
        public GetMyOneRosterData()
        {
        }

        public void Load(HttpClient httpClient, string token, string key)
        {
            Classes classes = new Classes();
            var Classes = classes.GetValues(token, key, httpClient);

            // The three user kinds are held through _BaseUsers, so only the constructed subclass
            // differs between these calls.
            _BaseUsers users = new orUsers();
            var Users = users.GetValues(token, key, httpClient);

            _BaseUsers teachers = new orTeachers();
            var Teachers = teachers.GetValues(token, key, httpClient);

            _BaseUsers students = new orStudents();
            var Students = students.GetValues(token, key, httpClient);

            // Sessions, terms and grading periods follow the same pattern through the
            // _AcademicSession base type.
            _AcademicSession academicSessions = new orAcademicSession();
            var AcademicSessions = academicSessions.GetValues(token, key, httpClient);

            _AcademicSession terms = new orTerms();
            var Terms = terms.GetValues(token, key, httpClient);

            _AcademicSession gradingPeriods = new orGradingPeriods();
            var GradingPeriods = gradingPeriods.GetValues(token, key, httpClient);

            orEnrollments enrollments = new orEnrollments();
            var Enrollments = enrollments.GetValues(token, key, httpClient);
        }
    }


    public class JointDemo
    {
        public string DeXToken = "";
        public string OneRosterToken = "";
        public string OCP_APIM_KEY = "";
        public JointDemo(string dexToken, string oneRosterToken, string ocp_APIM_key)
        {
            DeXToken = dexToken;
            OneRosterToken = oneRosterToken;
            OCP_APIM_KEY = ocp_APIM_key;
        }

        /// <summary>
        /// Returns the raw JSON text from Execute, authorised with OneRosterToken and with an empty
        /// third argument.
        /// </summary>
        public string DeXCall(HttpClient httpClient)
        {
            PostitCommon.Call newCall = new PostitCommon.Call(@"https://simsid-partner-oneroster.azurewebsites.net/ims/oneroster/v1p1/schools/");

            // Runs call and gets data returned
            var json = newCall.Execute(OneRosterToken, httpClient, "");
            return json;
        }

        public string OneRosterCall()
        {
            string json = "";

            return json;
        }


    }
}
