// Stand-in for the school's web server and the directory host: runs it on its own and prints how to reach it.
using System.Runtime.InteropServices;

namespace Stubs.School
{
    internal static class Program
    {
        private static async Task Main()
        {
            var server = new SchoolServer();
            await server.StartAsync();

            var certificate = Path.Combine(Path.GetTempPath(), "school-server-" + server.ProxyUri.Port + ".crt");
            File.WriteAllText(certificate, server.Certificate.ExportCertificatePem());

            Console.WriteLine("School server stand-in");
            Console.WriteLine("proxy:       " + server.ProxyUri);
            Console.WriteLine("certificate: " + certificate);
            Console.WriteLine("school code: " + server.SchoolCode + " (" + server.Data.Name + ", https://" + server.Data.Address + ")");
            Console.WriteLine("signs in:    " + server.Data.Parent.Name);
            Console.WriteLine("Ctrl+C (or SIGTERM) stops it.");

            var stopped = new TaskCompletionSource();
            Action<PosixSignalContext> stop = signal =>
            {
                signal.Cancel = true;
                stopped.TrySetResult();
            };
            using (PosixSignalRegistration.Create(PosixSignal.SIGINT, stop))
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, stop))
            {
                await stopped.Task;
            }
            await server.StopAsync();
            File.Delete(certificate);
        }
    }
}
