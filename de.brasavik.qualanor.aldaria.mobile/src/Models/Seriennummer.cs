using CommunityToolkit.Datasync.Client;
using CommunityToolkit.Datasync.Client.Http;
using CommunityToolkit.Datasync.Client.Offline;
using de.brasavik.qualanor.aldaria.mobile.Models;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;

namespace de.brasavik.qualanor.aldaria.mobile.Models
{
}
