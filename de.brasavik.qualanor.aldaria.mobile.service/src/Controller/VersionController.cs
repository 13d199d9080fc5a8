/*
 * Returns the minimum client version from the MinimumVersion app setting, together with German and
 * English title and text read from two configuration sections. The version must parse, or the
 * request fails with an exception.
 */
namespace de.brasavik.qualanor.aldaria.mobile.service.Controller
{
    using System;
    using System.Web.Http;
    using System.Configuration;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using  de.brasavik.qualanor.aldaria.mobile.service.DataObjects;

    public class VersionController : ApiController
    {
        [HttpGet]
        [Route("api/version")]
        public IHttpActionResult GetVersion()
        {
            var minimumVersion = ConfigurationManager.AppSettings["MinimumVersion"];

            Version result;
            // TryParse only validates here. A missing or malformed setting throws, so no version
            // information is sent.
            if (!Version.TryParse(minimumVersion, out result))
            {
                throw new Exception("Invalid version string.");
            }
            
            NameValueCollection sectionDe = (NameValueCollection)ConfigurationManager.GetSection("versionInformationConfig/versionInformationDe");
            NameValueCollection sectionEn = (NameValueCollection)ConfigurationManager.GetSection("versionInformationConfig/versionInformationEn");

            // The raw setting string is returned, not the parsed Version. Both sections must
            // provide the keys VersionTitel and VersionText.
            VersionInformation versionInformation = new VersionInformation() { Version = minimumVersion, Texts = new List<VersionText>() { new VersionText { Culture="de", Title = sectionDe["VersionTitel"], Text = sectionDe["VersionText"] },
                        new VersionText { Culture ="en", Title = sectionEn["VersionTitel"], Text = sectionEn["VersionText"] } } };
            return Json(versionInformation);
        }
    }
}
