/*
 * Settings per integer Quittung_ID: a Quittungsreport and a Rolle, each with a string mirror, and
 * five flags for hiding Referenzfeld entries. QuittungTextsatz records refer to it through
 * Quittung_ID.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.qualanor.renvizo.data.Models
{
	public class QuittungParameter : VersionedEntityBase
	{
		public int Quittung_ID { get; set; }
		public QuittungParameterQuittungsreport Quittungsreport { get; set; }
		/// <summary>
		/// Name wrappers stored in the enum columns; their setters throw on an unknown enum name.
		/// </summary>
		public string QuittungsreportString { get { return Quittungsreport.ToString(); } set { Quittungsreport = (QuittungParameterQuittungsreport)Enum.Parse(typeof(QuittungParameterQuittungsreport), value, true); } }
		public QuittungParameterRolle Rolle { get; set; }
		/// <summary>
		/// Same pattern as QuittungsreportString: the getter returns the Rolle member name, the
		/// setter parses case-insensitively into Rolle.
		/// </summary>
		public string RolleString { get { return Rolle.ToString(); } set { Rolle = (QuittungParameterRolle)Enum.Parse(typeof(QuittungParameterRolle), value, true); } }
		public bool HideReferenzfeld1 { get; set; }
		public bool HideReferenzfeld2 { get; set; }
		public bool HideReferenzfeldZeile1 { get; set; }
		public bool HideReferenzfeldZeile2 { get; set; }
		public bool HideReferenzfeldZeile3 { get; set; }
	}
}
