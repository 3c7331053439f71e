using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

// The tests share static fields (Log.LogFile, Program.httpClient): run them one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace FullDemo.Tests
{
    /// <summary>
    /// An in-process HttpMessageHandler: it records each request with its body and answers with the body the test gives.
    /// </summary>
    public class FakeServer : HttpMessageHandler
    {
        public List<HttpRequestMessage> Requests = new List<HttpRequestMessage>();
        public List<string> Bodies = new List<string>();
        Func<HttpRequestMessage, string> Answer;

        public FakeServer(Func<HttpRequestMessage, string> answer)
        {
            Answer = answer;
        }

        public HttpClient Client()
        {
            // Every client made here wraps this one handler, so requests from all of them land in
            // the same lists.
            return new HttpClient(this);
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Requests.Add(request);
            // A request without content records "", so Bodies[i] always belongs to Requests[i].
            Bodies.Add(request.Content == null ? "" : await request.Content.ReadAsStringAsync());
            // Every answer is 200 OK. Failures are simulated by throwing from the answer function
            // or by returning text that is not JSON.
            return new HttpResponseMessage(System.Net.HttpStatusCode.OK) { Content = new StringContent(Answer(request)) };
        }
    }
}
