using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace SYMETRO.Tests
{
    /// <summary>
    /// A real SMTP server on loopback (Debian's python3-aiosmtpd) that files each mail it receives
    /// into a maildir, where a test reads what arrived. Port 25: the old mail API knows no other.
    /// </summary>
    public sealed class SmtpServer : IDisposable
    {
        public const int Port = 25;
        readonly Process server;
        readonly string maildir = Path.Combine(Path.GetTempPath(), "maildir-" + Guid.NewGuid().ToString("N"));

        public SmtpServer()
        {
            server = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "-m aiosmtpd -n -l 127.0.0.1:" + Port + " -c aiosmtpd.handlers.Mailbox " + maildir) { UseShellExecute = false });
            for (int tries = 0; ; tries++)
            {
                try { using (new TcpClient("127.0.0.1", Port)) return; }
                catch (SocketException) when (tries < 100) { Thread.Sleep(100); }
            }
        }

        /// <summary>The raw text of each mail received so far, oldest first.</summary>
        public string[] Received()
        {
            string folder = Path.Combine(maildir, "new");
            if (!Directory.Exists(folder)) return new string[0];
            return new DirectoryInfo(folder).GetFiles().OrderBy(f => f.LastWriteTimeUtc).ThenBy(f => f.Name)
                .Select(f => File.ReadAllText(f.FullName)).ToArray();
        }

        public void Dispose()
        {
            if (!server.HasExited) server.Kill();
            server.WaitForExit();
        }
    }
}
