/*
 * Adds a RowVersion byte array, marked with the data-annotation Timestamp attribute, to the audit
 * fields.
 */
using System.ComponentModel.DataAnnotations;

namespace de.brasavik.qualanor.renvizo.data
{
    public interface IVersionedEntityBase : IEntityBase
    {
        [Timestamp]
        byte[] RowVersion { get; set; }
    }
}
