/*
 * Exercises the running service over HTTP, using the shared fixture to create users, log in and
 * write rows straight into the database. Table reads must return only the caller's rows and must
 * honor the query options the sync sends. Read-only tables must answer writes with 403 and a
 * German text. Messages that add or delete project reels must change ProjektSpule rows only for
 * users with the right rights, and must refuse reads. The postal code index must change when data
 * changes, and the download must be a zip holding a SQLite file.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using de.brasavik.qualanor.aldaria.mobile.service;
using de.brasavik.qualanor.aldaria.mobile.service.data.Models;
using Mono.Data.Sqlite;
using Newtonsoft.Json.Linq;
using Xunit;
using R = de.brasavik.qualanor.renvizo.data.Models;

namespace Service.Tests
{
    /// <summary>
    /// Puts the class in the service collection, so its constructor receives the shared
    /// ServiceFixture.
    /// </summary>
    [Collection("service")]
    public class TableTests
    {
        readonly ServiceFixture f;
        public TableTests(ServiceFixture f) { this.f = f; }

        /// <summary>
        /// The 200 status is asserted before parsing, so a refused read fails on its status code
        /// and not on a JSON error.
        /// </summary>
        JArray Rows(string path, string token)
        {
            var response = f.Get(path, token);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return JArray.Parse(response.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void ReadTables_GiveTheCallersRows_WithTheQueryOptionsOfTheSync()
        {
            var (sid, email) = f.AddUser("T1", RenviZoAnwendungsrechte.SpulenstammdatenUndMietstatus);
            // This user for customer T2 is used only to build the row id of a delivery the caller
            // may not read.
            var (other, _) = f.AddUser("T2", RenviZoAnwendungsrechte.SpulenstammdatenUndMietstatus);
            var token = f.Login(email);
            // start is taken before the inserts and moved 5 seconds back, so the updatedAt filter
            // below is expected to count the new rows.
            var start = DateTimeOffset.UtcNow.AddSeconds(-5);
            using (var web = f.Renvizo())
            {
                foreach (var (spule, kunde) in new[] { ("t-a", "T1"), ("t-b", "T1"), ("t-d", "T2") })
                {
                    // T1 gets two deliveries and T2 one. The caller has rights only for T1, so t-a
                    // and t-b are expected.
                    web.Spulenlieferung.Add(new R.Spulenlieferung { Spulennummer = spule, Bewegungsnummer = "1", KundennummerKunde = kunde, Lieferdatum = DateTime.Today });
                }
                foreach (var kunde in new[] { "T1", "T2" })
                {
                    // Each customer gets one pickup address linked through a Kunde with its
                    // number. The konfiguration read below must show only T1's address.
                    web.Abholadresse.Add(new R.Abholadresse { Bezeichnung = "t-abhol-" + kunde, Adresse = new R.Adresse(), Kunden = new System.Collections.Generic.List<R.Kunde> { new R.Kunde { Kundennummer = kunde, Adresse = new R.Adresse() } } });
                }
                web.SaveChanges();
            }
            // Each listed table must answer 200 to this user; the contents are not checked here.
            foreach (var table in new[] { "artikel", "artikelkonfiguration", "seriennummer", "landkonfiguration", "postleitzahl", "kundekonfiguration", "abholadressekonfiguration", "projekt", "projektkonfiguration", "projektspule", "spulenlieferung", "userdetails" })
            {
                Rows("tables/" + table, token);
            }

            Assert.Equal(new[] { "t-a", "t-b" }, Rows("tables/spulenlieferung?$orderby=spulennummer", token).Select(x => (string)x["spulennummer"]));
            // Descending order gives t-b, t-a; skipping one and taking one leaves t-a.
            Assert.Equal(new[] { "t-a" }, Rows("tables/spulenlieferung?$orderby=spulennummer desc&$skip=1&$top=1&__includedeleted=true", token).Select(x => (string)x["spulennummer"]));
            // Only T1's two deliveries are counted, not T2's.
            Assert.Equal(2, Rows($"tables/spulenlieferung?$filter=(updatedAt gt datetimeoffset'{start:yyyy-MM-ddTHH:mm:ss.fffZ}')&__includedeleted=true", token).Count);
            // With the filter an hour after start, no rows match.
            Assert.Empty(Rows($"tables/spulenlieferung?$filter=(updatedAt gt datetimeoffset'{start.AddHours(1):yyyy-MM-ddTHH:mm:ss.fffZ}')", token));
            // A $top above 5000 is refused with 400.
            Assert.Equal(HttpStatusCode.BadRequest, f.Get("tables/spulenlieferung?$top=5001", token).StatusCode);
            Assert.Equal(new[] { "t-abhol-T1" }, Rows("tables/abholadressekonfiguration", token).Select(x => (string)x["bezeichnung"]));
            // Row ids are the user SID, reel number and movement number joined by dashes. Another
            // user's id gives 401, and the caller's own gives 200.
            Assert.Equal(HttpStatusCode.Unauthorized, f.Get($"tables/spulenlieferung/{other}-t-d-1", token).StatusCode);
            Assert.Equal(HttpStatusCode.OK, f.Get($"tables/spulenlieferung/{sid}-t-a-1", token).StatusCode);
        }

        [Fact]
        public void ReadOnlyTables_RefuseWritesWith403()
        {
            var (_, email) = f.AddUser("T1", RenviZoAnwendungsrechte.SpulenstammdatenUndMietstatus);
            var token = f.Login(email);
            using (var db = f.Db())
            {
                // The row exists, so the PATCH and DELETE refusals cannot come from a missing id.
                db.Artikel.Add(new Artikel { Id = "t-artikel", QUALANORType = "T" });
                db.SaveChanges();
            }
            // All three requests are sent while the array is built, before any status is checked.
            var writes = new[]
            {
                (f.Post("tables/artikel", new { id = "t-neu" }, token), "Das Einfügen weiterer Datensätze wird nicht unterstützt."),
                (f.Send(new HttpMethod("PATCH"), "tables/artikel/t-artikel", new { typ = "x" }, token), "Das Aktualisieren von Datensätzen wird nicht unterstützt."),
                (f.Send(HttpMethod.Delete, "tables/artikel/t-artikel", null, token), "Das Löschen von Datensätzen wird nicht unterstützt."),
            };
            foreach (var (response, text) in writes)
            {
                Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
                // The body must be exactly the plain German text.
                Assert.Equal(text, response.Content.ReadAsStringAsync().Result);
            }
        }

        [Fact]
        public void ProjektSpulen_AreAddedAndRemovedWithTheProjectRights()
        {
            // This user has both rights; the next user lacks the reel right.
            var token = f.Login(f.AddUser("P1", RenviZoAnwendungsrechte.SpulenstammdatenUndMietstatus, RenviZoAnwendungsrechte.Projektverwaltung).EMail);
            var ohneSpulenrecht = f.Login(f.AddUser("P1", RenviZoAnwendungsrechte.Projektverwaltung).EMail);
            var projekt = new R.Projekt { Kundennummer = "P1", Projektnummer = "T-P1", Erstelldatum = DateTime.Today };
            var anderesProjekt = new R.Projekt { Kundennummer = "P1", Projektnummer = "T-P2", Erstelldatum = DateTime.Today };
            // Next excludes its upper bound, so this gives an 8-digit number from 30000000 to
            // 39999998.
            var spule = new Random().Next(30000000, 39999999).ToString();
            using (var web = f.Renvizo())
            {
                web.Projekt.Add(projekt);
                web.Projekt.Add(anderesProjekt);
                web.Spulenlieferung.Add(new R.Spulenlieferung { Spulennummer = spule, Bewegungsnummer = "1", KundennummerKunde = "P1", Lieferdatum = DateTime.Today });
                web.SaveChanges();
            }
            // A fresh context on every call reads what the service has written by then.
            int Count() { using (var web = f.Renvizo()) return web.ProjektSpule.Count(x => x.Projekt_ID == projekt.ID && x.Spulennummer == spule); }
            // spulennummern is a JSON array written inside a string.
            object Add(string id = null) => new { id = id ?? Guid.NewGuid().ToString("N"), message_ID = Guid.NewGuid(), projekt_ID = projekt.ID, spulennummern = "[\"" + spule + "\"]" };
            object Delete(Guid projektId) => new { id = Guid.NewGuid().ToString("N"), message_ID = Guid.NewGuid(), projekt_ID = projektId, spulennummer = spule, bewegungsnummer = "1" };

            var refused = f.Post("tables/projektspuleaddmessage", Add(), ohneSpulenrecht);
            Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
            Assert.Equal("Für das Hinzufügen von Spulen zu einem Projekt benötigt der Benutzer entsprechende Rechte.", refused.Content.ReadAsStringAsync().Result);
            var id = Guid.NewGuid().ToString("N");
            var add = Add(id);
            Assert.Equal(HttpStatusCode.Created, f.Post("tables/projektspuleaddmessage", add, token).StatusCode);
            Assert.Equal(1, Count());
            // Posting the same message again also answers 201. The count after the next delete is
            // still 1, so no second row was added.
            Assert.Equal(HttpStatusCode.Created, f.Post("tables/projektspuleaddmessage", add, token).StatusCode);
            // Reusing that id without the reel right and with an empty list gives 403, not the 401
            // seen above.
            Assert.Equal(HttpStatusCode.Forbidden, f.Post("tables/projektspuleaddmessage", new { id, message_ID = Guid.NewGuid(), projekt_ID = projekt.ID, spulennummern = "[]" }, ohneSpulenrecht).StatusCode);
            // Deleting from the other project leaves this project's reel row in place.
            Assert.Equal(HttpStatusCode.Created, f.Post("tables/projektspuledeletemessage", Delete(anderesProjekt.ID), token).StatusCode);
            Assert.Equal(1, Count());
            Assert.Equal(HttpStatusCode.Created, f.Post("tables/projektspuledeletemessage", Delete(projekt.ID), token).StatusCode);
            Assert.Equal(0, Count());
            // Neither message table can be read.
            Assert.Equal(HttpStatusCode.Forbidden, f.Get("tables/projektspuleaddmessage", token).StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, f.Get("tables/projektspuledeletemessage", token).StatusCode);
        }

        [Fact]
        public void Postleitzahlen_AreDownloadedAsTheAppsSqliteFile_WhenTheFingerprintChanges()
        {
            var token = f.Login(f.AddUser("Z1", RenviZoAnwendungsrechte.SpulenstammdatenUndMietstatus).EMail);
            string Index() => f.Get("postleitzahl/csvindex", token).Content.ReadAsStringAsync().Result;
            var before = Index();
            // Reading twice with no change in data must return the same text.
            Assert.Equal(before, Index());
            using (var db = f.Db())
            {
                db.Postleitzahl.Add(new Postleitzahl { Id = "t-plz", Item_ID = Guid.NewGuid(), Land_ID = "DE", PLZ = "99999", Ort = "Teststadt" });
                db.SaveChanges();
            }
            // A new postal code row must change the index text.
            Assert.NotEqual(before, Index());

            var file = Path.GetTempFileName();
            try
            {
                // The download is a zip holding a postleitzahl.db entry, which is copied to a temp
                // file so SQLite can open it by path.
                using (var zip = new ZipArchive(f.Get("postleitzahl/csv", token).Content.ReadAsStreamAsync().Result))
                using (var entry = zip.GetEntry("postleitzahl.db").Open())
                using (var output = File.Create(file))
                {
                    entry.CopyTo(output);
                }
                using (var connection = new SqliteConnection("Data Source=" + file))
                using (var command = connection.CreateCommand())
                {
                    connection.Open();
                    // The new row must be in the file with its id, code and country, and Deleted =
                    // 0.
                    command.CommandText = "SELECT Ort FROM Postleitzahl WHERE Id = @id AND PLZ = @plz AND Land_ID = @land AND Deleted = 0";
                    command.Parameters.AddWithValue("@id", "t-plz"); command.Parameters.AddWithValue("@plz", "99999"); command.Parameters.AddWithValue("@land", "DE");
                    Assert.Equal("Teststadt", command.ExecuteScalar());
                }
            }
            finally
            {
                File.Delete(file);
            }
            // Without a token, the index request gets 401.
            Assert.Equal(HttpStatusCode.Unauthorized, f.Get("postleitzahl/csvindex").StatusCode);
        }
    }
}
