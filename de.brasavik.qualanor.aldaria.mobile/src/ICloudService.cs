/*
 * Extends the shared cloud-service contract, bound to this app's User type, with a current-user
 * lookup and version information retrieval.
 */
using Microsoft.WindowsAzure.MobileServices;
using System.Threading.Tasks;
using de.brasavik.qualanor.aldaria.mobile.DataObjects;

namespace de.brasavik.qualanor.aldaria.mobile
{
	public interface ICloudService: de.brasavik.common.mobile.service.ICloudService<User>
	{
		MobileServiceUser GetCurrentUser();
		Task<VersionInformation> GetVersionInformation();
	}
}
