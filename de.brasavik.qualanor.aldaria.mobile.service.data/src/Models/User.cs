using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace de.brasavik.qualanor.aldaria.mobile.service.data.Models
{
    /// <summary>
    /// User account; does not derive from EntityBase, so the audit fields and RowVersion are
    /// declared here directly.
    /// </summary>
    public class User
    {
        #region Properties

        /// <summary>
        /// Unique identifier.
        /// </summary>
        public Guid SID { get; set; }

        /// <summary>
        /// User name.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// EMail address.
        /// </summary>
        public string EMail { get; set; }

        /// <summary>
        /// Used together with PasswordSalt for password hashing.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Salt used for password hashing.
        /// </summary>
        public string PasswordSalt { get; set; }

        /// <summary>
        /// Date when password needs to be change.
        /// </summary>
        public DateTime? PasswordChange { get; set; }

        /// <summary>
        /// User status.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Reset token for forgotten password.
        /// </summary>
        public string ResetToken { get; set; }

        /// <summary>
        /// Token that was included in the email to complete the user registration
        /// </summary>
        public string InvitedRegistrationToken { get; set; }

        /// <summary>
        /// Token that was included in the email to complete the user registration
        /// </summary>
        public string SelfServiceRegistrationToken { get; set; }
        /// <summary>
        /// Datum der Zustimmung zu den Nutzungsbedingungen
        /// </summary>
        public DateTime? DatumZustimmungNutzungsbedingungen { get; set; }
        /// <summary>
        /// Datum der Zustimmung zu den Datenschutzbestimmungen
        /// </summary>
        public DateTime? DatumZustimmungDatenschutzbestimmungen { get; set; }

        #endregion Properties

        #region Navigation properties
        /// <summary>
        /// Access rights of the user, loaded lazily by Entity Framework because the property is
        /// virtual.
        /// </summary>
        public virtual ICollection<UserCredits> UserCredits { get; set; }

        #endregion Navigation properties

        #region Additional properties (Entity Base)

        /// <summary>
        /// Concurrency token: Entity Framework adds it to the WHERE of updates and deletes, so a
        /// row changed by someone else since loading makes the save fail instead of overwriting.
        /// </summary>
        [Timestamp]
        public byte[] RowVersion { get; set; }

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
        #endregion
    }
}
