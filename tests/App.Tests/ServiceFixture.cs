/*
 * Starts the web host as a child process on a free loopback port, with its own temporary data
 * directory, and waits until the service answers before any test runs. The service URL is
 * published through an environment variable that the app reads. Query opens the service's single
 * SQLite file directly, so tests can check rows the service wrote. Dispose kills the host and
 * deletes the directory. Through the collection definition, every test class marked "service"
 * shares one instance.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;
using System.Text.RegularExpressions;

namespace App.Tests;

/// <summary>
/// Starts the service under the web host on a free port with a fresh database holding the demo data
/// (README), and points the app at it through ALDARIA_SERVICE_URL.
/// </summary>
public sealed class ServiceFixture : IDisposable
{
    /// <summary>
    /// Five levels up from the test binary's output folder, where the stubs and service folders are
    /// expected.
    /// </summary>
    public static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
    public const string Password = "aldaRia-Demo1";
    public string Url { get; }
    /// <summary>
    /// A new GUID per fixture, so two runs never share a database file.
    /// </summary>
    public string DataDirectory { get; } = Path.Combine(Path.GetTempPath(), "aldaria-apptests-" + Guid.NewGuid().ToString("N"));
    readonly Process process;
    /// <summary>
    /// Collects the host's stdout and stderr, so a failed start can report what the host printed.
    /// </summary>
    readonly StringBuilder log = new();

    public ServiceFixture()
    {
        Directory.CreateDirectory(DataDirectory);
        // Binding to port 0 lets the OS pick a free port. The listener is stopped at once so the
        // web host can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var psi = new ProcessStartInfo("mono", $"\"{Path.Combine(Root, "stubs/WebHost/bin/WebHost.exe")}\" --root \"{Path.Combine(Root, "de.brasavik.qualanor.aldaria.mobile.service")}\" --address 127.0.0.1 --port {port}")
        { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        // Set only on the child's start info, so the host writes its database into DataDirectory.
        psi.Environment["ALDARIA_DATA_DIRECTORY"] = DataDirectory;
        process = Process.Start(psi)!;
        // The output callbacks run on thread-pool threads, so every append locks the builder.
        process.OutputDataReceived += (_, e) => { lock (log) log.AppendLine(e.Data); };
        process.ErrorDataReceived += (_, e) => { lock (log) log.AppendLine(e.Data); };
        // Asynchronous reading must begin after the handlers are attached, or early lines are
        // lost.
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        Url = $"http://127.0.0.1:{port}/";
        // Set process-wide so that app code created later in the same test process finds this
        // service.
        Environment.SetEnvironmentVariable("ALDARIA_SERVICE_URL", Url);
        using var http = new HttpClient { BaseAddress = new Uri(Url) };
        // Polls every 200 ms for up to 120 s. If the host exits first, the loop fails at once with
        // the collected log instead of waiting out the deadline.
        var deadline = DateTime.UtcNow.AddSeconds(120);
        while (true)
        {
            if (process.HasExited) throw new Exception("web host exited: " + log);
            // While the port is not yet listening, .Result throws an AggregateException that wraps
            // the connection failure. It is swallowed and the loop tries again.
            try { if (http.GetAsync("api/version").Result.IsSuccessStatusCode) break; }
            catch (AggregateException) { }
            if (DateTime.UtcNow > deadline) throw new TimeoutException("service did not answer: " + log);
            Thread.Sleep(200);
        }
    }

    /// <summary>
    /// Runs a query on the service's database with its values as @p0, @p1, … and returns the first column. The tables of
    /// the schema (auth, dbo, mobile, ralranor) are named bare; in the database's one file they are "schema.Table".
    /// </summary>
    public List<object?> Query(string schema, string sql, params object[] values)
    {
        // Each call opens its own connection and disposes it before returning.
        using var connection = new SqliteConnection($"Data Source={Path.Combine(DataDirectory, "aldaria.db")}");
        connection.Open();
        using (var tables = connection.CreateCommand())
        {
            // Lists the tables and views whose names start with the schema and a dot, and strips
            // that prefix. For schema "dbo" (length 3), substr starts at position 5, so
            // "dbo.MaterialverbrauchJournal" becomes "MaterialverbrauchJournal".
            tables.CommandText = "SELECT substr(name, length(@s) + 2) FROM sqlite_master WHERE type IN ('table', 'view') AND name LIKE @s || '.%'";
            tables.Parameters.AddWithValue("@s", schema);
            using var names = tables.ExecuteReader();
            while (names.Read()) sql = Regex.Replace(sql, $@"(?<![\w.\[])({Regex.Escape(names.GetString(0))})(?![\w.\]])", $"[{schema}.$1]");
        }
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        // Parameters are bound by position as @p0, @p1 and so on, matching the order of the values
        // argument.
        for (var i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
        using var reader = command.ExecuteReader();
        var result = new List<object?>();
        while (reader.Read()) result.Add(reader.IsDBNull(0) ? null : reader.GetValue(0));
        return result;
    }

    public void Dispose()
    {
        // Kills the whole process tree and waits at most 5 s. Failures here and in the directory
        // delete are ignored, so teardown never throws.
        try { process.Kill(true); process.WaitForExit(5000); } catch { }
        try { Directory.Delete(DataDirectory, true); } catch { }
    }
}

/// <summary>
/// Lets every class marked [Collection("service")] receive the same ServiceFixture. Those classes
/// therefore run one after another against one host and one database.
/// </summary>
[CollectionDefinition("service")] public class ServiceCollection : ICollectionFixture<ServiceFixture> { }
