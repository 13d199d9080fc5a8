/*
 * Runs the service as a mono process that hosts the web host on a free loopback port, and waits
 * until its version route answers. Tests in the "service" collection share this one process. The
 * constructor makes a temp data folder, passes it to the process in ALDARIA_DATA_DIRECTORY, and
 * builds a connection string to an aldaria.mdf file in that folder, so tests can insert rows
 * through Db and Renvizo. AddUser stores a user with a hashed password and rights, Login exchanges
 * the credentials for a token, and Send, Post and Get attach that token. Dispose kills the process
 * and removes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using de.brasavik.qualanor.aldaria.mobile.service.Helper;
using Newtonsoft.Json.Linq;
using SqlServer.StandIn;
using Xunit;
using Data = de.brasavik.qualanor.aldaria.mobile.service.data;

namespace Service.Tests
{
    /// <summary>
    /// Starts the service under the web host on a free port with its own database folder, and
    /// gives the tests an HTTP client and a connection string to that database for their own rows.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        /// <summary>
        /// Five levels above the test binaries' base directory. The web host executable and the
        /// service folder are both found relative to it.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
        /// <summary>
        /// AddUser hashes this password for every user, and Login always sends it.
        /// </summary>
        public const string Password = "Test-Passwort-1";
        public HttpClient Http { get; }
        public string ConnectionString { get; }
        public string DataDirectory { get; } = Path.Combine(Path.GetTempPath(), "aldaria-tests-" + Guid.NewGuid().ToString("N"));
        readonly Process process;
        readonly StringBuilder log = new StringBuilder();

        public ServiceFixture()
        {
            Directory.CreateDirectory(DataDirectory);
            ConnectionString = "Data Source=(local);AttachDbFilename=" + Path.Combine(DataDirectory, "aldaria.mdf") + ";Initial Catalog=aldaria";
            int port;
            // Binding port 0 lets the system pick a free loopback port. The listener is stopped at
            // once so the web host can bind that port.
            var l = new TcpListener(IPAddress.Loopback, 0); l.Start(); port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
            var psi = new ProcessStartInfo("mono", $"\"{Path.Combine(Root, "stubs/WebHost/bin/WebHost.exe")}\" --root \"{Path.Combine(Root, "de.brasavik.qualanor.aldaria.mobile.service")}\" --address 127.0.0.1 --port {port}")
            { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            psi.EnvironmentVariables["ALDARIA_DATA_DIRECTORY"] = DataDirectory;
            process = Process.Start(psi);
            // Output and error lines are gathered under a lock because the two events can fire on
            // different threads. The log goes into the startup exception messages.
            process.OutputDataReceived += (_, e) => { lock (log) log.AppendLine(e.Data); };
            process.ErrorDataReceived += (_, e) => { lock (log) log.AppendLine(e.Data); };
            // The handlers are attached before reading starts. Reading also keeps the redirected
            // pipes drained.
            process.BeginOutputReadLine(); process.BeginErrorReadLine();
            Http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/"), Timeout = TimeSpan.FromSeconds(100) };
            // Readiness is polled every 200 ms for up to 120 seconds.
            var deadline = DateTime.UtcNow.AddSeconds(120);
            while (true)
            {
                if (process.HasExited) throw new Exception("web host exited: " + log);
                // While the host is starting, a failed connection comes back from Result as an
                // AggregateException. It is swallowed, as is a non-success status, so the loop
                // tries again.
                try { if (Http.GetAsync("api/version").Result.IsSuccessStatusCode) break; }
                catch (AggregateException) { }
                if (DateTime.UtcNow > deadline) throw new TimeoutException("service did not answer: " + log);
                Thread.Sleep(200);
            }
            StandInFactory.Install();
        }

        /// <summary>
        /// Each call returns a new context, which the caller disposes with using.
        /// </summary>
        public Data.DataContext Db() => new Data.DataContext(ConnectionString);

        /// <summary>
        /// The renvizo context on the same database, with "test" as the user name it records on
        /// save.
        /// </summary>
        public de.brasavik.qualanor.renvizo.data.DataContext Renvizo() => new de.brasavik.qualanor.renvizo.data.DataContext(ConnectionString, "test");

        /// <summary>A new user with the given rights (Anwendungsrecht ids) for the customer number.</summary>
        public (Guid Sid, string EMail) AddUser(string kundennummer, params Guid[] rechte)
        {
            // The random address keeps users from colliding in the shared database.
            var email = Guid.NewGuid().ToString("N") + "@test.example";
            var salt = Guid.NewGuid().ToString("N");
            // The second output of the hash is discarded. The salt is stored as Base64 of the salt
            // string's UTF-16 bytes.
            PasswordHelper.EncodePassword(Password, salt, out var hash, out _);
            using (var db = Db())
            {
                var user = db.User.Add(new Data.Models.User { Username = email, EMail = email, Status = "Aktiv", Password = hash, PasswordSalt = Convert.ToBase64String(Encoding.Unicode.GetBytes(salt)) });
                foreach (var recht in rechte)
                {
                    // Each right gives one UserCredits row for the given customer number. With no
                    // rights, the user has no credit rows.
                    db.UserCredits.Add(new Data.Models.UserCredits { User = user, Anwendungsrecht_ID = recht, Kundennummer = kundennummer });
                }
                db.SaveChanges();
                return (user.SID, email);
            }
        }

        public HttpResponseMessage Send(HttpMethod method, string path, object body, string token = null)
        {
            var request = new HttpRequestMessage(method, path);
            // The body is serialized through JObject.FromObject, so the property names of
            // anonymous objects are sent exactly as written.
            if (body != null) request.Content = new StringContent(JObject.FromObject(body).ToString(), Encoding.UTF8, "application/json");
            if (token != null) request.Headers.Add("X-ZUMO-AUTH", token);
            // Blocks until the response arrives; the client's 100-second timeout applies.
            return Http.SendAsync(request).Result;
        }

        public HttpResponseMessage Post(string path, object body, string token = null) => Send(HttpMethod.Post, path, body, token);

        public HttpResponseMessage Get(string path, string token = null) => Send(HttpMethod.Get, path, null, token);

        /// <summary>Logs in and returns the token.</summary>
        public string Login(string email, string key = "AQAB")
        {
            var response = Post(".auth/login/custom", new { eMail = email, passwort = Password, key });
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // The 200 status is asserted first, so a failed login fails the test here instead of
            // in the parse.
            return (string)JObject.Parse(response.Content.ReadAsStringAsync().Result)["authenticationToken"];
        }

        public void Dispose()
        {
            // Errors from Kill or WaitForExit are ignored so that the client and folder cleanup
            // still run.
            try { process.Kill(); process.WaitForExit(5000); } catch { }
            Http.Dispose();
            try { Directory.Delete(DataDirectory, true); } catch { }
        }
    }

    /// <summary>
    /// Tests marked [Collection("service")] receive this one fixture, so a single web host serves
    /// all of them.
    /// </summary>
    [CollectionDefinition("service")] public class ServiceCollection : ICollectionFixture<ServiceFixture> { }
}
