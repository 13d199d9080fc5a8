using de.brasavik.common.mobile.service.data;

namespace de.brasavik.qualanor.aldaria.mobile.service.data.Models
{
    /// <summary>
    /// Display name of an article type; links to Artikel and Seriennummer only by the shared
    /// QUALANORType value.
    /// </summary>
    public class ArtikelKonfiguration : SysPropsBase
    {
        #region Properties

        public string QUALANORType { get; set; }

        public string Bezeichnung { get; set; }


        #endregion Properties
    }
}
