/*
 * Gets an OAuth client-credentials bearer token and makes authenticated HTTP calls to a web API,
 * blocking on each async step. CallInfo.SetCredentials fills an AuthRequest and builds a
 * BearerToken, which posts a form to the token endpoint and keeps the returned access_token. Call
 * objects then send a GET (Execute), a JSON POST (Post) or a multipart batch POST (BatchPost)
 * carrying that token and a subscription-key header. Each returns the response body as text, or ""
 * after logging a caught exception. ErrorCheck.test then decides whether a body is an error
 * payload.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PostitCommon
{
    /// <summary>
    /// Used in a CallInfo class.
    /// </summary>
    public class AuthRequest
    {
        /// <summary>
        /// Token endpoint URL; BearerToken posts its form here.
        /// </summary>
        public string STS { get; set; }
        public string Client_ID { get; set; }
        public string Secret { get; set; }
        public string Organisation_ID { get; set; }
        public string Scopes { get; set; }
        /// <summary>
        /// SetCredentials stores its subKey argument here.
        /// </summary>
        public string OCP_APIM_Key { get; set; }
        public string OCP_APIM_KeyV2 { get; set; }
    }

    /// <summary>
    /// Fetches the token during construction, so creating one makes a blocking network call.
    /// </summary>
    public class BearerToken
    {
        public string Token = "";
        public BearerToken(AuthRequest arq, HttpClient httpClient)
        {
            string grant_type = "client_credentials";
            string client_id = arq.Client_ID;
            string client_secret = arq.Secret;

            // Form fields for a client-credentials grant; acr_values joins a prefix and the
            // organisation id, so orgId "123" sends "orgselected:123".
            var x_www_form_url_encoded_content = new Dictionary<string, string>() {
                { "grant_type", grant_type },
                { "client_id", client_id },
                { "client_secret", client_secret },
                { "scope", arq.Scopes },
                { "acr_values", "orgselected:" + arq.Organisation_ID }
            };

            // The HTTP status is not checked; whatever body comes back goes to JObject.Parse,
            // which throws out of the constructor if the body is not a JSON object.
            Task<HttpResponseMessage> res = httpClient.PostAsync(arq.STS, new FormUrlEncodedContent(x_www_form_url_encoded_content));
            res.Wait();
            HttpResponseMessage result = res.Result;
            Task<String> rs = result.Content.ReadAsStringAsync();
            rs.Wait();

            string raw = rs.Result;
            JObject o = JObject.Parse(raw);

            // If the JSON has no access_token field, SelectToken gives null and Token becomes null
            // rather than "".
            Token = (string)o.SelectToken("access_token");
        }
    }



    /// <summary>
    /// One request target, reused by the GET, JSON POST and batch POST methods.
    /// </summary>
    public class Call
    {
        string URL { get; set; }
        string Name { get; set; }
        string Content_type { get; set; }
        /// <summary>
        /// Holds the most recent caught error; a later successful call does not clear it.
        /// </summary>
        public string ErrorMessage = "";
        /// <summary>
        /// Stays null until SetMultiPart runs; AddMP and BatchPost depend on it.
        /// </summary>
        MultipartContent MPContent = null;
        string BatchNumber = "";

        /// <summary>
        /// Create a call to the SIMS API
        /// </summary>
        /// <param name="Url">The full Url for this call.</param>
        public Call(string Url)
        {
            // Name is only a label that prefixes error messages.
            URL = Url;
            Name = "Direct URL";
        }

        /// <summary>
        /// Post a HttpRequest for a String or JSON response.
        /// </summary>
        /// <param name="BearerToken">An Authentication token used for the call.</param>
        /// <param name="httpClient">A HTTPClient to perform the request.</param>
        /// <param name="OCP_APIM_Key">The subscription key for sims api.landing.azure-api.net</param>
        /// <param name="Payload">The JSON payload.</param>
        /// <returns>A result string or ""</returns>
        public string Post(string BearerToken, HttpClient httpClient, string OCP_APIM_Key, string Payload)
        {
            string result = "";
            try
            {
                // new Uri throws for a relative or malformed URL; the catch below turns that into
                // a logged error and a "" result.
                var req = new HttpRequestMessage()
                {
                    RequestUri = new Uri(URL),
                    Method = HttpMethod.Post
                };

                req.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // The payload is sent as-is as a UTF-8 JSON body, so the caller must supply text
                // that is already serialised.
                req.Content = new StringContent(Payload, Encoding.UTF8, "application/json");

                req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", BearerToken);
                req.Headers.Add("Ocp-Apim-Subscription-Key", OCP_APIM_Key);

                Task<HttpResponseMessage> reqTask = httpClient.SendAsync(req);
                reqTask.Wait();
                HttpResponseMessage response = reqTask.Result;
                Task<string> read = response.Content.ReadAsStringAsync();
                // Error-status bodies are returned like any other; callers can pass the text to
                // ErrorCheck.test to spot an error payload.
                result = read.Result;
            }
            catch(Exception e)
            {
                // With Name "Direct URL" and message "x" this gives ">>>>+Direct URL: x". If
                // Log.LogFile is empty, Log.Write throws ArgumentNullException from inside this
                // catch, so the exception leaves the method.
                ErrorMessage = ">>>>+" + Name + ": " + e.Message;
                Log.Write(ErrorMessage);
            }
            return result;
        }

        /// <summary>
        /// Starts a new multipart/mixed body whose boundary is "batch_" plus the GUID; calling it
        /// again drops any parts already added.
        /// </summary>
        public void SetMultiPart(Guid batchIdString)
        {
            BatchNumber = batchIdString.ToString();
            MPContent = new MultipartContent("mixed", string.Format("batch_{0}", batchIdString));
        }
        public void AddMP(HttpContent content)
        {
            // Throws NullReferenceException if SetMultiPart has not been called first.
            MPContent.Add(content);
        }

        /// <summary>
        /// Execute a batch
        /// </summary>
        /// <param name="BearerToken">Your Auth token</param>
        /// <param name="httpClient">A HttpClient</param>
        /// <param name="OCP_APIM_Key">Your Subscription Key for SIMS</param>
        /// <returns>A string if successful.</returns>
        public string BatchPost(string BearerToken, HttpClient httpClient, string OCP_APIM_Key)
        {
            string result = "";
            try
            {
                var req = new HttpRequestMessage()
                {
                    RequestUri = new Uri(URL),
                    Method = HttpMethod.Post
                };

                // Uses the multipart body built by SetMultiPart and AddMP; if MPContent is still
                // null the POST goes out with no body. Unlike Post, no Accept header is set.
                req.Content = MPContent;

                req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", BearerToken);
                req.Headers.Add("Ocp-Apim-Subscription-Key", OCP_APIM_Key);

                Task<HttpResponseMessage> reqTask = httpClient.SendAsync(req);
                reqTask.Wait();
                HttpResponseMessage response = reqTask.Result;
                Task<string> read = response.Content.ReadAsStringAsync();
                result = read.Result;

            }
            catch(Exception e)
            {
                ErrorMessage = ">>>>+" + Name + ": " + e.Message;
                Log.Write(ErrorMessage);
            }
            return result;
        }

        /// <summary>
        /// Execute the Call.
        /// </summary>
        /// <param name="BearerToken">An Authentication token used for the call.</param>
        /// <param name="httpClient">A HTTPClient to perform the request.</param>
        /// <param name="OCP_APIM_Key">The subscription key for sims api.landing.azure-api.net</param>
        /// <returns>A string if the call is successful.</returns>
        public string Execute(string BearerToken,  HttpClient httpClient, string OCP_APIM_Key)
        {
            string result = "";
            try
            {
                var req = new HttpRequestMessage()
                {
                    RequestUri = new Uri(URL),
                    Method = HttpMethod.Get
                };

                // An Accept header is added only for a non-empty Content_type; otherwise the
                // request asks for no particular type.
                if(Content_type !=null &&  Content_type != "")
                {
                    req.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(Content_type));
                }

                req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", BearerToken);
                req.Headers.Add("Ocp-Apim-Subscription-Key", OCP_APIM_Key);

                Task<HttpResponseMessage> reqTask = httpClient.SendAsync(req);
                reqTask.Wait();
                HttpResponseMessage response = reqTask.Result;
                Task<string> read = response.Content.ReadAsStringAsync();
                result = read.Result;

            }
            catch(Exception e)
            {
                ErrorMessage = ">>>>+" + Name + ": " + e.Message;
                Log.Write(ErrorMessage);
            }
            return result;
        }
    }


    /// <summary>
    /// Holds the credentials and the bearer token obtained from them.
    /// </summary>
    public class CallInfo
    {
        public AuthRequest arq = new AuthRequest();
        public BearerToken bearerToken = null;


        public void SetCredentials(HttpClient httpClient,
                          string clientID,
                          string secret,
                          string orgId)
        {
            // Fills in a default token endpoint and subscription key, then runs the full overload.
            SetCredentials(httpClient, clientID, secret, orgId, 
                            "https://sts.sims.co.uk/connect/token",
                            "YOUR_SUBSCRIPTION_KEY");
        }

        public void SetCredentials(HttpClient httpClient,
                                  string clientID,
                                  string secret,
                                  string orgId,
                                  string sts,
                                  string subKey)
        {
            // Resets both fields first, so if the token request throws, bearerToken stays null and
            // old credentials are gone.
            arq = new AuthRequest();
            bearerToken = null;

            // Scopes are space-separated in one string, as the form's scope field expects.
            arq.Scopes = "partnerserverapplication partner";
            arq.STS = sts;
            arq.Client_ID = clientID;
            arq.Organisation_ID = orgId;
            arq.Secret = secret;
            arq.OCP_APIM_Key = subKey;
            // Blocks until the token endpoint answers; the token is then read from
            // bearerToken.Token.
            this.bearerToken = new BearerToken(arq, httpClient);
        }
    }

    /// <summary>
    /// Checks whether a response body is an error payload.
    /// </summary>
    public class ErrorCheck
    {
        public class Error
        {
            public string statusCode;
            public string message;
        }
        /// <summary>
        /// Returns true when resp is not an error payload. Example:
        /// {"statusCode":"401","message":"Unauthorized"} is logged and gives false, while
        /// {"data":1} has no statusCode and gives true.
        /// </summary>
        public static bool test(string resp)
        {
            try
            {
                Error errorPayload = JsonConvert.DeserializeObject<Error>(resp);
                if (errorPayload == null || errorPayload.statusCode == null || errorPayload.statusCode == "")
                {
                    return true;
                }
                // The error is logged and the method falls through to return false.
                Log.Write(string.Format("ErrorCode: {0} Message: {1}",errorPayload.statusCode, errorPayload.message));
            }
            catch
            {
                // Parsing failed. A body that still begins with "{" counts as non-error, while
                // plain text such as "Bad gateway" gives false.
                if(resp.StartsWith("{"))
                {
                    return true;
                }
                //it's not a payload, return false.
            }
            return false;
        }

    }
}
