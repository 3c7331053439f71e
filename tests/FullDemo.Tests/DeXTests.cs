/*
 * Checks the DeX example readers against FakeServer. Each reader first sends its own $filter and
 * $select, then follows the @odata.nextLink of each page, and its rows come back keyed by
 * ExternalID. A relative nextLink is resolved against the url of the page that gave it, while an
 * absolute one is requested as it stands.
 */
using System;
using System.Linq;
using DeXGets;
using Xunit;

namespace FullDemo.Tests
{
    public class DeXTests
    {
        /// <summary>
        /// The DeX base that SetURL builds, before the service name.
        /// </summary>
        const string Root = "https://seli00apm01.azure-api.net/ssli01/";
        static readonly Guid First = Guid.NewGuid(), Second = Guid.NewGuid();

        [Fact]
        public void LookupIsFilteredTypedAndFollowsARelativeNextLink()
        {
            // Any request whose query contains skip gets the last page, which has no nextLink; the
            // first request gets one row and the relative link LearnerLookups?$skip=1.
            var server = new FakeServer(r => r.RequestUri.Query.Contains("skip")
                ? "{\"value\":[{\"ExternalID\":\"" + Second + "\",\"LookupType\":\"Title\",\"Description\":\"Mr\"}]}"
                : "{\"value\":[{\"ExternalID\":\"" + First + "\",\"LookupType\":\"Title\",\"Description\":\"Miss\"}],\"@odata.nextLink\":\"LearnerLookups?$skip=1\"}");

            var titles = new LearnerTitlesLookup().GetValues("tok", "key", server.Client());

            // Unescaped before comparing, since the spaces of the filter are percent-encoded in
            // AbsoluteUri.
            Assert.Equal(Root + "Learner/V3/LearnerLookups?$filter=LookupType eq 'Title'&$select=ExternalID,LookupType,Description",
                Uri.UnescapeDataString(server.Requests[0].RequestUri.AbsoluteUri));
            // Resolving LearnerLookups?$skip=1 against Learner/V3/LearnerLookups?$filter=...
            // replaces only the last segment and the query, which gives this url.
            Assert.Equal(Root + "Learner/V3/LearnerLookups?$skip=1", server.Requests[1].RequestUri.AbsoluteUri);
            Assert.Equal("Title", titles[First].Type);
            Assert.Equal("Mr", titles[Second].Description);
        }

        [Fact]
        public void LearnerPersonalsReadTheLegalSurname()
        {
            var server = new FakeServer(r => "{\"value\":[{\"ExternalID\":\"" + First + "\",\"LegalSurname\":\"Brown\",\"LegalForename\":\"Amy\",\"DateOfBirth\":\"2019-03-02\"}]}");

            var learners = new LearnerPersonals().GetValues("tok", "key", server.Client());

            // StartsWith because only the entity and the start of $select are pinned; Single shows
            // no further page is asked for when the answer has no nextLink.
            Assert.StartsWith(Root + "Learner/V3/LearnerPersonals?$select=", server.Requests.Single().RequestUri.AbsoluteUri);
            Assert.Equal("Brown", learners[First].LegalSurname);
            Assert.Equal(new DateTime(2019, 3, 2), learners[First].DateOfBirth);
        }

        [Fact]
        public void LearnerRegistrationsAreRead()
        {
            var server = new FakeServer(r => "{\"value\":[{\"ExternalID\":\"" + First + "\",\"AdmissionNumber\":\"001001\",\"UniquePupilNumber\":\"A123\"}]}");

            var registrations = new LearnerRegistrations().GetValues("tok", "key", server.Client());

            Assert.StartsWith(Root + "Learner/V3/LearnerRegistrations?$select=", server.Requests.Single().RequestUri.AbsoluteUri);
            Assert.Equal("001001", registrations[First].AdmissionNumber);
        }

        [Fact]
        public void CurrentStaffFollowAnAbsoluteNextLinkAsItStands()
        {
            // Another host, so the test shows the link is not rebuilt on the DeX base: resolving
            // an absolute link keeps it whole.
            const string next = "https://next.example/ssli01/Staff/V3/StaffIdentifiers?$skip=1";
            var server = new FakeServer(r => r.RequestUri.Host == "next.example"
                ? "{\"value\":[{\"ExternalID\":\"" + Second + "\",\"Surname\":\"Khan\"}]}"
                : "{\"value\":[{\"ExternalID\":\"" + First + "\",\"Surname\":\"Smith\"}],\"@odata.nextLink\":\"" + next + "\"}");

            var staff = new StaffIdentifiers().GetValues("tok", "key", server.Client());

            Assert.Equal(Root + "Staff/V3/StaffIdentifiers?$filter=CurrentStatus eq 'Current'", Uri.UnescapeDataString(server.Requests[0].RequestUri.AbsoluteUri));
            Assert.Equal(next, server.Requests[1].RequestUri.AbsoluteUri);
            Assert.Equal(new[] { "Smith", "Khan" }, staff.Values.Select(s => s.Surname));
        }
    }
}
