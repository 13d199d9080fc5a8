using de.brasavik.common.mobile.service.data;


namespace de.brasavik.qualanor.aldaria.mobile.service.data.Models
{
    /// <summary>
    /// Article type with its diameter; joined to other models by QUALANORType.
    /// </summary>
    public class Artikel : SysPropsBase
    {
        #region Properties

        public string QUALANORType { get; set; }

        public string Typ { get; set; }

        public decimal Durchmesser { get; set; }

        #endregion Properties
    }
}
