// Stand-in for IIS's configuration API (Microsoft.Web.Administration) that works on an applicationHost.config XML file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Microsoft.Web.Administration
{
    public sealed class ServerManager : IDisposable
    {
        readonly Configuration host;
        readonly Dictionary<string, Configuration> webConfigs = new Dictionary<string, Configuration>(StringComparer.OrdinalIgnoreCase);

        // The file named by IIS_APPHOST_CONFIG; otherwise IIS's own location, which this machine lacks.
        public ServerManager() : this(DefaultPath()) { }

        public ServerManager(string applicationHostConfigurationPath)
        {
            host = new Configuration(applicationHostConfigurationPath, true);
        }

        static string DefaultPath()
        {
            string path = Environment.GetEnvironmentVariable("IIS_APPHOST_CONFIG");
            return string.IsNullOrEmpty(path)
                ? Environment.ExpandEnvironmentVariables(@"%windir%\system32\inetsrv\config\applicationHost.config")
                : path;
        }

        public ApplicationPoolCollection ApplicationPools =>
            new ApplicationPoolCollection(host.GetSection("system.applicationHost/applicationPools").Element);

        public SiteCollection Sites => new SiteCollection(host.GetSection("system.applicationHost/sites").Element);

        public Configuration GetApplicationHostConfiguration() => host;

        // The web.config in the folder of the site's root virtual directory; a missing file starts empty.
        // UpdateSite and UpdateSiteWebConfig ask for it before they check that the site exists: an
        // unknown site gets an empty configuration that is never saved.
        public Configuration GetWebConfiguration(string siteName)
        {
            Site site = Sites[siteName];
            if (site == null)
                return new Configuration(null, false);
            string folder = Environment.ExpandEnvironmentVariables(site.Applications["/"].VirtualDirectories["/"].PhysicalPath);
            string path = Path.Combine(folder, "web.config");
            if (!webConfigs.TryGetValue(path, out Configuration config))
                webConfigs[path] = config = new Configuration(path, File.Exists(path));
            return config;
        }

        public void CommitChanges()
        {
            host.Save();
            foreach (Configuration config in webConfigs.Values)
                config.Save();
        }

        public void Dispose() { }
    }

    public sealed class Configuration
    {
        readonly string path;
        readonly XmlDocument doc = new XmlDocument();

        internal Configuration(string path, bool load)
        {
            this.path = path;
            if (load)
                doc.Load(path);
            else
                doc.LoadXml("<configuration/>");
        }

        // The element at the slash path under <configuration>; missing elements are created. An
        // empty path names no section and is refused, as IIS refuses a section it does not know.
        public ConfigurationSection GetSection(string sectionPath)
        {
            if (string.IsNullOrEmpty(sectionPath))
                throw new ArgumentException("No section path.", nameof(sectionPath));
            return new ConfigurationSection(Walk(doc.DocumentElement, sectionPath, true));
        }

        // The section inside <location path="..."> (created when missing). Attributes the location
        // lacks are inherited, as in IIS: from the parent locations' section ("Site/app" from
        // "Site"), then from the section at the root.
        public ConfigurationSection GetSection(string sectionPath, string locationPath)
        {
            if (string.IsNullOrEmpty(locationPath))
                return GetSection(sectionPath);
            if (string.IsNullOrEmpty(sectionPath))
                throw new ArgumentException("No section path.", nameof(sectionPath));
            string wanted = locationPath.TrimEnd('/');
            XmlElement root = doc.DocumentElement;
            XmlElement location = FindLocation(wanted);
            if (location == null)
            {
                location = doc.CreateElement("location");
                location.SetAttribute("path", wanted);
                root.AppendChild(location);
            }
            List<XmlElement> parents = new List<XmlElement>();
            for (int cut = wanted.LastIndexOf('/'); cut > 0; cut = wanted.LastIndexOf('/', cut - 1))
            {
                XmlElement parent = FindLocation(wanted.Substring(0, cut));
                if (parent != null && Walk(parent, sectionPath, false) is XmlElement inherited)
                    parents.Add(inherited);
            }
            if (Walk(root, sectionPath, false) is XmlElement top)
                parents.Add(top);
            return new ConfigurationSection(Walk(location, sectionPath, true), parents.ToArray());
        }

        XmlElement FindLocation(string path)
        {
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                if (node is XmlElement e && e.Name == "location"
                    && string.Equals(e.GetAttribute("path").TrimEnd('/'), path, StringComparison.OrdinalIgnoreCase))
                    return e;
            }
            return null;
        }

        internal void Save()
        {
            if (path == null)
                return;
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            doc.Save(path);
        }

        // Follows a slash path of tag names below start. A missing element is created when create
        // is set; otherwise the result is null.
        internal static XmlElement Walk(XmlElement start, string path, bool create)
        {
            XmlElement current = start;
            foreach (string name in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                XmlElement next = null;
                foreach (XmlNode node in current.ChildNodes)
                {
                    if (node is XmlElement e && e.Name == name)
                    {
                        next = e;
                        break;
                    }
                }
                if (next == null)
                {
                    if (!create)
                        return null;
                    next = (XmlElement)current.AppendChild(current.OwnerDocument.CreateElement(name));
                }
                current = next;
            }
            return current;
        }
    }
}
