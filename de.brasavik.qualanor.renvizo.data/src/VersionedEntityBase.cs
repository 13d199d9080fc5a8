using System.ComponentModel.DataAnnotations;

namespace de.brasavik.qualanor.renvizo.data
{
    /// <summary>
    /// Base for entities with audit fields and a RowVersion concurrency token.
    /// </summary>
    public class VersionedEntityBase : EntityBase, IVersionedEntityBase
    {
        /// <summary>
        /// Row version maintained by the database.
        /// </summary>
        [Timestamp]
        public byte[] RowVersion { get; set; }
    }
}
