/*
 * Issues signed tokens for e-mail/password logins and reissues them for callers who already hold
 * one. Post checks the password against a salted hash, requires the user to have credit rows, caps
 * distinct customer numbers at 50 and stores the client's Base64 public key before issuing a
 * token. Me and Refresh read the caller's SID from the current identity and rebuild the claims
 * from the database. All three attach one numbered "AR-" claim per distinct right and sign with
 * the same key, audience, issuer and lifetime. Each controller instance owns one DataContext,
 * which Dispose releases.
 */
using Microsoft.Azure.Mobile.Server.Login;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Security.Claims;
using System.Web.Http;
using de.brasavik.common.mobile.service.dataobjects;
using de.brasavik.qualanor.aldaria.mobile.service.data;
using de.brasavik.qualanor.aldaria.mobile.service.data.Models;
using de.brasavik.qualanor.aldaria.mobile.service.DataObjects;
using de.brasavik.qualanor.aldaria.mobile.service.Helper;
using System.Security.Cryptography;
using DAT = de.brasavik.qualanor.aldaria.mobile.service.DataObjects;



namespace de.brasavik.qualanor.aldaria.mobile.service.Controller
{
    public class CustomAuthController : ApiController
    {

        /// <summary>
        /// 31536000 is 365 × 86400, so every token issued here stays valid for 365 days.
        /// </summary>
        private static readonly int TOKEN_EXPIRATION_SECONDS = 31536000;
        private DataContext db;
        /// <summary>
        /// The signing key, audience and issuer are read once per instance in the constructor and
        /// passed unchanged to every CreateToken call, so tokens from all three endpoints match.
        /// </summary>
        private string signingKey;
        private string audience;
        private string issuer;

        public CustomAuthController()
        {
            db = new DataContext("ConnectionString");
            signingKey = ConfigurationManager.AppSettings["SigningKey"];
            audience = ConfigurationManager.AppSettings["ValidAudience"];
            issuer = ConfigurationManager.AppSettings["ValidIssuer"];
        }


        /// <summary>
        /// A missing body, e-mail or password gives 400. An unknown user, wrong password, user
        /// without credit rows, more than 50 customer numbers or a non-Base64 key gives 401.
        /// </summary>
        [HttpPost]
        [Route(".auth/login/custom")]
        public IHttpActionResult Post([FromBody] DAT.User body)
        {
            // Validate input
            if (body == null || body.EMail == null || body.EMail.Length == 0
                      || body.Passwort == null || body.Passwort.Length == 0)
            {
                return BadRequest();
            }

            // Validate user
            try
            {                
                Guid sid;
                // ValidateUser throws ArgumentException for an unknown e-mail, and the catch below
                // turns that into a plain 401.
                if (ValidateUser(body.EMail, body.Passwort, out sid))
                {
                    // Customer numbers are counted once each. For example, 60 credit rows that
                    // share 3 numbers pass this check, but 51 distinct numbers are refused.
                    var teilnehmerschein = db.UserCredits.Where(x => x.User_SID == sid).Select(x => x.Kundennummer).Distinct();
                    if (teilnehmerschein.Count() > 50)
                    {
                        // The catch block compares this exact text, so both must change together
                        // or the case falls back to a bare 401.
                        throw new ArgumentException("Anmeldung nicht möglich");
                    }

                    // From here on, body.Id carries the user's SID into the key row and the
                    // claims.
                    body.Id = sid;
                }
                else
                {                    
                    return Unauthorized();
                }
            }
            catch (Exception ex)
            {
                if (ex.Message == "Anmeldung nicht möglich")
                {
                    // The message has no line break, so the split returns it whole and it becomes
                    // the reason phrase.
                    var statusdescription = ex.Message.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    HttpResponseMessage message = new HttpResponseMessage(HttpStatusCode.Unauthorized)
                    {
                        Content = new StringContent(ex.Message),
                        ReasonPhrase = statusdescription[0]
                    };

                    return ResponseMessage(message);
                }
                else
                { 
                    return Unauthorized();
                }
            }

            //key validieren (exception)
            try
            {
                // The key's format is only checked here. The decoded bytes are discarded, the
                // original string is stored, and a null key also throws and ends in 401.
                var bytearray = Convert.FromBase64String(body.Key);
            }
            catch(Exception ex)
            {
                // The reason phrase is the first line of the exception message, while the body
                // always has the fixed German text.
                var statusdescription = ex.Message.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                HttpResponseMessage message = new HttpResponseMessage(HttpStatusCode.Unauthorized)
                {
                    Content = new StringContent("Key nicht im richtigen Format"),
                    ReasonPhrase = statusdescription[0]
                };

                return ResponseMessage(message);
            }


            // Each successful login adds a new key row for the user. Earlier rows are not touched
            // here.
            UserPublicKey entity = db.UserPublicKey.Create();
            entity.User_SID = body.Id;
            entity.Key = body.Key;
            entity.DateCreated = DateTimeOffset.Now;
            entity.UserCreated = body.Id.ToString();
            db.UserPublicKey.Add(entity);
            // Saving happens before the token is built, so a failed save ends the request without
            // a token.
            db.SaveChanges();


            // Create claims.
            Claim[] claims = new Claim[]
            {
                // The following claim is the minimum needed if not also using the
                // X-ZUMO-AUTH header or Easy Tables / Easy APIs.
                new Claim("sub", body.Id.ToString("D")),
                new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/primarysid", body.Id.ToString("D")),
            };
            // Each distinct right ID gets one claim. For example, rows with rights 7, 7 and 9 give
            // "AR-0"="7" and "AR-1"="9". Because the keys are distinct, IndexOf equals their
            // position, and with no ordering the numbering follows the database's row order.
            var teilnehmerscheine = db.UserCredits.Where(x => x.User_SID == body.Id).GroupBy(x => x.Anwendungsrecht_ID).Select(x => x.Key).ToList();
            foreach (var item in teilnehmerscheine)
            {
                claims = claims.Concat(new Claim[]
                {                
                new Claim($"AR-{teilnehmerscheine.IndexOf(item)}",item.ToString()),
                 }
            ).ToArray();
            }
         
            // Create token.
            JwtSecurityToken token = AppServiceLoginHandler.CreateToken(
                claims, signingKey, audience, issuer, TimeSpan.FromSeconds(TOKEN_EXPIRATION_SECONDS));
            // The user ID returned to the client is the e-mail. The SID is only in the "sub" and
            // primarysid claims.
            return Ok(new LoginResult()
            {
                AuthenticationToken = token.RawData,
                User = new LoginResultUser() { UserId = body.EMail }
            });
        }

