/*
 * Gives the path of the sync store database in the personal folder, creating an empty file there
 * first if none exists.
 */
using System;
using de.brasavik.qualanor.aldaria.mobile.Services;
using System.IO;

namespace de.brasavik.qualanor.aldaria.mobile.Android
{
    public class PlatformServiceImplementation : IPlatformService
    {
        public string GetSyncStore()
        {
            string path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "syncstore.db");                   
            if (!File.Exists(path))
                File.Create(path).Dispose();              
            return path;
        }
    }
}
