using System;
using System.ComponentModel.DataAnnotations;

namespace de.brasavik.qualanor.aldaria.mobile.service.data.Models
{
    /// <summary>
    /// Public key registered for a user; LogoutDatum stays null until that key is logged out.
    /// </summary>
    public class UserPublicKey
    {
        #region Properties

        /// <summary>
        /// UserPublicKey Id     
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// User key
        /// </summary>
        public Guid User_SID { get; set; }

        /// <summary>
        /// Public key
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Logout date
        /// </summary>
        public DateTimeOffset? LogoutDatum { get; set; }

        /// <summary>
        /// Concurrency token, so two logouts of the same key cannot both save over each other.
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
