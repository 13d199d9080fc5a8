/*
 * Sets up Web API when Application_Start calls Register through GlobalConfiguration.Configure. It
 * maps attribute routes, applies the mobile app configuration, and adds a handler that
 * authenticates App Service tokens with the signing key, audience and issuer from the app
 * settings. Responses are JSON only, with camelCase property names.
 */
using Microsoft.Azure.Mobile.Server.Authentication;
using Microsoft.Azure.Mobile.Server.Config;
using Newtonsoft.Json.Serialization;
using System.Configuration;
using System.Web.Http;

namespace de.brasavik.qualanor.aldaria.mobile.service
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.MapHttpAttributeRoutes();
            new MobileAppConfiguration().ApplyTo(config);
            config.MessageHandlers.Add(new AppServiceAuthenticationHandler(
                ConfigurationManager.AppSettings["SigningKey"], ConfigurationManager.AppSettings["ValidAudience"], ConfigurationManager.AppSettings["ValidIssuer"]));

            config.Formatters.Remove(config.Formatters.XmlFormatter);
            config.Formatters.JsonFormatter.SerializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();
        }
    }
}
