using System;

namespace de.brasavik.qualanor.aldaria.mobile.service.data
{
    /// <summary>
    /// Audit fields shared by entities; all are optional, so records created without them stay
    /// valid.
    /// </summary>
    public interface IEntityBase
    {
        #region Properties

        /// <summary>
        /// Date when the entity is created.
        /// </summary>
        DateTimeOffset? DateCreated { get; set; }

        /// <summary>
        /// User that created the entity.
        /// </summary>
        string UserCreated { get; set; }

        /// <summary>
        /// Date when the entity is modified.
        /// </summary>
        DateTimeOffset? DateModified { get; set; }

        /// <summary>
        /// User that modified the entity.
        /// </summary>
        string UserModified { get; set; }

        #endregion Properties
    }
}
