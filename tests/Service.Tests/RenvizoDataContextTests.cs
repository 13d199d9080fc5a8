/*
 * Tests the renvizo DataContext, which is opened with a connection string and a user name; each
 * test writes rows through one context and reads them back through a new context on the same
 * catalog. The tests check four things: saving fills the creator and modifier columns from the
 * context's user, the async save with a token does the same, a country keeps the key it was given,
 * and a project can be found through its reel rows and then matched with the user's rights for its
 * customer number.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using de.brasavik.qualanor.renvizo.data;
using de.brasavik.qualanor.renvizo.data.Models;
using SqlServer.StandIn;
using Xunit;

namespace Service.Tests
{
    /// <summary>
    /// The renvizo context as the service opens it (connection string, user SID), each test on a new database.
    /// </summary>
    public class RenvizoDataContextTests : IDisposable
    {
        /// <summary>
        /// A static constructor runs once, before the first instance is made, so Install is called
        /// before any test opens a context.
        /// </summary>
        static RenvizoDataContextTests() => StandInFactory.Install();

        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder name from a
        /// fresh Guid in "N" form (32 hex digits, no dashes).
        /// </summary>
        readonly string verzeichnis = Path.Combine(Path.GetTempPath(), "aldaria-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Initial Catalog is a path inside the test's folder, not a plain name. Each test calls
        /// this once and passes the same string to every context it opens.
        /// </summary>
        string NewDatabase() => "Data Source=(local);Initial Catalog=" + Path.Combine(verzeichnis, "aldaria") + ";Integrated Security=True";

        public void Dispose() => Directory.Delete(verzeichnis, true);

        [Fact]
        public void SaveStampsCreatorOnInsertAndOnlyModifierOnUpdate()
        {
            var cs = NewDatabase();
            Guid id;
            // The second constructor argument is the user whose name the save writes into
            // UserCreated and UserModified, as the later asserts expect.
            using (var db = new DataContext(cs, "anna"))
            {
                var adresse = new Adresse { Strasse = "Hauptstraße", Ort = "Bonn", Land_ID = "DE" };
                db.Adresse.Add(adresse);
                db.SaveChanges();
                id = adresse.ID;
            }
            DateTimeOffset? erstellt;
            using (var db = new DataContext(cs, "bernd"))
            {
                var adresse = db.Adresse.Single(x => x.ID == id);
                // After the insert, both stamps hold the inserting user.
                Assert.Equal(("anna", "anna"), (adresse.UserCreated, adresse.UserModified));
                erstellt = adresse.DateCreated;
                Assert.NotNull(erstellt);
                adresse.Ort = "Köln";
                // UserCreated is changed on purpose: the third context still expects "anna" as
                // creator and "bernd" only as modifier, so an update must not keep a changed
                // creator.
                adresse.UserCreated = "bernd";
                db.SaveChanges();
            }
            using (var db = new DataContext(cs, "carl"))
            {
                var adresse = db.Adresse.Single(x => x.ID == id);
                Assert.Equal(("Köln", "anna", "bernd", erstellt), (adresse.Ort, adresse.UserCreated, adresse.UserModified, adresse.DateCreated));
                // DateCreated must keep its first value while DateModified must be strictly later
                // than it.
                Assert.True(adresse.DateModified > erstellt);
            }
        }

        [Fact]
        public void SaveAsyncWithACancellationTokenStampsLikeSave()
        {
            using (var db = new DataContext(NewDatabase(), "anna"))
            {
                // Add returns the added entity, so the stamps are checked on that same object
                // after the save, without reloading it.
                var adresse = db.Adresse.Add(new Adresse { Ort = "Bonn", Land_ID = "DE" });
                db.SaveChangesAsync(CancellationToken.None).Wait();
                Assert.Equal(("anna", "anna"), (adresse.UserCreated, adresse.UserModified));
            }
        }

        [Fact]
        public void ACountryIsStoredUnderTheCodeItIsGiven()
        {
            var cs = NewDatabase();
            using (var db = new DataContext(cs, "anna"))
            {
                // The key "AT" is set by the test, and a lookup by that key in a new context must
                // find the row.
                db.Land.Add(new Land { ID = "AT", Bezeichnung = "Österreich" });
                db.SaveChanges();
            }
            using (var db = new DataContext(cs, "anna"))
            {
                Assert.Equal("Österreich", db.Land.Single(x => x.ID == "AT").Bezeichnung);
            }
        }

        [Fact]
        public void ProjectOfReelAndRightsForItsCustomerAreFound()
        {
            var cs = NewDatabase();
            Guid user = Guid.NewGuid(), recht1 = Guid.NewGuid(), recht2 = Guid.NewGuid();
            using (var db = new DataContext(cs, user.ToString()))
            {
                var projekt = new Projekt { Kundennummer = "K1", Bezeichnung = "Trasse Nord", StatusString = "Aktiv" };
                db.Projekt.Add(projekt);
                db.Projekt.Add(new Projekt { Kundennummer = "K2", Bezeichnung = "Trasse Süd", StatusString = "Aktiv" });
                db.SaveChanges();
                // The reel row needs projekt.ID, which is read only after the first SaveChanges,
                // so the projects are saved first.
                db.ProjektSpule.Add(new ProjektSpule { Projekt_ID = projekt.ID, Spulennummer = "S1", Bewegungsnummer = "B1" });
                db.UserCredits.Add(new UserCredits { User_SID = user, Kundennummer = "K1", Anwendungsrecht_ID = recht1 });
                db.UserCredits.Add(new UserCredits { User_SID = user, Kundennummer = "K1", Anwendungsrecht_ID = recht2 });
                // The K2 credit for the same user and right must drop out of the K1 query, so the
                // expected list holds recht1 and recht2 once each.
                db.UserCredits.Add(new UserCredits { User_SID = user, Kundennummer = "K2", Anwendungsrecht_ID = recht2 });
                db.SaveChanges();
            }
            using (var db = new DataContext(cs, user.ToString()))
            {
                // Only the K1 project has a reel S1 with movement B1, so SingleOrDefault returns
                // that project.
                var projekt = db.Projekt.SingleOrDefault(x => x.ProjektSpulen.Any(y => y.Spulennummer == "S1" && y.Bewegungsnummer == "B1"));
                Assert.Equal("K1", projekt?.Kundennummer);
                Assert.Equal("S1", projekt.ProjektSpulen.Single().Spulennummer);
                var rechte = db.UserCredits.Where(x => x.User_SID == user && x.Kundennummer == projekt.Kundennummer).Select(x => x.Anwendungsrecht_ID).ToList();
                // Both sides are sorted because the query gives no order.
                Assert.Equal(new[] { recht1, recht2 }.OrderBy(x => x), rechte.OrderBy(x => x));
            }
        }
    }
}
