/*
 * Runs the web site in a separate server process for tests. The constructor copies web/ into a new
 * temporary folder, lays tests/data over it, and adds two assembly files from the test output to
 * its bin folder. It then picks a loopback port and calls the serve script with start. Dispose
 * calls stop for the same port and deletes the copy. Browsers from NewBrowser all point at that
 * port.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Welririx.KeywordManager.Tests.Support
{
    /// <summary>The site started as the README says, on a free loopback port, over a fresh copy of web/.</summary>
    public sealed class Site : IDisposable
    {
        public Site()
        {
            // Walks up from the test output directory to the folder that holds the serve script.
            Root = FindRoot();
            WebRoot = Path.Combine(Path.GetTempPath(), "welririx-test-" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(Root, "web"), WebRoot);
            // Same-named files from the test data overwrite those from web/.
            Copy(Path.Combine(Root, "tests", "data"), WebRoot);
            foreach (string file in new[] { "Acme.Agency.dll", "Acme.Agency.xml" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(WebRoot, "bin", file), true);
            Port = FreePort();
            // The folder path is quoted so a temporary path with spaces stays one argument.
            Run("start " + Port + " \"" + WebRoot + "\"");
        }

        public string Root { get; private set; }
        public string WebRoot { get; private set; }
        public int Port { get; private set; }

        public Uri BaseUri
        {
            get { return new Uri("http://127.0.0.1:" + Port + "/"); }
        }

        public Browser NewBrowser()
        {
            return new Browser(BaseUri);
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (dir != null && !File.Exists(Path.Combine(dir, "serve"))) dir = Path.GetDirectoryName(dir);
            if (dir == null) throw new InvalidOperationException("No serve script above " + AppDomain.CurrentDomain.BaseDirectory);
            return dir;
        }

        private static int FreePort()
        {
            var random = new Random();
            while (true)
            {
                int port = random.Next(20000, 40000);
                // Both the chosen port and the next one must be free.
                if (Free(port) && Free(port + 1)) return port;
            }
        }

        private static bool Free(int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            // Start throws SocketException when the port is already bound; Stop in finally
            // releases it either way.
            try { listener.Start(); return true; }
            catch (SocketException) { return false; }
            finally { listener.Stop(); }
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            // Copies recursively, overwriting files that already exist.
            foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            foreach (string dir in Directory.GetDirectories(from)) Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        private void Run(string arguments)
        {
            var info = new ProcessStartInfo("bash", "\"" + Path.Combine(Root, "serve") + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process process = Process.Start(info))
            {
                // Both output streams are kept so a failing command reports what it printed.
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, "serve " + arguments + ": " + output);
            }
        }

        public void Dispose()
        {
            Run("stop " + Port);
            // An IOException on delete is ignored, so Dispose does not throw and any locked files
            // are left behind.
            try { Directory.Delete(WebRoot, true); }
            catch (IOException) { }
        }
    }
}
