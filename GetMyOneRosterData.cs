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

            _BaseUsers bu = new orUsers();
            var Users = bu.GetValues(token, key, httpClient);

            _BaseUsers bt = new orTeachers();
            var Teachers = bt.GetValues(token, key, httpClient);

            _BaseUsers bs = new orStudents();
            var Students = bs.GetValues(token, key, httpClient);

            _AcademicSession ba = new orAcademicSession();
            var AcademicSessions = ba.GetValues(token, key, httpClient);

            _AcademicSession bar = new orTerms();
            var Terms = bar.GetValues(token, key, httpClient);

            _AcademicSession bag = new orGradingPeriods();
            var GradingPeriods = bag.GetValues(token, key, httpClient);

            orEnrollments be = new orEnrollments();
            var Enrollments = be.GetValues(token, key, httpClient);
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