        /// <summary>
        /// Returns a fresh token and its claims for an authenticated caller, built from the current
        /// credit rows rather than the old token's claims.
        /// </summary>
        [HttpPost]
        [Authorize]
        [Route(".auth/me")]
      
        public IHttpActionResult Me()
        {           
            // The NameIdentifier claim must exist and hold a GUID. Otherwise FindFirst returns
            // null or Guid.Parse throws.
            string claimname = ((ClaimsPrincipal)this.User).FindFirst(ClaimTypes.NameIdentifier).Value;
            Guid userguid = Guid.Parse(claimname);
            // Create claims.
            Claim[] claims = new Claim[]
            {
                // The following claim is the minimum needed if not also using the
                // X-ZUMO-AUTH header or Easy Tables / Easy APIs.
                new Claim("sub", claimname),
            };

            // A user who no longer exists or has no rights left is refused as at login.
            var user = db.User.SingleOrDefault(x => x.SID == userguid);
            if (user == null || !db.UserCredits.Any(x => x.User_SID == user.SID))
            {
                return Unauthorized();
            }
            if (user != null)
            {
                // Rights are numbered as at login. Only "sub" and the AR claims are included,
                // without the primarysid claim that login adds.
                var teilnehmerscheine = db.UserCredits.Where(x => x.User_SID == user.SID).GroupBy(x => x.Anwendungsrecht_ID).Select(x => x.Key).ToList();
                foreach (var item in teilnehmerscheine)
                {
                    claims = claims.Concat(new Claim[]
                    {                
                    new Claim($"AR-{teilnehmerscheine.IndexOf(item)}",item.ToString()),
                     }
                ).ToArray();
                }
            }

            // Create token.
            JwtSecurityToken token = AppServiceLoginHandler.CreateToken(
                claims, signingKey, audience, issuer, TimeSpan.FromSeconds(TOKEN_EXPIRATION_SECONDS));

            // UserId here is the SID text, unlike login, which returns the e-mail.
            return Ok(new List<AppServiceIdentity>()
                {
                    new AppServiceIdentity()
                    {
                        UserId = claimname  ,
                        IdToken = token.RawData,
                        ProviderName = "custom",
                         UserClaims = claims.Select(c => new UserClaim() { Type = c.Type, Value = c.Value }).ToList(),
                    }
                });
        }

