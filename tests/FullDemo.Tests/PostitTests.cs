/*
 * Tests PostitCommon's Call, CallInfo, ErrorCheck, Log and Dump against FakeServer and a temp
 * folder. Each test gets a fresh folder under the temp path and points the static Log.LogFile into
 * it. Dispose switches debug logging back off and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using PostitCommon;
using PostitCore;
using Xunit;

namespace FullDemo.Tests
{
    public class PostitTests : IDisposable
    {
        /// <summary>
        /// The Guid gives each test instance, which xUnit creates per test, its own folder.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "postit-" + Guid.NewGuid());

        public PostitTests()
        {
            // Set for every test, because the log test leaves LogFile empty and Dispose deletes
            // the folder it pointed to.
            Log.LogFile = Path.Combine(folder, "test.log");
        }

        public void Dispose()
        {
            Log.DebugState = false;
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void PostSendsTheJsonBodyWithTokenAndKey()
        {
            var server = new FakeServer(r => "done");

            string result = new Call("https://api.example/post").Post("tok", server.Client(), "key", "{\"a\":1}");

            var request = server.Requests.Single();
            Assert.Equal("done", result);
            Assert.Equal(HttpMethod.Post, request.Method);
            Assert.Equal("{\"a\":1}", server.Bodies.Single());
            Assert.Equal("application/json", request.Content.Headers.ContentType.MediaType);
            Assert.Equal("Bearer tok", request.Headers.Authorization.ToString());
            Assert.Equal("key", request.Headers.GetValues("Ocp-Apim-Subscription-Key").Single());
        }

        [Fact]
        public void BatchPostSendsMultipartMixedWithTheBatchBoundary()
        {
            var server = new FakeServer(r => "done");
            Guid batch = Guid.NewGuid();
            var call = new Call("https://api.example/$batch");
            call.SetMultiPart(batch);
            call.AddMP(new StringContent("first part"));

            Assert.Equal("done", call.BatchPost("tok", server.Client(), "key"));

            var type = server.Requests.Single().Content.Headers.ContentType;
            Assert.Equal("multipart/mixed", type.MediaType);
            // The boundary keeps its quotes and the batch_ prefix before the Guid given to
            // SetMultiPart.
            Assert.Equal("\"batch_" + batch + "\"", type.Parameters.Single(p => p.Name == "boundary").Value);
            Assert.Contains("first part", server.Bodies.Single());
            Assert.Equal("key", server.Requests.Single().Headers.GetValues("Ocp-Apim-Subscription-Key").Single());
        }

        [Fact]
        public void ExecuteThatCannotSendSetsTheErrorAndLogsIt()
        {
            var call = new Call("https://api.example/get");

            // The handler throws as a failed send would; the test expects Execute to return an
            // empty string and keep the error text.
            string result = call.Execute("tok", new FakeServer(r => throw new HttpRequestException("no route")).Client(), "key");

            Assert.Equal("", result);
            Assert.StartsWith(">>>>+Direct URL: ", call.ErrorMessage);
            Assert.Contains("no route", call.ErrorMessage);
            // The same error text must also have reached the log file.
            Assert.Contains(call.ErrorMessage, File.ReadAllText(Log.LogFile));
        }

        [Fact]
        public void SetCredentialsPostsTheClientCredentialsAndReadsTheToken()
        {
            var server = new FakeServer(r => "{\"access_token\":\"abc\",\"token_type\":\"Bearer\",\"expires_in\":3600}");
            var callInfo = new CallInfo();

            callInfo.SetCredentials(server.Client(), "client", "secret", "org1");

            Assert.Equal("abc", callInfo.bearerToken.Token);
            Assert.Equal("https://sts.sims.co.uk/connect/token", server.Requests.Single().RequestUri.AbsoluteUri);
            // The form body is url-encoded: the space in the scope becomes + and the colon of
            // orgselected:org1 becomes %3A.
            Assert.Equal("grant_type=client_credentials&client_id=client&client_secret=secret&scope=partnerserverapplication+partner&acr_values=orgselected%3Aorg1",
                server.Bodies.Single());
        }

        [Fact]
        public void ErrorCheckFailsAndLogsAnErrorPayloadAndFailsTextThatIsNotJson()
        {
            Assert.False(ErrorCheck.test("{\"statusCode\":\"401\",\"message\":\"Unauthorized\"}"));
            Assert.Contains("ErrorCode: 401 Message: Unauthorized", File.ReadAllText(Log.LogFile));
            Assert.True(ErrorCheck.test("{\"users\":[]}"));
            Assert.False(ErrorCheck.test("Service Unavailable"));
        }

        [Fact]
        public void LogAppendsDebugsOnlyWithDebugStateAndNeedsAFile()
        {
            Log.Write("first");
            Log.WriteShort("second");
            Log.Debug("hidden");
            Log.DebugState = true;
            Log.Debug("shown");

            var lines = File.ReadAllLines(Log.LogFile);
            // Three lines, since Debug writes nothing until DebugState is true; Write and Debug
            // end with a tab and the text, Debug adding <Verbose>, while WriteShort writes the
            // text alone.
            Assert.Equal(3, lines.Length);
            Assert.EndsWith("\tfirst", lines[0]);
            Assert.Equal("second", lines[1]);
            Assert.EndsWith("\t<Verbose> shown", lines[2]);

            Log.LogFile = "";
            Assert.Throws<ArgumentNullException>(() => Log.Write("lost"));
            Assert.Throws<ArgumentNullException>(() => Log.WriteShort("lost"));
        }

        [Fact]
        public void DumpWritesFilesIntoTheirFolders()
        {
            string path = Dump.File("{\"a\":1}", "a.json", Path.Combine(folder, "dump"));
            Assert.Equal("{\"a\":1}", File.ReadAllText(path));

            string later = Dump.FileForOpenLater("{\"b\":2}");
            try
            {
                // nextFile has already moved past the file just written, so the name uses one
                // less: nextFile 4 after the call means demo3.json.
                Assert.Equal("demo" + (Dump.nextFile - 1) + ".json", Path.GetFileName(later));
                Assert.Equal("{\"b\":2}", File.ReadAllText(later));
            }
            finally
            {
                // Dispose removes only the test folder, so the directory FileForOpenLater wrote
                // into is deleted here.
                Directory.Delete(Path.GetDirectoryName(later), true);
            }
        }
    }
}
