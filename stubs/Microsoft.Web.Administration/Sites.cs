// Stand-in for IIS's configuration API (Microsoft.Web.Administration) that works on an applicationHost.config XML file.
using System;
using System.Xml;

namespace Microsoft.Web.Administration
{
    // <site name=".." id=".."> with <application> items and a <bindings> child.
    public sealed class Site : ConfigurationElement
    {
        internal Site(XmlElement element) : base(element) { }

        public string Name => (string)this["name"];

        public long Id => long.TryParse((string)this["id"], out long id) ? id : 0;

        public ApplicationCollection Applications => new ApplicationCollection(Element);

        public BindingCollection Bindings => new BindingCollection(GetChildElement("bindings").Element);
    }

    // The <sites> element.
    public sealed class SiteCollection : ConfigurationElementCollectionBase<Site>
    {
        internal SiteCollection(XmlElement element) : base(element) { }

        internal override Site Wrap(XmlElement element) => new Site(element);

        // null when no site has that name.
        public new Site this[string name] => Find("name", name);
    }

    // <application path=".." applicationPool=".."> with <virtualDirectory> items.
    public sealed class Application : ConfigurationElement
    {
        internal Application(XmlElement element) : base(element) { }

        public string Path => (string)this["path"];

        public string ApplicationPoolName
        {
            get => (string)this["applicationPool"];
            set => this["applicationPool"] = value;
        }

        public VirtualDirectoryCollection VirtualDirectories => new VirtualDirectoryCollection(Element);
    }

    // The <site> element, seen as the collection of its applications.
    public sealed class ApplicationCollection : ConfigurationElementCollectionBase<Application>
    {
        internal ApplicationCollection(XmlElement element) : base(element) { }

        internal override Application Wrap(XmlElement element) => new Application(element);

        // null when no application has that path.
        public new Application this[string path] => Find("path", path);

        // Adds <application path> with a root <virtualDirectory path="/" physicalPath>.
        public Application Add(string path, string physicalPath)
        {
            Application app = CreateElement("application");
            app["path"] = path;
            app.VirtualDirectories.Add("/", physicalPath);
            return Add(app);
        }
    }

    // <virtualDirectory path=".." physicalPath="..">.
    public sealed class VirtualDirectory : ConfigurationElement
    {
        internal VirtualDirectory(XmlElement element) : base(element) { }

        public string Path => (string)this["path"];

        public string PhysicalPath
        {
            get => (string)this["physicalPath"];
            set => this["physicalPath"] = value;
        }
    }

    // The <application> element, seen as the collection of its virtual directories.
    public sealed class VirtualDirectoryCollection : ConfigurationElementCollectionBase<VirtualDirectory>
    {
        internal VirtualDirectoryCollection(XmlElement element) : base(element) { }

        internal override VirtualDirectory Wrap(XmlElement element) => new VirtualDirectory(element);

        // null when no virtual directory has that path.
        public new VirtualDirectory this[string path] => Find("path", path);

        public VirtualDirectory Add(string path, string physicalPath)
        {
            VirtualDirectory vdir = CreateElement("virtualDirectory");
            vdir["path"] = path;
            vdir["physicalPath"] = physicalPath;
            return Add(vdir);
        }
    }

    [Flags]
    public enum SslFlags
    {
        None = 0,
        Sni = 1,
        CentralCertStore = 2
    }

    // <binding protocol=".." bindingInformation="ip:port:host">.
    public sealed class Binding : ConfigurationElement
    {
        internal Binding(XmlElement element) : base(element) { }

        public string Protocol => (string)this["protocol"];

        public string BindingInformation => (string)this["bindingInformation"];

        // Stored as hex text.
        public byte[] CertificateHash
        {
            set => this["certificateHash"] = value == null ? "" : BitConverter.ToString(value).Replace("-", "");
        }

        public string CertificateStoreName
        {
            set => this["certificateStoreName"] = value;
        }

        // Stored as a number, the way IIS writes it; flag names are read too.
        public SslFlags SslFlags
        {
            get
            {
                string text = (string)this["sslFlags"];
                return text.Length == 0 ? SslFlags.None : (SslFlags)Enum.Parse(typeof(SslFlags), text, true);
            }
            set => this["sslFlags"] = (int)value;
        }
    }

    // The <bindings> element.
    public sealed class BindingCollection : ConfigurationElementCollectionBase<Binding>
    {
        internal BindingCollection(XmlElement element) : base(element) { }

        internal override Binding Wrap(XmlElement element) => new Binding(element);

        public Binding Add(string bindingInformation, string bindingProtocol)
        {
            Binding binding = CreateElement("binding");
            binding["protocol"] = bindingProtocol;
            binding["bindingInformation"] = bindingInformation;
            return Add(binding);
        }
    }
}
