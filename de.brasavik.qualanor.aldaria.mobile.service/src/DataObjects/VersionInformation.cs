/*
 * A version with its texts, where each VersionText gives one culture's title and body.
 */
using System.Collections.Generic;

namespace de.brasavik.qualanor.aldaria.mobile.service.DataObjects
{
    public class VersionInformation
    {
        public string Version { get; set; }
        public List<VersionText> Texts { get; set; }
    }

    public class VersionText
    {
        public string Culture { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
    }
}
