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
        public Configuration GetWebConfiguration(string siteName)
        {
            string folder = Environment.ExpandEnvironmentVariables(Sites[siteName].Applications["/"].VirtualDirectories["/"].PhysicalPath);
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

        // The element at the slash path under <configuration>; missing elements are created.
        public ConfigurationSection GetSection(string sectionPath) =>
            new ConfigurationSection(Walk(doc.DocumentElement, sectionPath, true), null);

        // The section inside <location path="..."> (created when missing). Attributes the location
        // lacks are read from the same section at the root.
        public ConfigurationSection GetSection(string sectionPath, string locationPath)
        {
            if (string.IsNullOrEmpty(locationPath))
                return GetSection(sectionPath);
            string wanted = locationPath.TrimEnd('/');
            XmlElement root = doc.DocumentElement;
            XmlElement location = null;
            foreach (XmlNode node in root.ChildNodes)
            {
                if (node is XmlElement e && e.Name == "location"
                    && string.Equals(e.GetAttribute("path").TrimEnd('/'), wanted, StringComparison.OrdinalIgnoreCase))
                {
                    location = e;
                    break;
                }
            }
            if (location == null)
            {
                location = doc.CreateElement("location");
                location.SetAttribute("path", wanted);
                root.AppendChild(location);
            }
            return new ConfigurationSection(Walk(location, sectionPath, true), Walk(root, sectionPath, false));
        }

        internal void Save()
        {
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
