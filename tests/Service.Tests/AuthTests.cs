/*
 * Exercises the service's custom login, me and refresh endpoints through the fixture's HTTP
 * helpers. Users and their rights are created per test, and rights are changed directly in the
 * database between calls. Tokens are checked by decoding their payload locally, without verifying
 * the signature. The tests show that rights are read when each token is issued, that login adds
 * one key row per call, and which inputs are refused with which status and text.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using de.brasavik.qualanor.aldaria.mobile.service;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Service.Tests
{
    [Collection("service")]
    public class AuthTests
    {
        readonly ServiceFixture f;
        public AuthTests(ServiceFixture f) { this.f = f; }

        /// <summary>
        /// Decodes a JWT's middle segment: base64url characters are mapped back to base64, and
        /// padding is restored to a multiple of 4. A 22-character segment gets (4 − 22 % 4) % 4 = 2
        /// "=" characters. A 24-character segment gets (4 − 0) % 4 = 0.
        /// </summary>
        static JObject Payload(string token)
        {
            var p = token.Split('.')[1].Replace('-', '+').Replace('_', '/');
            return JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(p.PadRight(p.Length + (4 - p.Length % 4) % 4, '='))));
        }

        /// <summary>
        /// Rights are the values of claims named with the "AR-" prefix, sorted so that they compare
        /// regardless of claim order.
        /// </summary>
        static string[] Rechte(JObject payload) => payload.Properties().Where(p => p.Name.StartsWith("AR-")).Select(p => (string)p.Value).OrderBy(x => x).ToArray();

        [Fact]
        public void Login_GivesTokenWithSubAndRights_AndAddsAKeyRowPerLogin()
        {
            var (sid, email) = f.AddUser("100", RenviZoAnwendungsrechte.SpulenstammdatenUndMietstatus, RenviZoAnwendungsrechte.Projektverwaltung);
            var payload = Payload(f.Login(email));
            Assert.Equal(sid.ToString("D"), (string)payload["sub"]);
            Assert.Equal(new[] { RenviZoAnwendungsrechte.SpulenstammdatenUndMietstatus.ToString(), RenviZoAnwendungsrechte.Projektverwaltung.ToString() }.OrderBy(x => x), Rechte(payload));
            // A second login with the same key must add a second key row, not reuse the first.
            f.Login(email);
            using (var db = f.Db())
            {
                Assert.Equal(2, db.UserPublicKey.Count(x => x.User_SID == sid && x.Key == "AQAB"));
            }
        }

        [Fact]
        public void Login_Refusals()
        {
            var (_, email) = f.AddUser("100", RenviZoAnwendungsrechte.SpulenstammdatenUndMietstatus);
            // An empty password is a bad request. A wrong password and an unknown address are both
            // plain Unauthorized.
            Assert.Equal(HttpStatusCode.BadRequest, f.Post(".auth/login/custom", new { eMail = email, passwort = "", key = "AQAB" }).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, f.Post(".auth/login/custom", new { eMail = email, passwort = "falsch", key = "AQAB" }).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, f.Post(".auth/login/custom", new { eMail = "niemand@test.example", passwort = ServiceFixture.Password, key = "AQAB" }).StatusCode);

            // A key that is not Base64 is refused with its own message text.
            var badKey = f.Post(".auth/login/custom", new { eMail = email, passwort = ServiceFixture.Password, key = "kein Base64!" });
            Assert.Equal(HttpStatusCode.Unauthorized, badKey.StatusCode);
            Assert.Equal("Key nicht im richtigen Format", badKey.Content.ReadAsStringAsync().Result);

            var (sid, vieleKunden) = f.AddUser("K0", RenviZoAnwendungsrechte.SpulenstammdatenUndMietstatus);
            using (var db = f.Db())
            {
                // Adds 50 further customer numbers, K1 to K50, with the same right. The login that
                // follows is refused with "Anmeldung nicht möglich".
                for (int i = 1; i <= 50; i++)
                {
                    db.UserCredits.Add(new de.brasavik.qualanor.aldaria.mobile.service.data.Models.UserCredits { User_SID = sid, Anwendungsrecht_ID = RenviZoAnwendungsrechte.SpulenstammdatenUndMietstatus, Kundennummer = "K" + i });
                }
                db.SaveChanges();
            }
            var tooMany = f.Post(".auth/login/custom", new { eMail = vieleKunden, passwort = ServiceFixture.Password, key = "AQAB" });
            Assert.Equal(HttpStatusCode.Unauthorized, tooMany.StatusCode);
            Assert.Equal("Anmeldung nicht möglich", tooMany.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void MeAndRefresh_GiveAFreshTokenWithTheRightsReadAgain()
        {
            var (sid, email) = f.AddUser("100", RenviZoAnwendungsrechte.SpulenstammdatenUndMietstatus);
            var token = f.Login(email);
            using (var db = f.Db())
            {
                // The right is granted after the token was issued. It can only appear in the new
                // tokens if the service reads rights again.
                db.UserCredits.Add(new de.brasavik.qualanor.aldaria.mobile.service.data.Models.UserCredits { User_SID = sid, Anwendungsrecht_ID = RenviZoAnwendungsrechte.Projektadministration, Kundennummer = "100" });
                db.SaveChanges();
            }
            // Both endpoints must answer with an identity array whose first entry carries the user
            // id and a new token.
            foreach (var response in new[] { f.Post(".auth/me", new { }, token), f.Get(".auth/refresh", token) })
            {
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                var identity = (JObject)JArray.Parse(response.Content.ReadAsStringAsync().Result)[0];
                Assert.Equal(sid.ToString("D"), (string)identity["userId"]);
                var payload = Payload((string)identity["idToken"]);
                Assert.Equal(sid.ToString("D"), (string)payload["sub"]);
                Assert.Contains(RenviZoAnwendungsrechte.Projektadministration.ToString(), Rechte(payload));
                // The new token must itself be accepted by a table endpoint.
                Assert.Equal(HttpStatusCode.OK, f.Get("tables/userdetails", (string)identity["idToken"]).StatusCode);
            }
            // Without a token, both endpoints refuse.
            Assert.Equal(HttpStatusCode.Unauthorized, f.Post(".auth/me", new { }).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, f.Get(".auth/refresh").StatusCode);
        }

        [Fact]
        public void MeAndRefresh_RefuseAUserWhoLostAllRights()
        {
            var (sid, email) = f.AddUser("100", RenviZoAnwendungsrechte.SpulenstammdatenUndMietstatus);
            var token = f.Login(email);
            using (var db = f.Db())
            {
                // After all the user's rights are removed, the earlier valid token no longer gets
                // a new one.
                db.UserCredits.RemoveRange(db.UserCredits.Where(x => x.User_SID == sid));
                db.SaveChanges();
            }
            Assert.Equal(HttpStatusCode.Unauthorized, f.Post(".auth/me", new { }, token).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, f.Get(".auth/refresh", token).StatusCode);
        }
    }
}
