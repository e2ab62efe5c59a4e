/*
 * Sends one mail through MailTool twice, first with nothing listening on port 25 and then with a
 * local SMTP server process running, and checks the stored message. The constructor creates a
 * temporary folder and certificate and installs the certificate in the system trust store.
 * StartServer launches the server in that folder and waits until it accepts connections. Dispose
 * stops the server, removes the certificate and deletes the folder. xUnit builds one instance per
 * test, so each test gets its own folder and certificate.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using WorkStation.Frameworks.Core.Web;
using Xunit;

namespace WorkStation.Frameworks.Tests
{
    /// <summary>
    /// Makes a self-signed localhost certificate, has the system (and so Mono) trust it for the test's
    /// time, and runs the SMTP stand-in of stubs/smtp on 127.0.0.1:25. Needs root, as CI runs.
    /// </summary>
    public class MailToolTests : IDisposable
    {
        /// <summary>
        /// A fixed file in the system certificate folder, which update-ca-certificates reads when
        /// it rebuilds the store.
        /// </summary>
        private const string TrustedCopy = "/usr/local/share/ca-certificates/wsf-smtp-test.crt";
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "wsf-smtp-" + Guid.NewGuid().ToString("N"));
        private Process _server;

        public MailToolTests()
        {
            Directory.CreateDirectory(_dir);
            // A subject of its own, so it never shares a store file name with an older localhost certificate.
            Run("openssl", "req -x509 -newkey rsa:2048 -nodes -days 1 -keyout key.pem -out cert.pem -subj /O=wsf-" + Guid.NewGuid().ToString("N") + "/CN=localhost");
            File.Copy(Path.Combine(_dir, "cert.pem"), TrustedCopy, true);
            Run("update-ca-certificates", "");
        }

        /// <summary>
        /// Runs a tool in the test folder and fails the test on a non-zero exit code. Standard
        /// error is drained asynchronously while standard output is read to the end, so neither
        /// pipe fills up and blocks the child.
        /// </summary>
        private void Run(string file, string args)
        {
            var p = Process.Start(new ProcessStartInfo(file, args) { WorkingDirectory = _dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            p.StandardError.ReadToEndAsync();
            p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
        }

        private void StartServer()
        {
            // Climbs five folders up from the test binaries to reach stubs/smtp.
            var script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "stubs", "smtp", "smtp_server.py");
            // The relative names Maildir, cert.pem and key.pem resolve against _dir, where the
            // constructor wrote the certificate and key; standard input is redirected so Dispose
            // can close it.
            _server = Process.Start(new ProcessStartInfo("/usr/bin/python3", "\"" + script + "\" Maildir cert.pem key.pem")
            {
                WorkingDirectory = _dir, UseShellExecute = false, RedirectStandardInput = true
            });
            // Polls every 100 ms until a connection succeeds, giving up after 101 tries (about ten
            // seconds) or as soon as the server has exited, and rethrows the last SocketException.
            for (int i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", 25)) { return; }
                }
                catch (SocketException)
                {
                    if (i == 100 || _server.HasExited) throw;
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            if (_server != null)
            {
                // Standard input is closed first; the process is killed only if it is still
                // running after five seconds.
                _server.StandardInput.Close();
                if (!_server.WaitForExit(5000)) _server.Kill();
            }
            File.Delete(TrustedCopy);
            // The trust store is rebuilt after the file is removed so the test certificate no
            // longer counts.
            Run("update-ca-certificates", "");
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void SendsHtmlMailWithAttachmentOnlyWhenServerAnswers()
        {
            var attachment = Path.Combine(_dir, "data.txt");
            File.WriteAllText(attachment, "attached text");
            var tool = new MailTool("user", "secret", "from@example.com", "localhost");
            Func<string> send = () => tool.SendExternalMail(new[] { "to@example.com" }, new[] { "cc@example.com" }, new[] { "bcc@example.com" },
                "Monthly report", "<p>Hello</p>", new Hashtable { { "report.txt", attachment } });

            // With no server yet, the call reports failure as a string starting with FALSE^
            // instead of throwing.
            Assert.StartsWith("FALSE^", send());

            StartServer();
            // Success is TRUE^ with nothing after the caret.
            Assert.Equal("TRUE^", send());
            var message = File.ReadAllText(Directory.GetFiles(Path.Combine(_dir, "Maildir", "new")).Single());
            Assert.Contains("\nTo: to@example.com", message);
            Assert.Contains("\nCc: cc@example.com", message);
            Assert.Contains("\nSubject: Monthly report", message);
            // Bcc only in the envelope, which the stand-in records as X-RcptTo.
            Assert.Contains("X-RcptTo: to@example.com, cc@example.com, bcc@example.com", message);
            // The Bcc address occurs only once, in X-RcptTo, so no header of the message carries
            // it.
            Assert.Single(Regex.Matches(message, "bcc@example.com").Cast<Match>());
            Assert.Contains("filename=report.txt", message);
            // Body and attachment are base64 encoded; lines that are pure base64 with a length
            // divisible by four are decoded and joined so the HTML and attachment text can be
            // searched.
            var decoded = string.Concat(message.Split('\n').Where(l => Regex.IsMatch(l, "^[A-Za-z0-9+/]+={0,2}$") && l.Length % 4 == 0)
                .Select(l => Encoding.UTF8.GetString(Convert.FromBase64String(l))));
            Assert.Contains("<p>Hello</p>", decoded);
            Assert.Contains("attached text", decoded);
        }
    }
}
