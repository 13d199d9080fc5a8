/*
 * Base of the service models: OfflineClientEntity plus a nullable CreatedAt.
 */
namespace de.brasavik.qualanor.aldaria.mobile.Models
{
    public abstract class ServiceTableData : OfflineClientEntity
    {
        public DateTimeOffset? CreatedAt { get; set; }
    }
}
