using System;
using System.Configuration;
using System.Web;
using System.Web.Http;
using SqlServer.StandIn;

namespace de.brasavik.qualanor.aldaria.mobile.service
{
    public class WebApiApplication : HttpApplication
    {
        protected void Application_Start()
        {
            // ALDARIA_DATA_DIRECTORY puts the database files elsewhere than App_Data (the tests use it).
            var dataDirectory = Environment.GetEnvironmentVariable("ALDARIA_DATA_DIRECTORY");
            if (!string.IsNullOrEmpty(dataDirectory))
            {
                AppDomain.CurrentDomain.SetData("DataDirectory", dataDirectory);
            }

            GlobalConfiguration.Configure(WebApiConfig.Register);

            // Both contexts create their tables in the one database: the main database's first, then the views over it,
            // which stand for some of the service's read tables; then a new database gets the demo rows.
            var connectionString = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
            using (var db = new qualanor.renvizo.data.DataContext("ConnectionString"))
            {
                db.Database.Initialize(false);
            }
            StandInFactory.ApplyScriptOnce(connectionString, Server.MapPath("~/App_Data/views.sql"));
            using (var db = new data.DataContext("ConnectionString"))
            {
                db.Database.Initialize(false);
            }
            StandInFactory.ApplyScriptOnce(connectionString, Server.MapPath("~/App_Data/demo-data.sql"));
        }
    }
}
