/*
 * Drives TestCommunicationService against a local TestHttpServer to check what
 * CommunicationServiceBase puts on the wire and how it treats answers. The cases cover URLs and
 * headers built from request attributes, mapping of an error body, a retry after 503, a proxy
 * asking for credentials, cookies and the connectivity check. Each server callback gets the
 * zero-based index of the request, so a test can answer the first request differently from later
 * ones.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZenvoTro.Communication;
using ZenvoTro.Communication.HttpHandlers;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Business.Exceptions;
using ZenvoTro.Core.Communication;

namespace SelbeVia.Tests.Communication
{
    public class CommunicationServiceBaseTests
    {
        /// <summary>
        /// The FolderId and Tag values hold a space, a slash and an ampersand, so their escaping
        /// shows in the URL.
        /// </summary>
        private static readonly AddNoteRequest Request = new AddNoteRequest { FolderId = "a b/c", Tag = "x&y", Text = "hello" };

        [Fact]
        public async Task SendsRequestClassThroughHandlerChainAndMapsResponse()
        {
            using var server = new TestHttpServer((i, response) =>
            {
                response.StatusCode = 201;
                return "{\"id\":\"n1\",\"text\":\"hello\"}";
            });

            NoteDTO note = await TestCommunicationService.Create(server.Url).AddNoteAsync(Request);

            Assert.Equal("n1", note.Id);
            var request = Assert.Single(server.Requests);
            Assert.Equal("POST", request.Method);
            // "a b/c" fills {FolderId} as a%20b%2Fc, with the slash escaped so it stays one path
            // segment, and "x&y" fills {Tag} as x%26y. The X-Folder header gets the raw value. The
            // body holds only Text because the other two properties are JsonIgnore.
            Assert.Equal("/api/folders/a%20b%2Fc/notes?tag=x%26y", request.RawUrl);
            Assert.Equal("a b/c", request.Headers["X-Folder"]);
            // Built from the test app info and the device's OperatingSystem and OSVersion, "Linux"
            // and "6.1".
            Assert.Equal("TestProduct/1.0 (Linux 6.1)", request.Headers["User-Agent"]);
            Assert.Equal("fr-FR", request.Headers["Accept-Language"]);
            Assert.StartsWith("application/json", request.Headers["Content-Type"]);
            Assert.Equal("{\"text\":\"hello\"}", request.Body);
        }

        [Fact]
        public async Task ErrorBodyBecomesTheExceptionOfTheService()
        {
            using var server = new TestHttpServer((i, response) =>
            {
                response.StatusCode = 400;
                return "{\"errorMsg\":\"Unknown folder\",\"errorLabel\":\"FOLDER_ID_UNKNOWN\"}";
            });

            // The 400 body holds an errorLabel, so TestCommunicationService.ParseError turns it
            // into a NoteServerException.
            var ex = await Assert.ThrowsAsync<NoteServerException>(() => TestCommunicationService.Create(server.Url).AddNoteAsync(Request));

            Assert.Equal("FOLDER_ID_UNKNOWN", ex.Label);
            Assert.Equal("Unknown folder", ex.Message);
        }

        [Fact]
        public async Task ServiceUnavailableWithRetryAfterIsSentAgainAfterTheDelay()
        {
            using var server = new TestHttpServer((i, response) =>
            {
                // The first request gets 503 with no body and the second gets 201. Retry-After is
                // set on both, but only the failed first answer leads to a wait.
                response.StatusCode = i == 0 ? 503 : 201;
                response.AddHeader("Retry-After", "7");
                return i == 0 ? null : "{\"id\":\"n1\"}";
            });
            var sleeper = new TestSleeper();

            NoteDTO note = await TestCommunicationService.Create(server.Url, sleeper).AddNoteAsync(Request);

            Assert.Equal("n1", note.Id);
            // TestSleeper records the 7 second wait without waiting, and the same body is sent
            // both times.
            Assert.Equal(new[] { TimeSpan.FromSeconds(7) }, sleeper.Delays);
            Assert.Equal(new[] { "{\"text\":\"hello\"}", "{\"text\":\"hello\"}" }, server.Requests.ConvertAll(r => r.Body));
        }

        [Fact]
        public async Task ProxyAskingForCredentialsRaisesNewProxyCredentialsNeeded()
        {
            // The server stands as the proxy of the profile (and as the server behind it): it answers every request with 407
            using var proxy = new TestHttpServer((i, response) =>
            {
                response.StatusCode = 407;
                response.AddHeader("Proxy-Authenticate", "Basic realm=\"proxy\"");
                return null;
            });
            var proxyUri = new Uri(proxy.Url);
            // IsServerProxy with the host and port of the local server routes the service's
            // requests through it as a proxy.
            var profile = new ProxyProfile { Guid = Guid.NewGuid(), IsServerProxy = true, HostName = proxyUri.Host, Port = proxyUri.Port };
            var settings = new ServerSettings { ProxyProfile = profile.Guid, Profiles = new List<ProxyProfile> { profile } };
            var authenticator = new CoreProxyAuthenticator(null, new TestLoggerFactory());
            var prompts = new List<Uri>();
            authenticator.NewProxyCredentialsNeeded += (sender, e) => prompts.Add(e.ProxyUri);

            var service = TestCommunicationService.Create(proxy.Url, settings: settings, proxyAuthenticator: authenticator);
            var ex = await Assert.ThrowsAsync<ProxyAuthenticationRequiredException>(() => service.AddNoteAsync(Request));

            Assert.Equal(new[] { proxyUri }, prompts);
            Assert.Equal(proxyUri, ex.ProxyUri);
            // A request sent to a proxy carries the absolute URL, so RawUrl starts with the server
            // address. Only one request is made, with no retry after the 407.
            Assert.StartsWith(proxy.Url + "api/folders/", Assert.Single(proxy.Requests).RawUrl);
        }

        [Fact]
        public async Task CookieDeletedWithMaxAgeZeroIsNoLongerSent()
        {
            using var server = new TestHttpServer((i, response) =>
            {
                response.AppendHeader("Set-Cookie", i == 0 ? "session=abc; Path=/" : "session=; Max-Age=0; Path=/");
                return "{}";
            });
            var service = TestCommunicationService.Create(server.Url);

            for (int i = 0; i < 3; i++)
            {
                await service.AddNoteAsync(Request);
            }

            // The first request has no cookie and receives session=abc. The second sends it and
            // receives its deletion with Max-Age=0, and the third sends none. A missing header
            // reads as null from the NameValueCollection.
            Assert.Equal(new[] { null, "session=abc", null }, server.Requests.ConvertAll(r => r.Headers["Cookie"]));
        }

        [Fact]
        public async Task CookieWithoutPathIsSentToItsFolderAndAnInvalidOneIsIgnored()
        {
            using var server = new TestHttpServer((i, response) =>
            {
                if (i == 0)
                {
                    response.AppendHeader("Set-Cookie", "=no-name");
                    response.AppendHeader("Set-Cookie", "session=abc");
                }
                return "{}";
            });
            // UseCookies = false stops HttpClientHandler from managing cookies itself, so
            // CookieHandler and its CookieStore alone set the Cookie header.
            using var client = new HttpClient(new CookieHandler(new CookieStore()) { InnerHandler = new HttpClientHandler { UseCookies = false } });

            (await client.GetAsync(server.Url + "api/collects/c1/status")).EnsureSuccessStatusCode();
            (await client.PostAsync(server.Url + "api/collects/c1/cancel", null)).EnsureSuccessStatusCode();

            // "=no-name" has an empty name and is dropped. session=abc has no Path, so it takes
            // the folder of the first URL, /api/collects/c1, and is sent on to
            // /api/collects/c1/cancel.
            Assert.Equal(new[] { null, "session=abc" }, server.Requests.ConvertAll(r => r.Headers["Cookie"]));
        }

        [Fact]
        public async Task ConnectivityCheckTellsWhetherTheServerAnswers()
        {
            var server = new TestHttpServer((i, response) => null);
            var service = TestCommunicationService.Create(server.Url);

            // The server answers 200 with no body. Once it is disposed its listener is closed, and
            // the check returns false instead of throwing.
            Assert.True(await service.TryCheckServerConnectivityAsync(CancellationToken.None));
            server.Dispose();
            Assert.False(await service.TryCheckServerConnectivityAsync(CancellationToken.None));
        }
    }
}
