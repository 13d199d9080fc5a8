using System;

using System.ComponentModel.DataAnnotations;


namespace de.brasavik.qualanor.aldaria.mobile.service.data.Models
{
    /// <summary>
    /// User credentials.
    /// User can have multiple credentials of different types.
    /// </summary>
    public class UserCredits
    {
        #region Properties
        /// <summary>
        /// Id     
        /// </summary>
        public Guid ID { get; set; }   

        /// <summary>
        /// User key
        /// </summary>
        public Guid User_SID { get; set; }
        #endregion Properties

        #region Navigation Properties

        /// <summary>
        /// Concurrency token: a save fails if the row changed after it was loaded.
        /// </summary>
        [Timestamp]
        public byte[] RowVersion { get; set; }

        /// <summary>
        /// User
        /// </summary>
        public virtual User User { get; set; }

        /// <summary>
        /// Key of the user who granted this right; null when none is recorded.
        /// </summary>
        public Guid? UserCreated_SID { get; set; }

        #endregion Navigation Properties

        #region Additional properties (Entity Base)

        /// <summary>
        /// Anwendungsrecht ID
        /// </summary>
        public Guid Anwendungsrecht_ID { get; set; }

        /// <summary>
        /// Kundennummer
        /// </summary>
        public string Kundennummer { get; set; }

        /// <summary>
        /// Projekt ID
        /// </summary>
        public Guid? Projekt_ID { get; set; }

        /// <summary>
        /// Spulennummer
        /// </summary>
        public string Spulennummer { get; set; }

        /// <summary>
        /// Bewegungsnummer
        /// </summary>
        public string Bewegungsnummer { get; set; }



        /// <summary>
        /// Date when the entity is created.
        /// </summary>
        public DateTimeOffset? DateCreated { get; set; }

        /// <summary>
        /// User that created the entity.
        /// </summary>
        public string UserCreated { get; set; }

        /// <summary>
        /// Date when the entity is modified.
        /// </summary>
        public DateTimeOffset? DateModified { get; set; }

        /// <summary>
        /// User that modified the entity.
        /// </summary>
        public string UserModified { get; set; }

        #endregion Additional properties (Entity Base)
    }
}
