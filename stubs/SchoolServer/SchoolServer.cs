// Stand-in for the school's web server and the directory host: HTTPS on 127.0.0.1 behind an HTTP CONNECT front, so the app reaches it as the real hosts.
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.Hosting;

namespace Stubs.School
{
    /// <summary>
    /// The school's web server and the directory host on this machine. Use ProxyUri as the HTTP
    /// proxy and trust Certificate (it names appgateway.schools.example, *.schools.example and
    /// *.staging.schools.example); every host asked for through the proxy is answered here.
    /// </summary>
    public class SchoolServer
    {
        public const string DirectoryHost = "appgateway.schools.example";

        private WebApplication _app;
        private TcpListener _front;
        private CancellationTokenSource _stop;
        private readonly List<TcpClient> _tunnels = new List<TcpClient>();
        private int _httpsPort;

        /// <summary>The school's data; change it to change the answers.</summary>
        public SchoolData Data { get; } = new SchoolData();

        public string SchoolCode
        {
            get { return Data.Code; }
        }

        /// <summary>The self-signed certificate of the HTTPS side, made at start.</summary>
        public X509Certificate2 Certificate { get; private set; }

        /// <summary>The HTTP CONNECT front, e.g. http://127.0.0.1:40123.</summary>
        public Uri ProxyUri { get; private set; }

        public async Task StartAsync()
        {
            Certificate = MakeCertificate();

            var builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
            builder.WebHost.UseKestrelCore().ConfigureKestrel(kestrel =>
                kestrel.Listen(IPAddress.Loopback, 0, listen => listen.UseHttps(Certificate)));
            builder.Services.AddSingleton<IHostLifetime, NoLifetime>();
            _app = builder.Build();
            _app.Run(new SchoolApi(Data).Handle);
            await _app.StartAsync();
            var address = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            _httpsPort = new Uri(address).Port;

            _front = new TcpListener(IPAddress.Loopback, 0);
            _front.Start();
            ProxyUri = new Uri("http://127.0.0.1:" + ((IPEndPoint)_front.LocalEndpoint).Port);
            _stop = new CancellationTokenSource();
            _ = AcceptAsync(_stop.Token);
        }

        public async Task StopAsync()
        {
            _stop?.Cancel();
            _front?.Stop();
            lock (_tunnels)
            {
                _tunnels.ForEach(t => t.Dispose());
                _tunnels.Clear();
            }
            if (_app != null)
            {
                await _app.StopAsync();
                await _app.DisposeAsync();
                _app = null;
            }
        }

        /// <summary>
        /// Leaves the process's signals (Ctrl+C, SIGTERM) to the program that runs the server.
        /// </summary>
        private sealed class NoLifetime : IHostLifetime
        {
            public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;

            public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        }

        private static X509Certificate2 MakeCertificate()
        {
            using var key = RSA.Create(2048);
            // Each server's own name: a device's trust store keeps earlier servers' certificates,
            // and a root is looked up by its name.
            var request = new CertificateRequest("CN=School server stand-in " + Guid.NewGuid().ToString("N"), key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddDnsName(DirectoryHost);
            names.AddDnsName("*.schools.example");
            names.AddDnsName("*.staging.schools.example");
            request.CertificateExtensions.Add(names.Build());
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            using var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
            return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
        }

        private async Task AcceptAsync(CancellationToken stop)
        {
            while (!stop.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await _front.AcceptTcpClientAsync(stop);
                }
                catch (Exception)
                {
                    return;
                }
                _ = TunnelAsync(client);
            }
        }

        /// <summary>
        /// Answers "CONNECT host:port" by joining the client to the HTTPS port, whatever the host;
        /// any other request is refused, so nothing leaves this machine.
        /// </summary>
        private async Task TunnelAsync(TcpClient client)
        {
            lock (_tunnels)
            {
                _tunnels.Add(client);
            }
            try
            {
                using (client)
                using (var server = new TcpClient())
                {
                    var stream = client.GetStream();
                    var buffer = new byte[16384];
                    var length = 0;
                    int end;
                    while ((end = Encoding.ASCII.GetString(buffer, 0, length).IndexOf("\r\n\r\n", StringComparison.Ordinal)) < 0)
                    {
                        var read = await stream.ReadAsync(buffer, length, buffer.Length - length);
                        if (read == 0 || length + read == buffer.Length)
                        {
                            return;
                        }
                        length += read;
                    }

                    if (!Encoding.ASCII.GetString(buffer, 0, end).StartsWith("CONNECT ", StringComparison.OrdinalIgnoreCase))
                    {
                        await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 502 Bad Gateway\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
                        return;
                    }

                    await server.ConnectAsync(IPAddress.Loopback, _httpsPort);
                    var upstream = server.GetStream();
                    await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection Established\r\n\r\n"));
                    if (length > end + 4)
                    {
                        await upstream.WriteAsync(buffer, end + 4, length - end - 4);
                    }
                    var copies = new[] { stream.CopyToAsync(upstream), upstream.CopyToAsync(stream) };
                    await Task.WhenAny(copies);
                    // The other side fails once its socket closes; it is observed here, so it
                    // never reaches the unobserved-task handler of the app sharing this process.
                    foreach (var copy in copies)
                    {
                        _ = copy.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
                    }
                }
            }
            catch (Exception)
            {
                // A dropped connection ends its tunnel only.
            }
            finally
            {
                lock (_tunnels)
                {
                    _tunnels.Remove(client);
                }
            }
        }
    }
}
