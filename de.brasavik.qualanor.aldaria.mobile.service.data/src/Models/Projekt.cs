/*
 * Holds one Projekt keyed by a Guid Item_ID, with its Projektnummer, Bezeichnung and Firma.
 * ProjektleiterVorname and ProjektleiterNachname are separate strings, and User_SID is the owning
 * user key.
 */
using System;
using de.brasavik.common.mobile.service.data;

namespace de.brasavik.qualanor.aldaria.mobile.service.data.Models
{
    public class Projekt : SysPropsBase
    {
        #region Properties

        public Guid Item_ID { get; set; }

        public string Projektnummer { get; set; }

        public string Bezeichnung { get; set; }

        public string Firma { get; set; }

        public string ProjektleiterVorname { get; set; }

        public string ProjektleiterNachname { get; set; }

        public Guid User_SID { get; set; }

        #endregion Properties
    }
}
