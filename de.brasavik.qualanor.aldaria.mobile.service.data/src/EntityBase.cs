using System;

namespace de.brasavik.qualanor.aldaria.mobile.service.data
{
    /// <summary>
    /// Base for entities that carry audit fields; implements IEntityBase, so the four values are
    /// the same as the interface's and nothing here fills them in.
    /// </summary>
    public class EntityBase : IEntityBase
    {
        #region Properties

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

        #endregion Properties
    }
}
