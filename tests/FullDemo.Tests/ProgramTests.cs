/*
 * Runs the demo's entry point against one FakeServer that plays the token service, the vendor
 * management API and OneRoster, then checks the order and headers of what it sends. A second test
 * checks JointDemo's schools call. Program.httpClient is static and shared, so the test swaps in
 * the fake client and restores the real one in finally, even if Main throws.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Xunit;

namespace FullDemo.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void MainReadsEachSchoolsOneRosterDataWithItsOwnTokenAndNoneForASchoolWithoutAOneRosterClient()
        {
            string[] schools = { Guid.NewGuid().ToString(), Guid.NewGuid().ToString() };
            string noOneRoster = Guid.NewGuid().ToString();
            // The token answer names the organisation after orgselected%3A in the posted form, or
            // vendor when there is none, so each later request shows by its bearer which token it
            // used.
            var server = new FakeServer(r =>
            {
                string path = r.RequestUri.AbsolutePath;
                if (path == "/connect/token")
                {
                    string org = r.Content.ReadAsStringAsync().Result.Split("orgselected%3A")[1];
                    return "{\"access_token\":\"token-" + (org == "" ? "vendor" : org) + "\"}";
                }
                if (path.EndsWith("/GetSiteByApplication"))
                {
                    // The site without a OneRoster client sits between the two that have one, so
                    // the asserts on both schools show it is skipped without ending the loop.
                    return "[" + string.Join(",", new[] { schools[0], noOneRoster, schools[1] }.Select(s => "{\"OrganisationId\":\"" + s + "\"}")) + "]";
                }
                if (path.EndsWith("/Clients"))
                {
                    // Splitting /api/v1/partner/{app}/{org}/Clients on / gives an empty first
                    // item, so index 5 is the organisation id.
                    string org = path.Split('/')[5];
                    if (org == noOneRoster)
                    {
                        return "[{\"ClientId\":\"" + org + "-dex\",\"Secret\":\"x\"}]";
                    }
                    return "[{\"ClientId\":\"" + org + "-dex\",\"Secret\":\"x\"},{\"ClientId\":\"" + org + "-oneroster\",\"Secret\":\"y\"}]";
                }
                string collection = path.Split('/').Last();
                return collection switch
                {
                    "Users" or "Teachers" or "Students" => "{\"users\":[]}",
                    "classes" => "{\"classes\":[]}",
                    "enrollments" => "{\"enrollments\":[]}",
                    _ => "{\"academicSessions\":[]}"
                };
            });
            var realClient = Program.httpClient;
            Program.httpClient = server.Client();
            try
            {
                typeof(Program).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Program.httpClient = realClient;
            }

            Assert.Equal("https://sts.sims.co.uk/connect/token", server.Requests[0].RequestUri.AbsoluteUri);
            Assert.Equal("https://rap.sims.co.uk/api/v1/partner/" + Program.ApplicationID + "/GetSiteByApplication", server.Requests[1].RequestUri.AbsoluteUri);
            Assert.Equal("Bearer token-vendor", server.Requests[1].Headers.Authorization.ToString());
            Assert.Contains(server.Requests, r => r.RequestUri.AbsolutePath.EndsWith(noOneRoster + "/Clients"));
            // Nine OneRoster reads for each school with a OneRoster client, and none for the third
            // site.
            Assert.Equal(2 * 9, server.Requests.Count(r => r.RequestUri.Host == "oneroster.sims.co.uk"));
            foreach (string school in schools)
            {
                Assert.Contains(server.Requests, r => r.RequestUri.AbsolutePath.EndsWith(school + "/Clients") && r.Headers.Authorization.Parameter == "token-vendor");
                // Only the client whose id ends in -oneroster is used for the data token, sent
                // with its own secret y.
                Assert.Contains(server.Bodies, b => b.Contains("client_id=" + school + "-oneroster&client_secret=y"));
                var reads = server.Requests.Where(r => r.RequestUri.Host == "oneroster.sims.co.uk" && r.Headers.Authorization.Parameter == "token-" + school).ToList();
                Assert.All(reads, r => Assert.Equal(Program.OCP_Key, r.Headers.GetValues("Ocp-Apim-Subscription-Key").Single()));
                // The exact order of the nine reads; Students is asked for twice and
                // academicSessions by that name.
                Assert.Equal(new[] { "Students", "classes", "Users", "Teachers", "Students", "academicSessions", "Terms", "Gradingperiods", "enrollments" },
                    reads.Select(r => r.RequestUri.AbsolutePath.Split('/').Last()));
            }
        }

        [Fact]
        public void JointDemoReadsTheSchoolsWithTheOneRosterToken()
        {
            var server = new FakeServer(r => "[{\"sourcedId\":\"org1\"}]");

            string json = new JointDemo("dex", "oneroster", "key").DeXCall(server.Client());

            Assert.Equal("[{\"sourcedId\":\"org1\"}]", json);
            // DeXCall sends the second constructor argument as its bearer and returns the body
            // unchanged.
            Assert.Equal("https://simsid-partner-oneroster.azurewebsites.net/ims/oneroster/v1p1/schools/", server.Requests.Single().RequestUri.AbsoluteUri);
            Assert.Equal("Bearer oneroster", server.Requests.Single().Headers.Authorization.ToString());
        }
    }
}
