/*
 * The login request: e-mail, password and key, the three fields the app's TokenService posts; Id
 * is not among them.
 */
using System;

namespace de.brasavik.qualanor.aldaria.mobile.service.DataObjects
{
    /// <summary>
    /// Login request body.
    /// </summary>
    public class User
    {
        public Guid Id { get; set; }
        public string EMail { get; set; }
        public string Passwort { get; set; }
        public string Key { get; set; }
    }
}
