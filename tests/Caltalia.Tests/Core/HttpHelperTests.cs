using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Caltalia.Core.Http;
using Newtonsoft.Json;
using Xunit;

namespace Caltalia.Tests.Core
{
    /// <summary>
    /// BaseHttpHelper against a real listener on 127.0.0.1.
    /// </summary>
    public class HttpHelperTests : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _url;
        private readonly TestHttpHelper _helper = new TestHttpHelper();

        private string _method, _contentType, _cookie, _body;
        private int _status = 200;
        private string _reply = "";

        public HttpHelperTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _url = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(_url);
            _listener.Start();
            Task.Run(Serve);
        }

        public void Dispose() => _listener.Close();

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                _method = context.Request.HttpMethod;
                _contentType = context.Request.ContentType;
                _cookie = context.Request.Headers["Cookie"];
                using (var reader = new StreamReader(context.Request.InputStream))
                    _body = await reader.ReadToEndAsync();
                context.Response.StatusCode = _status;
                var bytes = Encoding.UTF8.GetBytes(_reply);
                await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        [Fact]
        public async Task ReplyIsReadAsXmlForXmlRootTypesAndAsJsonOtherwise()
        {
            _reply = "<token><secret>S1</secret><user guid=\"P1\"/></token>";
            var token = await _helper.Fetch<XmlToken>(HttpMethod.Get, _url + "gettoken?device_id=d");
            Assert.Equal(("S1", "P1"), (token.Secret, token.User.Guid));

            _reply = "[{\"valid\":true},{\"valid\":false}]";
            var results = await _helper.Fetch<JsonResult[]>(HttpMethod.Get, _url + "verify");
            Assert.Equal(new[] { true, false }, Array.ConvertAll(results, r => r.Valid));
        }

        [Fact]
        public async Task FormBodyJsonBodyAndCookiesAreSentAsGiven()
        {
            var cookies = new Dictionary<string, string> { { "SessionSecureA", "a=b" }, { "ASP.NET_SessionId", "s1" } };
            await _helper.Send(HttpMethod.Post, _url + "graphql", cookies, body: new Dictionary<string, string> { { "data", "{ app_styles { name } }" } });
            Assert.Equal("POST", _method);
            Assert.StartsWith("application/x-www-form-urlencoded", _contentType);
            Assert.Equal("data=%7B+app_styles+%7B+name+%7D+%7D", _body);
            Assert.Equal("SessionSecureA=a=b; ASP.NET_SessionId=s1", _cookie);

            _reply = "[101,102]";
            var ids = await _helper.Fetch<int[]>(HttpMethod.Post, _url + "ids", null, null, new { Ids = new[] { 1, 2 } });
            Assert.Equal(new[] { 101, 102 }, ids);
            Assert.StartsWith("application/json", _contentType);
            Assert.Equal("{\"Ids\":[1,2]}", _body);
            Assert.Null(_cookie);
        }

        [Fact]
        public async Task UnauthorizedRaisesUnauthorizedAccessAndOtherFailuresHttpRequestExceptionOrNoDownload()
        {
            _status = 401;
            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => _helper.Fetch<JsonResult>(HttpMethod.Get, _url + "api/v2/x?ffauth_secret=s"));
            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => _helper.FetchByteArray(HttpMethod.Get, _url + "file"));

            _status = 500;
            var error = await Assert.ThrowsAsync<HttpRequestException>(() => _helper.Send(HttpMethod.Get, _url + "x?ffauth_secret=s"));
            Assert.DoesNotContain("ffauth_secret", error.Message);
            Assert.Null(await _helper.FetchByteArray(HttpMethod.Get, _url + "file"));

            _status = 200;
            _reply = "PNG";
            Assert.Equal(Encoding.UTF8.GetBytes("PNG"), await _helper.FetchByteArray(HttpMethod.Post, _url + "profilepic.aspx"));
        }

        private class TestHttpHelper : BaseHttpHelper
        {
            public TestHttpHelper()
            {
                _clientHelper = new HttpClientHelper();
            }
        }

        [XmlRoot("token")]
        public class XmlToken
        {
            [XmlElement("secret")]
            public string Secret { get; set; }
            [XmlElement("user")]
            public XmlUser User { get; set; }
        }

        public class XmlUser
        {
            [XmlAttribute("guid")]
            public string Guid { get; set; }
        }

        public class JsonResult
        {
            [JsonProperty("valid")]
            public bool Valid { get; set; }
        }
    }
}
