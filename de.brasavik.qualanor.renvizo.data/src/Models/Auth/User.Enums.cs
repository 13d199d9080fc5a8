namespace de.brasavik.qualanor.renvizo.data.Models.Auth
{
    /// <summary>
    /// renviZo Website-Login: Anrede Benutzerprofil
    /// </summary>
    public enum UserDetailsAnrede
    {
        /// <summary>
        /// Salutation stored as an integer; only the two values are defined.
        /// </summary>
        Herr = 0,
        Frau = 1,
    }

    /// <summary>
    /// Microsoft Azure B2C: Sprache Anmeldedaten
    /// </summary>
    public enum Sprache
    {
        /// <summary>
        /// Language of the sign-in data; only German and English are defined.
        /// </summary>
        Deutsch = 0,
        Englisch = 1,
    }

    /// <summary>
    /// renviZo Website-Login: Status Benutzerprofil
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// 0 is active, 1 is an invitation not yet accepted.
        /// </summary>
        Aktiv = 0,
        Eingeladen = 1,
    }

}
