/*
 * Builds the message types the app sends, signs them as the app does, and posts them to the
 * service's table endpoints. A user is logged in with this test's public key so the service can
 * check the signature. xUnit creates a new class instance per test, so each test has its own RSA
 * key. Drum deliveries and prior locations are seeded in the main database through the fixture.
 * Results are read back from there, or from the service database, to check refusals, idempotent
 * resends, ownership of ids, and the copied records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using de.brasavik.qualanor.aldaria.mobile.service;
using de.brasavik.qualanor.aldaria.mobile.service.data.Models;
using de.brasavik.qualanor.aldaria.mobile.service.Helper;
using Mono.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Xunit;
using R = de.brasavik.qualanor.renvizo.data.Models;

namespace Service.Tests
{
    /// <summary>
    /// The signed messages as the app sends them: signed with the app's key pair over the text its
    /// SigningKeyHelper builds (system properties left out, properties ordered by name).
    /// </summary>
    [Collection("service")]
    public class MessageTests
    {
        readonly ServiceFixture f;
        readonly RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
        public MessageTests(ServiceFixture f) { this.f = f; }

        /// <summary>
        /// Base64 of the public-key CSP blob, sent at login and inside logout messages.
        /// </summary>
        string PublicKey => Convert.ToBase64String(rsa.ExportCspBlob(false));

        /// <summary>
        /// Reproduces the signed text's shape: the listed system properties are left out, and the
        /// rest are ordered by explicit Order and then by name. Properties without an Order sort
        /// after those with one, through int.MaxValue.
        /// </summary>
        class AppResolver : DefaultContractResolver
        {
            static readonly string[] ignore = { "SigningKey", "Id", "Version", "UpdatedAt", "Deleted", "CreatedAt" };
            protected override JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
            {
                var prop = base.CreateProperty(member, memberSerialization);
                if (ignore.Contains(prop.PropertyName)) prop.ShouldSerialize = _ => false;
                return prop;
            }
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization) =>
                base.CreateProperties(type, memberSerialization).OrderBy(p => p.Order ?? int.MaxValue).ThenBy(p => p.PropertyName).ToList();
        }

        /// <summary>
        /// Serializes with the date converters and the resolver, then signs the UTF-8 bytes with
        /// RSA over SHA-256. SigningKey is excluded from the text, so setting it afterwards does
        /// not change what was signed. Returns the same instance.
        /// </summary>
        T Sign<T>(T message, Action<T, string> setSigningKey)
        {
            var text = JsonConvert.SerializeObject(message, new JsonSerializerSettings { Converters = { new DateTimeOffsetConverter(), new DateTimeConverter(), new DateTimeNullConverter() }, ContractResolver = new AppResolver() });
            setSigningKey(message, Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes(text), SHA256.Create())));
            return message;
        }

        (Guid Sid, string Token) User(string kunde, params Guid[] rechte)
        {
            var (sid, email) = f.AddUser(kunde, rechte);
            return (sid, f.Login(email, PublicKey));
        }

        /// <summary>An open delivery of a new drum for the customer in the main database.</summary>
        string Drum(string kunde)
        {
            // An 8-digit number from 20000000 to 29999998, since Next's upper bound is exclusive.
            var spulennummer = new Random().Next(20000000, 29999999).ToString();
            using (var web = f.Renvizo())
            {
                web.Spulenlieferung.Add(new R.Spulenlieferung { Spulennummer = spulennummer, Bewegungsnummer = "1", KundennummerKunde = kunde, Lieferdatum = DateTime.Today });
                web.SaveChanges();
            }
            return spulennummer;
        }

        [Fact]
        public void Logout_IsVerifiedStoredOnceAndSetsTheLogoutDateOfEveryRowOfTheKey()
        {
            var (sid, email) = f.AddUser("L1", RenviZoAnwendungsrechte.SpulenstammdatenUndMietstatus);
            var token = f.Login(email, PublicKey);
            // Two logins with the same key give two key rows, so the logout must mark both.
            f.Login(email, PublicKey);
            LogoutMessage Message(DateTimeOffset datum) => Sign(new LogoutMessage { Id = Guid.NewGuid().ToString("N"), Message_ID = Guid.NewGuid(), Datum = datum, User_SID = sid, PublicKey = PublicKey }, (m, s) => m.SigningKey = s);

            var forged = Message(DateTimeOffset.Now);
            // PublicKey is part of the signed text. Changing it after signing leaves a signature
            // that no longer matches, and the message is refused with the rejection text.
            forged.PublicKey = "AQAB";
            var refused = f.Post("tables/logoutmessage", forged, token);
            Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
            Assert.Equal("Annahme der Daten verweigert.", refused.Content.ReadAsStringAsync().Result);

            // A message dated 40 days back is answered Created, yet it is not among the stored
            // rows checked below.
            Assert.Equal(HttpStatusCode.Created, f.Post("tables/logoutmessage", Message(DateTimeOffset.Now.AddDays(-40)), token).StatusCode);
            var message = Message(DateTimeOffset.Now);
            Assert.Equal(HttpStatusCode.Created, f.Post("tables/logoutmessage", message, token).StatusCode);
            // Posting the same message again is answered Created, but only one row exists
            // afterwards.
            Assert.Equal(HttpStatusCode.Created, f.Post("tables/logoutmessage", message, token).StatusCode);
            using (var db = f.Db())
            {
                Assert.Equal(new[] { message.Id }, db.LogoutMessage.Where(x => x.User_SID == sid).Select(x => x.Id).ToArray());
                Assert.All(db.UserPublicKey.Where(x => x.User_SID == sid).ToList(), k => Assert.NotNull(k.LogoutDatum));
            }
        }

        [Fact]
        public void Materialverbrauch_IsBookedOnlyForACustomerWithTheRight()
        {
            var (sid, token) = User("M1", RenviZoAnwendungsrechte.SpulenstammdatenUndMietstatus);
            MaterialverbrauchMessage Message(string spulennummer) => Sign(new MaterialverbrauchMessage { Id = Guid.NewGuid().ToString("N"), Message_ID = Guid.NewGuid(), User_SID = sid, Spulennummer = spulennummer, Bewegungsnummer = "1", Datum = DateTimeOffset.Now, Verbrauch = 12.5m }, (m, s) => m.SigningKey = s);

            var spule = Drum("M1");
            Assert.Equal(HttpStatusCode.Created, f.Post("tables/materialverbrauchmessage", Message(spule), token).StatusCode);
            // A drum delivered to another customer is refused with the rights text, even though
            // the message is correctly signed.
            var refused = f.Post("tables/materialverbrauchmessage", Message(Drum("M2")), token);
            Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
            Assert.Equal("Für das Buchen von Materialverbrauch benötigt der Benutzer entsprechende Rechte.", refused.Content.ReadAsStringAsync().Result);
            using (var web = f.Renvizo())
            {
                // The accepted booking appears in the main journal with its exact quantity.
                Assert.Equal(12.5m, web.MaterialverbrauchJournal.Single(x => x.Spulennummer == spule).Verbrauch);
            }
        }

        [Fact]
        public void AStoredId_IsGivenBackOnlyToTheUserWhoSentIt()
        {
            var (sid, token) = User("M3", RenviZoAnwendungsrechte.SpulenstammdatenUndMietstatus);
            var (other, otherToken) = User("M3", RenviZoAnwendungsrechte.SpulenstammdatenUndMietstatus);
            var spule = Drum("M3");
            MaterialverbrauchMessage Verbrauch(Guid user, string id) => Sign(new MaterialverbrauchMessage { Id = id, Message_ID = Guid.NewGuid(), User_SID = user, Spulennummer = spule, Bewegungsnummer = "1", Datum = DateTimeOffset.Now, Verbrauch = 1m }, (m, s) => m.SigningKey = s);
            FreimeldungMessage Freimeldung(Guid user, string id) => Sign(new FreimeldungMessage { Id = id, Message_ID = Guid.NewGuid(), User_SID = user, Freimeldedatum = DateTime.Now, Kundennummer = "M3" }, (m, s) => m.SigningKey = s);

            var verbrauch = Verbrauch(sid, Guid.NewGuid().ToString("N"));
            Assert.Equal(HttpStatusCode.Created, f.Post("tables/materialverbrauchmessage", verbrauch, token).StatusCode);
            // Resending with the same id by the same user succeeds.
            Assert.Equal(HttpStatusCode.Created, f.Post("tables/materialverbrauchmessage", verbrauch, token).StatusCode);
            // The same id from another user is refused. Freimeldung ids below behave the same way.
            Assert.Equal(HttpStatusCode.Unauthorized, f.Post("tables/materialverbrauchmessage", Verbrauch(other, verbrauch.Id), otherToken).StatusCode);
            var freimeldung = Freimeldung(sid, Guid.NewGuid().ToString("N"));
            Assert.Equal(HttpStatusCode.Created, f.Post("tables/freimeldungmessage", freimeldung, token).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, f.Post("tables/freimeldungmessage", Freimeldung(other, freimeldung.Id), otherToken).StatusCode);
        }

        [Fact]
        public void Freimeldung_WhoseCopyFailed_IsCopiedWhenSentAgain()
        {
            var (sid, token) = User("M4", RenviZoAnwendungsrechte.SpulenstammdatenUndMietstatus);
            var freimeldung = Sign(new FreimeldungMessage { Id = Guid.NewGuid().ToString("N"), Message_ID = Guid.NewGuid(), User_SID = sid, Freimeldedatum = DateTime.Now, Kundennummer = "M4" }, (m, s) => m.SigningKey = s);
            // the main database refuses the copy for a while
            using (var sqlite = new SqliteConnection("Data Source=" + Path.Combine(f.DataDirectory, "aldaria.db")))
            {
                sqlite.Open();
                void Exec(string sql) { using (var command = sqlite.CreateCommand()) { command.CommandText = sql; command.ExecuteNonQuery(); } }
                // The trigger aborts every insert into the main Freimeldung table, so the first
                // post fails with 500 while the message itself is sent correctly.
                Exec("CREATE TRIGGER [t-m4] BEFORE INSERT ON [ralranor.Freimeldung] BEGIN SELECT RAISE(ABORT, 'nicht erreichbar'); END");
                Assert.Equal(HttpStatusCode.InternalServerError, f.Post("tables/freimeldungmessage", freimeldung, token).StatusCode);
                Exec("DROP TRIGGER [t-m4]");
            }
            // Sent again after the trigger is dropped, the message is accepted, and exactly one
            // copy exists for the customer.
            Assert.Equal(HttpStatusCode.Created, f.Post("tables/freimeldungmessage", freimeldung, token).StatusCode);
            using (var web = f.Renvizo())
            {
                Assert.Equal(1, web.RALRANOR_Freimeldung.Count(x => x.Kundennummer == "M4"));
            }
        }

        [Fact]
        public void SpuleStandort_AddsAddressAndLocationWithTheDistanceToTheLastOne()
        {
            var (sid, token) = User("S1", RenviZoAnwendungsrechte.SpulenstammdatenUndMietstatus);
            var spule = Drum("S1");
            using (var web = f.Renvizo())
            {
                // Seeds an earlier location one day back, so the new one has a previous location
                // to measure from.
                web.SpulenlieferungStandort.Add(new R.SpulenlieferungStandort { Spulennummer = spule, Bewegungsnummer = "1", Datum = DateTimeOffset.Now.AddDays(-1), Adresse = new R.Adresse { Ort = "Köln", Breitengrad = 50.9413m, Laengengrad = 6.9583m } });
                web.SaveChanges();
            }
            var message = Sign(new SpuleStandortMessage { Id = Guid.NewGuid().ToString("N"), Message_ID = Guid.NewGuid(), User_SID = sid, Spulennummer = spule, Datum = DateTimeOffset.Now, Strasse = "Hafenweg", Hausnummer = "3", PLZ = "20095", Ort = "Hamburg", Land = "DE", Breitengrad = 53.5461m, Laengengrad = 9.9937m }, (m, s) => m.SigningKey = s);
            Assert.Equal(HttpStatusCode.Created, f.Post("tables/spulestandortmessage", message, token).StatusCode);
            using (var web = f.Renvizo())
            {
                var standort = web.SpulenlieferungStandort.Where(x => x.Spulennummer == spule).OrderByDescending(x => x.Datum).First();
                Assert.Equal("Hafenweg", standort.Adresse.Strasse);
                // The distance from the seeded coordinates to the message's coordinates is
                // expected between 355 and 358 km.
                Assert.InRange(standort.AbstandZumLetztenStandortInMeter.Value, 355000, 358000);
            }
        }

        [Fact]
        public void Freimeldung_IsCopiedIntoTheFreimeldungGraph()
        {
            var (sid, token) = User("F1", RenviZoAnwendungsrechte.SpulenstammdatenUndMietstatus);
            // Positionen is a JSON string with two entries, which must become two position rows.
            var message = Sign(new FreimeldungMessage
            {
                Id = Guid.NewGuid().ToString("N"), Message_ID = Guid.NewGuid(), User_SID = sid, Freimeldedatum = DateTime.Now, Kundennummer = "F1", Sprache = "en",
                FreimelderName = "Erika Test", AbholdatenOrt = "Köln", AbholdatenAbholzeitFreitagVon = DateTime.Today.AddHours(7), AbholdatenSpaetesterAbholtermin = DateTime.Today.AddDays(7),
                Ladehilfe = "Gabelstapler", Positionen = "[{\"Spulennummer\":\"F-1\",\"QUALANORType\":\"QK1000\",\"Menge\":1},{\"Spulennummer\":\"F-2\",\"QUALANORType\":\"QK1400\",\"Menge\":1}]",
            }, (m, s) => m.SigningKey = s);
            Assert.Equal(HttpStatusCode.Created, f.Post("tables/freimeldungmessage", message, token).StatusCode);
            using (var web = f.Renvizo())
            {
                var freimeldung = web.RALRANOR_Freimeldung.Single(x => x.Kundennummer == "F1");
                Assert.Equal("Erika Test", freimeldung.Freimelder.Name);
                // The language code "en" is stored as "Englisch".
                Assert.Equal("Englisch", freimeldung.SpracheString);
                Assert.Equal(("Köln", DateTime.Today.AddDays(7)), (freimeldung.Abholdaten.Ort, freimeldung.Abholdaten.SpaetesterAbholtermin.Value));
                Assert.Equal("Gabelstapler", freimeldung.Abholdaten.Ladehilfen.Single().Ladehilfe);
                // Positions are sorted before comparing, since their order in the database is not
                // fixed.
                Assert.Equal(new[] { "F-1", "F-2" }, freimeldung.Positionen.Select(x => x.Spulennummer).OrderBy(x => x));
            }
        }
    }
}
