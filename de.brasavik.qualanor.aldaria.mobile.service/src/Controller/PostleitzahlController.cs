/*
 * Serves postal code rows read-only through two extra GET routes: one returns a SHA-256
 * fingerprint of the rows, the other a zipped SQLite file holding them. Both read through Query(),
 * so the context and soft-delete domain manager set up in Initialize decide which rows appear. The
 * app can compare the fingerprint before fetching the larger zip.
 */
using System.Data.Entity;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using de.brasavik.qualanor.aldaria.mobile.service.data;
using de.brasavik.qualanor.aldaria.mobile.service.data.Models;
using Microsoft.Azure.Mobile.Server.Config;
using Microsoft.Azure.Mobile.Server;
using Microsoft.Azure.Mobile.Server.Tables;
using de.brasavik.common.mobile.service;
using Mono.Data.Sqlite;
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;

namespace de.brasavik.qualanor.aldaria.mobile.service.Controller
{
  /// <summary>
  /// Postal codes are read-only for authenticated callers. Writes get 403 from
  /// ReadOnlyTableControllerBase.
  /// </summary>
  [Authorize]
  public class PostleitzahlController : ReadOnlyTableControllerBase<Postleitzahl>
  {
    protected override void Initialize(HttpControllerContext controllerContext)
    {
      base.Initialize(controllerContext);

      // This replaces the context and domain manager that the base initialisation has just
      // created. Soft delete stays on, so rows marked deleted are filtered out.
      DataContext = new DataContext("ConnectionString");
      DomainManager = new EntityDomainManager<Postleitzahl>(DataContext, Request, enableSoftDelete: true);
    }

    /// <summary>
    /// Fingerprint of the postcode rows; the app downloads postleitzahl/csv only when it changes.
    /// </summary>
    [HttpGet]
    [Route("postleitzahl/csvindex")]
    public HttpResponseMessage GetCsvIndex()
    {
      // Rows are ordered by Id so the same data always yields the same text. Each row becomes its
      // fields joined by "|", with UpdatedAt as UTC ticks or empty when null. CreatedAt and
      // Version are not part of the fingerprint.
      var text = string.Join("\n", Query().OrderBy(x => x.Id).ToList().Select(x => string.Join("|", x.Id, x.Item_ID, x.Land_ID, x.PLZ, x.Ort, x.UpdatedAt?.UtcTicks)));
      using (var sha = SHA256.Create())
      {
        // Base64 of the 32-byte hash gives a 44-character string.
        return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(text)))) };
      }
    }

    /// <summary>
    /// A zip holding postleitzahl.db: the SQLite file the app's PostleitzahlDbContext reads, with
    /// the app model's columns in table Postleitzahl.
    /// </summary>
    [HttpGet]
    [Route("postleitzahl/csv")]
    public HttpResponseMessage GetCsv()
    {
      var rows = Query().ToList();
      // GetTempFileName creates an empty file, which SQLite opens as a new empty database.
      var file = Path.GetTempFileName();
      try
      {
        using (var connection = new SqliteConnection("Data Source=" + file))
        {
          connection.Open();
          using (var transaction = connection.BeginTransaction())
          using (var command = connection.CreateCommand())
          {
            command.CommandText = "CREATE TABLE Postleitzahl (Id TEXT NOT NULL PRIMARY KEY, Item_ID TEXT, Land_ID TEXT, PLZ TEXT, Ort TEXT, CreatedAt TEXT, UpdatedAt TEXT, Version TEXT, Deleted INTEGER NOT NULL)";
            command.ExecuteNonQuery();
            // Deleted is written as 0 for every row, since soft-deleted rows are already filtered
            // out of Query().
            command.CommandText = "INSERT INTO Postleitzahl VALUES (@Id, @Item_ID, @Land_ID, @PLZ, @Ort, @CreatedAt, @UpdatedAt, @Version, 0)";
            foreach (var row in rows)
            {
              // The command is reused for every row, so the previous row's parameters must be
              // cleared first.
              command.Parameters.Clear();
              command.Parameters.AddWithValue("@Id", row.Id);
              command.Parameters.AddWithValue("@Item_ID", row.Item_ID.ToString());
              command.Parameters.AddWithValue("@Land_ID", row.Land_ID);
              command.Parameters.AddWithValue("@PLZ", row.PLZ);
              command.Parameters.AddWithValue("@Ort", row.Ort);
              // F trims trailing zeros from the fraction, and zzz appends the offset, such as
              // +01:00.
              command.Parameters.AddWithValue("@CreatedAt", row.CreatedAt?.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFFzzz", CultureInfo.InvariantCulture));
              command.Parameters.AddWithValue("@UpdatedAt", row.UpdatedAt?.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFFzzz", CultureInfo.InvariantCulture));
              // A null Version stays null instead of failing in Convert.
              command.Parameters.AddWithValue("@Version", row.Version == null ? null : Convert.ToBase64String(row.Version));
              command.ExecuteNonQuery();
            }
            // All inserts share one transaction; if one throws, Commit is never reached.
            transaction.Commit();
          }
        }
        var zip = new MemoryStream();
        // leaveOpen is true, so disposing the archive writes the zip directory while the memory
        // stream stays usable.
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
        using (var entry = archive.CreateEntry("postleitzahl.db").Open())
        using (var db = File.OpenRead(file))
        {
          db.CopyTo(entry);
        }
        // Rewinds the stream so StreamContent sends it from the start.
        zip.Position = 0;
        var response = new HttpResponseMessage(HttpStatusCode.OK) { Content = new StreamContent(zip) };
        response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/zip");
        return response;
      }
      finally
      {
        // Runs on success and failure; the database bytes are already copied into memory by this
        // point.
        File.Delete(file);
      }
    }
  }
}
