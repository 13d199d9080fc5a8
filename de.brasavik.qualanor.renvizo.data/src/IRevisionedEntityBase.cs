/*
 * Adds a settable Deleted flag to the audit fields of IEntityBase.
 */
namespace de.brasavik.qualanor.renvizo.data
{
    public interface IRevisionedEntityBase : IEntityBase
    {
        bool Deleted { get; set; }
    }
}
