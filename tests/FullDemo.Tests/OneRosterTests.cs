/*
 * Checks the OneRoster example readers against FakeServer: the url each asks for, paging by limit
 * and offset, the bearer and subscription-key headers, and results keyed by sourcedId with their
 * nested objects read. The last test covers Enrolments, whose static GetValues returns a list of
 * schools and reports a body that is not JSON through its static ErrorMessage.
 */
using System;
using System.Linq;
using OneRosterExamples;
using Xunit;

namespace FullDemo.Tests
{
    public class OneRosterTests
    {
        const string Root = "https://oneroster.sims.co.uk/ims/oneroster/v1p1/";

        [Fact]
        public void UsersAreReadPageByPageKeyedBySourcedId()
        {
            // A full page of 1000 rows answers offset=0 and one row answers any other offset; the
            // test expects a second request after the full page and none after the short one,
            // giving 1000 + 1 = 1001 users.
            var server = new FakeServer(r => r.RequestUri.Query.EndsWith("offset=0")
                ? "{\"users\":[" + string.Join(",", Enumerable.Range(0, 1000).Select(i => "{\"sourcedId\":\"s" + i + "\",\"role\":\"student\"}")) + "]}"
                : "{\"users\":[{\"sourcedId\":\"s1000\",\"givenName\":\"Amy\",\"role\":\"student\"}]}");

            var students = new orStudents().GetValues("tok", "key", server.Client());

            // The collection keeps each reader's own casing: Students and Terms here, classes and
            // enrollments below.
            Assert.Equal(Root + "Students?limit=1000&offset=0", server.Requests[0].RequestUri.AbsoluteUri);
            Assert.Equal(Root + "Students?limit=1000&offset=1000", server.Requests[1].RequestUri.AbsoluteUri);
            Assert.Equal("Bearer tok", server.Requests[0].Headers.Authorization.ToString());
            Assert.Equal("key", server.Requests[0].Headers.GetValues("Ocp-Apim-Subscription-Key").Single());
            Assert.Equal(1001, students.Count);
            Assert.Equal("Amy", students["s1000"].givenName);
        }

        [Fact]
        public void AcademicSessionsAreReadFromTheirWrappedList()
        {
            var server = new FakeServer(r => "{\"academicSessions\":[{\"sourcedId\":\"t1\",\"title\":\"Autumn\",\"type\":\"term\",\"startDate\":\"2026-09-01\",\"endDate\":\"2026-12-18\",\"schoolYear\":\"2027\"}]}");

            var terms = new orTerms().GetValues("tok", "key", server.Client());

            Assert.Equal(Root + "Terms?limit=1000&offset=0", server.Requests.Single().RequestUri.AbsoluteUri);
            Assert.Equal("Autumn", terms["t1"].title);
            Assert.Equal(new DateTime(2026, 9, 1), terms["t1"].startDate);
        }

        [Fact]
        public void ClassesAreReadFromTheirWrappedList()
        {
            var server = new FakeServer(r => "{\"classes\":[{\"sourcedId\":\"c1\",\"title\":\"7M\",\"course\":{\"sourcedId\":\"co1\",\"type\":\"course\"},\"school\":{\"sourcedId\":\"org1\"},\"terms\":[{\"sourcedId\":\"t1\"}]}]}");

            var classes = new Classes().GetValues("tok", "key", server.Client());

            Assert.Equal(Root + "classes?limit=1000&offset=0", server.Requests.Single().RequestUri.AbsoluteUri);
            Assert.Equal("7M", classes["c1"].title);
            Assert.Equal("org1", classes["c1"].school.sourcedId);
            // Single shows terms is read as a list of references, each holding only a sourcedId
            // here.
            Assert.Equal("t1", classes["c1"].terms.Single().sourcedId);
        }

        [Fact]
        public void EnrollmentsLinkUserClassAndSchool()
        {
            var server = new FakeServer(r => "{\"enrollments\":[{\"sourcedId\":\"e1\",\"role\":\"student\",\"primary\":\"false\",\"user\":{\"sourcedId\":\"u1\"},\"class\":{\"sourcedId\":\"c1\"},\"school\":{\"sourcedId\":\"org1\"}}]}");

            var enrollments = new orEnrollments().GetValues("tok", "key", server.Client());

            Assert.Equal(Root + "enrollments?limit=1000&offset=0", server.Requests.Single().RequestUri.AbsoluteUri);
            Assert.Equal("u1", enrollments["e1"].user.sourcedId);
            Assert.Equal("c1", enrollments["e1"].@class.sourcedId);
            Assert.Equal("org1", enrollments["e1"].school.sourcedId);
        }

        [Fact]
        public void SchoolsAreReadFromTheOrgsListEmptyForNoOrgsAndAnErrorForABodyThatIsNotJson()
        {
            // ErrorMessage is static, so it is cleared first and checked again after each call.
            Enrolments.ErrorMessage = "";
            var schools = Enrolments.GetValues("tok", "key", new FakeServer(r => "{\"orgs\":[{\"sourcedId\":\"org1\",\"name\":\"Oakfield\",\"type\":\"school\"}]}").Client());
            Assert.Equal("Oakfield", schools.Single().name);
            Assert.Equal("", Enrolments.ErrorMessage);

            // An empty orgs list is not an error: the result is empty and ErrorMessage stays as it
            // was.
            Assert.Empty(Enrolments.GetValues("tok", "key", new FakeServer(r => "{\"orgs\":[]}").Client()));
            Assert.Equal("", Enrolments.ErrorMessage);

            // A plain-text body gives an empty list and sets ErrorMessage to Error: followed by
            // that body.
            Assert.Empty(Enrolments.GetValues("tok", "key", new FakeServer(r => "Service Unavailable").Client()));
            Assert.Equal("Error: Service Unavailable", Enrolments.ErrorMessage);
        }
    }
}
