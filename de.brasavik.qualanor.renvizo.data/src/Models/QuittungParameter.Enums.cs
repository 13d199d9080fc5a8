/*
 * Receipt report kinds and role codes, each numbered explicitly and consecutively from 0, so
 * Lieferschein and HST are the defaults.
 */
namespace de.brasavik.qualanor.renvizo.data.Models
{
    public enum QuittungParameterQuittungsreport
    {
        Lieferschein = 0,
        Abholquittung = 1,
        Anlieferavis = 2,
        Freimeldequittung = 3,
        Eingangsquittung = 4,
        Ausgangsquittung = 5,
        Verschrottungsquittung = 6,
        Inventurquittung = 7,
        Produktionsquittung = 8,
        /// <summary>
        /// Highest report value is 9; members added after it leave existing numbers unchanged.
        /// </summary>
        EingangAusAbholauftraegenQuittung = 9,
    }

    public enum QuittungParameterRolle
    {
        HST = 0,
        KND = 1,
        GRH = 2,
        WRK = 3,
        SPD = 4,
        DIS = 5,
        ABH = 6,
        REP = 7,
        FRM = 8,    // Freimelden
    }
}
