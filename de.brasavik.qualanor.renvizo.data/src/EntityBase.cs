using System;

namespace de.brasavik.qualanor.renvizo.data
{
    /// <summary>
    /// Base for entities that carry audit fields; DataContext fills them in when saving.
    /// </summary>
    public class EntityBase : IEntityBase
    {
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
    }
}
