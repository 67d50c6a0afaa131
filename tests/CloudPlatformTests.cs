/*
 * Tests CloudPlatform's HTTP calls against a local HttpListener that accepts one request, records
 * its method, path with query, content type and body, and answers with a chosen status and text.
 * Each test creates its server before making the call, then compares the returned text and awaits
 * the recorded request. SendRequest carries its JSON in the body, while StartExperiment and
 * ExpStep put their values in the query string and send an empty body. Every call is expected as a
 * POST with a UTF-8 JSON content type.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

// The scene stand-in is static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CloudPlatformTests
{
    /// <summary>
    /// Serves one request on 127.0.0.1 at a free port, records it and answers with the status and text.
    /// </summary>
    private sealed class RecordingServer
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly string url;
        /// <summary>
        /// Completes once the single request has been answered; awaiting it gives the request as
        /// the server saw it.
        /// </summary>
        public readonly Task<(string method, string pathAndQuery, string contentType, string body)> received;

        public RecordingServer(HttpStatusCode status, string answer)
        {
            // Port 0 makes the system pick a free port; the probe is stopped straight away so
            // HttpListener can take the same port under the http prefix.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            listener.Prefixes.Add(url);
            listener.Start();
            // Serve is started in the constructor, so the listener is already waiting for a
            // request before any test call is made.
            received = Serve(status, answer);
        }

        private async Task<(string, string, string, string)> Serve(HttpStatusCode status, string answer)
        {
            HttpListenerContext context = await listener.GetContextAsync();
            string body = await new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEndAsync();
            byte[] answerBytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = (int)status;
            await context.Response.OutputStream.WriteAsync(answerBytes);
            context.Response.Close();
            // Stopping after the first response means the server answers one request only.
            listener.Stop();
            // RawUrl holds the path and the query undecoded, which lets the tests check parameter
            // order and encoding.
            return (context.Request.HttpMethod, context.Request.RawUrl, context.Request.ContentType, body);
        }
    }

    [Fact]
    public async Task SendRequestPostsTheJsonAsUtf8AndReturnsTheAnswer()
    {
        RecordingServer server = new RecordingServer(HttpStatusCode.OK, "{\"code\":0}");

        string answer = await CloudPlatform.SendRequest(server.url + "exp/data", "{\"name\":\"阀门\"}");

        Assert.Equal("{\"code\":0}", answer);
        Assert.Equal(("POST", "/exp/data", "application/json;charset=utf-8", "{\"name\":\"阀门\"}"), await server.received);
    }

    [Fact]
    public async Task StartExperimentSendsItsParametersInTheQueryStringInOrder()
    {
        RecordingServer server = new RecordingServer(HttpStatusCode.OK, "record 42");

        string answer = await CloudPlatform.StartExperiment(server.url + "exp/start", "7", "1001");

        Assert.Equal("record 42", answer);
        // subID is sent as 0 and the key comes last, although neither is passed in.
        Assert.Equal(("POST", "/exp/start?itemID=7&subID=0&userAutoid=1001&key=YOUR_PLATFORM_KEY", "application/json;charset=utf-8", ""),
            await server.received);
    }

    [Fact]
    public async Task ExpStepSendsTheStepInTheQueryString()
    {
        RecordingServer server = new RecordingServer(HttpStatusCode.OK, "ok");

        string answer = await CloudPlatform.ExpStep(server.url + "exp/step", "42", "3", "10", "关闭 阀门&a=b", "30");

        Assert.Equal("ok", answer);
        // The step text is percent-encoded as UTF-8, with the space as %20 rather than +, and &
        // and = as %26 and %3D, so it stays one parameter; mode and type are added with fixed
        // values.
        Assert.Equal(("POST", "/exp/step?recordid=42&stepnum=3&stepscore=10&stepdesc=%E5%85%B3%E9%97%AD%20%E9%98%80%E9%97%A8%26a%3Db&totalScore=30&mode=3&type=study",
            "application/json;charset=utf-8", ""), await server.received);
    }

    [Fact]
    public async Task AnErrorStatusStillGivesTheAnswerText()
    {
        RecordingServer server = new RecordingServer(HttpStatusCode.InternalServerError, "server error");

        // A 500 answer does not throw; its body is returned just as on success.
        Assert.Equal("server error", await CloudPlatform.SendRequest(server.url, "{}"));
    }
}
