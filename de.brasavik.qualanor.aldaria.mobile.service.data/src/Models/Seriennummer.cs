/*
 * Holds a SpulenNrVon to SpulenNrBis pair as strings for one QUALANORType, which matches Artikel
 * and ArtikelKonfiguration by that value. It also has an optional int Pruefziffer.
 */
using de.brasavik.common.mobile.service.data;

namespace de.brasavik.qualanor.aldaria.mobile.service.data.Models
{
    public class Seriennummer : SysPropsBase
    {
        #region Properties

        public string QUALANORType { get; set; }

        public string SpulenNrVon { get; set; }

        public string SpulenNrBis { get; set; }

        public int? Pruefziffer { get; set; }

        #endregion Properties
    }

}
