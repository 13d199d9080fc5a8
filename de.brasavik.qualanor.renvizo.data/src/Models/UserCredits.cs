using de.brasavik.qualanor.renvizo.data.Models.Auth;
using System;

namespace de.brasavik.qualanor.renvizo.data.Models
{
    /// <summary>
    /// Eine an einen Benutzer vergebene Berechtigung zur Verwendungs/Einsicht von Systemfunktionen
    /// </summary>
    public class UserCredits : VersionedEntityBase
    {
        /// <summary>
        /// ID der Berechtigung
        /// </summary>
        public Guid ID { get; set; }


        
        /// <summary>
        /// ID des Users, der die Berechtigung hält
        /// </summary>
        public Guid User_SID { get; set; }

        /// <summary>
        /// Der Benutzer, der diese Berechtigung bekommen hat
        /// </summary>
        public virtual User User { get; set; }




        /// <summary>
        /// ID des Users, der die Berechtigung erstelle hat
        /// </summary>
        public Guid? UserCreated_SID { get; set; }


        /// <summary>
        /// Der Benutzer, der den Eintrag angelegt hat
        /// </summary>
        public virtual User UserCreatedBy { get; set; }



        /// <summary>
        /// ID des zugehörigen Anwendungsrechtes
        /// </summary>
        public Guid Anwendungsrecht_ID { get; set; }

        /// <summary>
        /// Das zugehörge Anwendungsrecht
        /// </summary>
        public virtual Anwendungsrecht Anwendungsrecht { get; set; }




        /// <summary>
        /// Die Kundennummer zu der das Recht zu beziehen ist.
        /// </summary>
        public string Kundennummer { get; set; }



        /// <summary>
        /// Der Kunde auf den sich die Berechtigung bezieht
        /// </summary>
        public virtual Kunde Kunde { get; set; }



        /// <summary>
        /// Projekt-Id. Ist auf einen Wert gesetzt, dann bezieht sich diese Berechtigung/Zuweisung lediglich
        /// auf ein bestimmtes einzelnes Projekt. Ist der Wert null, gilt die Berechtigung/Zuweisung für alle Projekte
        /// </summary>
        public Guid? Projekt_ID { get; set; }




        /// <summary>
        /// Spulennummer. Ist die Spulennummer ungleich null, dann bezieht sich die Berechtigung nur auf diese Spule
        /// </summary>
        public string Spulennummer { get; set; }



        /// <summary>
        /// Bewegungsnummer.Ist die Spulennummer ungleich null und die Bewegungsnummer ungleich null,
        /// dann bezieht sich die Berechtigung lediglich auf die benannte Bewegung dieser Spule
        /// </summary>
        public string Bewegungsnummer { get; set; }

    }
}
