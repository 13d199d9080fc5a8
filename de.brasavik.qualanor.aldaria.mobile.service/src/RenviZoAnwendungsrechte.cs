using System;

namespace de.brasavik.qualanor.aldaria.mobile.service
{
    /// <summary>
    /// Ids of the usage rights (dbo.Anwendungsrecht) that the service checks.
    /// </summary>
    public static class RenviZoAnwendungsrechte
    {
        public static readonly Guid SpulenstammdatenUndMietstatus = new Guid("edffceb8-5cf7-ea11-b298-82ea2b11832b");
        public static readonly Guid Projektadministration = new Guid("48ab05a5-f112-eb11-b29a-82ea2b11832b");
        public static readonly Guid Projektverwaltung = new Guid("49ab05a5-f112-eb11-b29a-82ea2b11832b");
    }
}
