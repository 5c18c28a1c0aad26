using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Peldabex.UI.Presentation;
using Xunit;

namespace TunesCare.Tests
{
    /// <summary>
    /// The program's managers and view models are singletons, so all tests run in this one
    /// collection, one at a time.
    /// </summary>
    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<TestEnvironment>
    {
    }

    /// <summary>
    /// Points TEMP and the application-data folder at a temporary folder before the program's
    /// singletons first read them, and keeps a UI dispatcher that is never pumped, so that what the
    /// program queues for its views (which do not run under Mono) waits there. The folder is removed
    /// after the tests.
    /// </summary>
    public class TestEnvironment : IDisposable
    {
        public static string Folder { get; private set; }

        public TestEnvironment()
        {
            Folder = Path.Combine(Path.GetTempPath(), "TunesCare.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("TEMP", Folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
            Environment.SetEnvironmentVariable("TUNESCARE_WEBLOG_FILE", Path.Combine(Folder, "weblog.txt"));
            Thread ui = new Thread(() => DispatcherHelper.Initialize());
            ui.Start();
            ui.Join();
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }

        public static void WaitFor(Func<bool> condition, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// The shipped config.xml with one element's text replaced, read by ConfigManager.
        /// </summary>
        public static void ReadConfigWith(string element, string value)
        {
            string text = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.xml"));
            int start = text.IndexOf("<" + element + ">") + element.Length + 2;
            string file = Path.Combine(Folder, "config.xml");
            File.WriteAllText(file, text.Substring(0, start) + value + text.Substring(text.IndexOf("</" + element + ">")));
            Manager.ConfigManager.GetInstance().ReadConfig(file);
        }
    }

    /// <summary>
    /// A small HTTP server on 127.0.0.1: answers each request with the body the handler gives for
    /// the request target (404 for null), in 64 KiB pieces ChunkDelay milliseconds apart, once Gate
    /// is open.
    /// </summary>
    sealed class LoopbackServer : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Func<string, byte[]> handler;
        public readonly ManualResetEvent Gate = new ManualResetEvent(true);
        public int ChunkDelay;

        public LoopbackServer(Func<string, byte[]> handler)
        {
            this.handler = handler;
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Address
        {
            get { return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(s => Answer(client));
            }
        }

        private void Answer(TcpClient client)
        {
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    string target = reader.ReadLine().Split(' ')[1];
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    byte[] body = handler(target);
                    Gate.WaitOne(20000);
                    byte[] head = Encoding.ASCII.GetBytes(body == null
                        ? "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"
                        : "HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    for (int offset = 0; body != null && offset < body.Length; offset += 65536)
                    {
                        Thread.Sleep(ChunkDelay);
                        stream.Write(body, offset, Math.Min(65536, body.Length - offset));
                    }
                }
            }
            catch (IOException)
            {
            }
        }

        public void Dispose()
        {
            Gate.Set();
            listener.Stop();
        }
    }
}
