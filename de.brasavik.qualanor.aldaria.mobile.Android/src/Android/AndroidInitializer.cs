/*
 * Hooks the Android platform into Prism startup; RegisterTypes adds no platform-specific container
 * registrations.
 */
using de.brasavik.qualanor.aldaria.mobile.Services;
using Prism;
using Prism.Ioc;

namespace de.brasavik.qualanor.aldaria.mobile.Android
{
    public class AndroidInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        
        }
    }
}
