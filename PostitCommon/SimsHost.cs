using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace PostitCommon
{
    /// <summary>
    /// Sends every request to the host named by the SIMS_HOST setting, with its path and query unchanged.
    /// When SIMS_HOST is not set the real addresses are used.
    /// </summary>
    public class SimsHostHandler : DelegatingHandler
    {
        public SimsHostHandler() : base(new HttpClientHandler())
        {
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Read on every request, so a change takes effect without a new client.
            string host = Environment.GetEnvironmentVariable("SIMS_HOST");
            if (!string.IsNullOrEmpty(host))
            {
                // Only the scheme, host and port come from SIMS_HOST. Any path it holds is
                // dropped, because PathAndQuery starts with "/".
                request.RequestUri = new Uri(new Uri(host), request.RequestUri.PathAndQuery);
            }
            return base.SendAsync(request, cancellationToken);
        }
    }
}
