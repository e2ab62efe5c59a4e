/*
 * Converts both ways between XmlFilter objects and config strings of the form "xml:" followed by
 * semicolon-separated XPath expressions.
 */
using System;
using System.Linq;
using WorkStation.Frameworks.Bus.Pipeline;
using WorkStation.Frameworks.Bus.Pipeline.Filters;

namespace WorkStation.Frameworks.Bus.Configuration
{
    public class XmlFilterCreator:IFilterCreator
    {
        public IFilter CreatorFilter(string config)
        {
            // Only the leading "xml:" is removed; callers have checked CanTranslate.
            var configStr = config.Substring("xml:".Length);

            // Blank segments are dropped but kept ones are not trimmed; for example "xml:/a; ;/b"
            // yields "/a" and "/b".
            return new XmlFilter
                       {
                           XPath =
                               configStr.Split(';').Where(v => !string.IsNullOrEmpty(v.Trim())).
                               ToArray()
                       };
        }


        public bool CanTranslate(string config)
        {
            // The prefix check is case-sensitive, so "XML:" is rejected.
            if (!string.IsNullOrEmpty(config)&&config.StartsWith("xml:"))
                return true;
            else
                return false;
        }


        public bool CanTranslateToConfigString(IFilter filter)
        {
            return filter is XmlFilter;
        }

        public string CreateConfigString(IFilter filter)
        {
            // This is the inverse of CreatorFilter: the XPaths are joined with ';' after the
            // "xml:" prefix.
            return string.Format("xml:{0}", string.Join(";", (filter as XmlFilter).XPath));
        }
    }
}