        /// <summary>
        /// Does the same as Me but answers HTTP GET. It applies the same existence and credit check
        /// and returns the same response shape.
        /// </summary>
        [HttpGet]  
        [Authorize]
        [Route(".auth/refresh")]
        public IHttpActionResult Refresh()
        {
            string claimname = ((ClaimsPrincipal)this.User).FindFirst(ClaimTypes.NameIdentifier).Value;
            Guid userguid = Guid.Parse(claimname);
            // Create claims.
            Claim[] claims = new Claim[]
            {
                // The following claim is the minimum needed if not also using the
                // X-ZUMO-AUTH header or Easy Tables / Easy APIs.
                new Claim("sub", claimname),
            };

            var user = db.User.SingleOrDefault(x => x.SID == userguid);
            if (user == null || !db.UserCredits.Any(x => x.User_SID == user.SID))
            {
                return Unauthorized();
            }
            if(user != null)
            {
                var teilnehmerscheine = db.UserCredits.Where(x => x.User_SID == user.SID).GroupBy(x => x.Anwendungsrecht_ID).Select(x=> x.Key).ToList();
                foreach(var item in teilnehmerscheine)
                {
                    claims = claims.Concat(new Claim[]
                    {                
                    new Claim($"AR-{teilnehmerscheine.IndexOf(item)}",item.ToString()),
                     }
                ).ToArray();
                } 
            }
           
            // Create token.
            JwtSecurityToken token = AppServiceLoginHandler.CreateToken(
                claims, signingKey, audience, issuer, TimeSpan.FromSeconds(TOKEN_EXPIRATION_SECONDS));
            
            return Ok(new List<AppServiceIdentity>()
                {                   
                    new AppServiceIdentity()
                    {
                        IdToken = token.RawData,
                        ProviderName = "custom",
                        UserClaims = claims.Select(c => new UserClaim() { Type = c.Type, Value = c.Value }).ToList(),
                        UserId = claimname  ,
                    }
                });
        }



        #region Hilfsmethoden  

        /// <summary>
        /// Disposes the DataContext created in the constructor.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The context is released only on the managed dispose path.
            if (disposing)
            {
                db.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Validation

        /// <summary>
        /// Validates user
        /// </summary>
        /// <param name="email"></param>
        /// <param name="password"></param>
        public bool ValidateUser(string email, string password)
        {
            Guid sid;
            // The SID is discarded. This overload throws the same exceptions as the overload it
            // calls.
            return this.ValidateUser(email, password, out sid);
        }

        /// <summary>
        /// Validates user
        /// </summary>
        /// <param name="email">email</param>
        /// <param name="password">password</param>
        public bool ValidateUser(string email, string password, out Guid sid)
        {
            if (db == null)
            {
                throw new Exception("DataContext not instantiated");
            }
            bool isValidated = false;
            string pwd;

            // SingleOrDefault throws if two users share the e-mail, and an unknown e-mail is
            // reported as an exception rather than false.
            data.Models.User currentUser = db.User.Where(u => u.EMail == email).SingleOrDefault();
            if (currentUser == null)
            {
                throw new ArgumentException("Benutzer unbekannt");
            }
            sid = currentUser.SID;
            pwd = currentUser.Password;
            // The stored salt is Base64. Its decoded bytes are read as UTF-16 text, and that
            // string is what the hash helper receives.
            byte[] salt = Convert.FromBase64String(currentUser.PasswordSalt);
            string saltstring = Encoding.Unicode.GetString(salt);
            string base64Hash, hexHash;
            if (password != null)
            {
                PasswordHelper.EncodePassword(password, saltstring, out base64Hash, out hexHash);
                // Only the Base64 form of the hash is compared with the stored password. The hex
                // form is unused.
                if (base64Hash == pwd)
                {
                    isValidated = true;
                }

            }

            // A correct password still fails when the user has no credit rows.
            if (!db.UserCredits.Any(x => x.User_SID == currentUser.SID))
            {
                isValidated = false;
            }

            if (isValidated)
            {
                sid = currentUser.SID;
            }
            else
            {
                // A rejected user yields the empty GUID, so callers never receive the SID of a
                // failed login.
                sid = new Guid();
            }

            return isValidated;
        }
        #endregion

        #endregion

    }
}
