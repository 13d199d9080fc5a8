namespace de.brasavik.qualanor.renvizo.data.Models
{
    /// <summary>
    /// Zuweisung von Koordinaten zu Postleitzahlen
    /// </summary>
    public class PLZKoordinaten
    {
        /// <summary>
        /// Die Postleitzahl
        /// </summary>
        public string PLZ { get; set; }

        /// <summary>
        /// ISO Länder Code
        /// </summary>
        public string Land { get; set; }

        /// <summary>
        /// Ort
        /// </summary>
        public string Ort { get; set; }

        /// <summary>
        /// Breitengrad der Koordinaten
        /// </summary>
        public decimal Lat { get; set; }

        /// <summary>
        /// Längengrad der Koordinaten
        /// </summary>
        public decimal Long { get; set; }

    }
}
