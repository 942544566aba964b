/*
 * Runs iemtlib's IIS jobs (sites, pools, host sections, locations, web.config, comparison and NTFS
 * rules) against a private applicationHost.config for each test, then reads the XML back to check
 * what was written. The constructor copies the sample config into a fresh temp folder, rewrites
 * its physical-path prefix to that folder, points IIS_APPHOST_CONFIG at the copy, and resets
 * IIsMan's static section list and NTFS cache. Each test calls IIsMan or MainLib, and the XPath
 * helpers All, El, Attrs and Each reload the file from disk to assert on it. IIsMan's lists are
 * static and the variable is process-wide, so the class sits in the "iis" xunit collection, whose
 * tests xunit runs one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using iemtlib;
using Microsoft.Web.Administration;
using Xunit;
using ZALib;

namespace Tests
{
    /// <summary>
    /// iemtlib's IIS jobs called as SiteMigrator calls them, each test on its own copy of the
    /// stand-in's sample applicationHost.config whose physical paths point into the test's folder.
    /// </summary>
    [Collection("iis")]
    public class IemtlibIisTests : IDisposable
    {
        /// <summary>
        /// Schema path of the anonymous-authentication section. It is used both as a node path for
        /// the library and as an XPath suffix under /configuration or a location element.
        /// </summary>
        const string Anon = "system.webServer/security/authentication/anonymousAuthentication";
        /// <summary>
        /// Collection-entry path for request-filtering file extensions. Tests build ".bak" entries
        /// with it and locate them by XPath.
        /// </summary>
        const string BakExt = "system.webServer/security/requestFiltering/fileExtensions/add";
        /// <summary>
        /// xunit builds a new instance for each test, so each test gets its own folder. The "N"
        /// format gives the Guid as 32 hex digits with no dashes, which keeps the path short.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "iemt-" + Guid.NewGuid().ToString("N"));
        readonly string config;
        /// <summary>
        /// Default connection info used for every local-machine call. One test contrasts it with an
        /// instance whose IsRemote is true.
        /// </summary>
        readonly ConnectToUserInfo local = new ConnectToUserInfo();

        public IemtlibIisTests()
        {
            // The folder must exist before the config copy and any web.config files are written
            // into it.
            Directory.CreateDirectory(dir);
            config = Path.Combine(dir, "applicationHost.config");
            string sample = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "applicationHost.config"));
            // The sample's paths begin with %SystemDrive%\inetpub\. Replacing that prefix with the
            // folder plus "/" moves Shop's root to dir + "/shop", where Web looks for its
            // web.config.
            File.WriteAllText(config, sample.Replace(@"%SystemDrive%\inetpub\", dir + "/"));
            // The tests depend on the library opening the file named by this variable.
            // UnreadableConfig_IsReportedAsFailure points it at a missing file and expects every
            // call to fail.
            Environment.SetEnvironmentVariable("IIS_APPHOST_CONFIG", config);
            // The caller hands in the section names (nothing in iemtlib fills them).
            IIsMan.iis_sections = new List<string> { Anon, "system.webServer/staticContent", "system.webServer/security/requestFiltering",
                "system.webServer/directoryBrowse", "system.webServer/defaultDocument", "system.applicationHost/log", "configProtectedData", "system.applicationHost/applicationPools" };
            // The NTFS cache is static, so a list assigned by the Ntfs test would otherwise carry
            // into the next test. While it is null, get_ntfs_info_by_iis returns an empty result.
            IIsMan.iis_meta_ntfs_paths = null;
        }

        /// <summary>
        /// Deleting recursively removes the config copy, every web.config written under the site
        /// folders, and the folder itself.
        /// </summary>
        public void Dispose() => Directory.Delete(dir, true);
        /// <summary>
        /// Shop's web.config, under the physical root that the constructor's path rewrite gives
        /// that site.
        /// </summary>
        string Web => Path.Combine(dir, "shop", "web.config");
        static List<IIsConfigNodeData> Nodes(params IIsConfigNodeData[] nodes) => nodes.ToList();
        /// <summary>
        /// Builds a host-level node (NODE_CFG_IIS). The library writes such nodes to
        /// applicationHost.config and never to a site's web.config.
        /// </summary>
        static IIsConfigNodeData Node(string path, params string[] nameValues) => Node(IIsConfigNodeData.NODE_CFG_IIS, path, nameValues);
        /// <summary>
        /// Builds a NODE_CFG_LOCAL node. UpdateSiteWebConfig and create_meta_info_location send
        /// these to the web.config instead of the host file.
        /// </summary>
        static IIsConfigNodeData Local(string path, params string[] nameValues) => Node(IIsConfigNodeData.NODE_CFG_LOCAL, path, nameValues);

        /// <summary>
        /// nameValues alternates names and values, so Node("x", "enabled", "true") yields one
        /// attribute enabled=true. The count must be even, because an odd count makes the last
        /// name's value index run past the array and throw.
        /// </summary>
        static IIsConfigNodeData Node(int type, string path, string[] nameValues)
        {
            var node = new IIsConfigNodeData(type) { IisSchemaPath = path };
            for (int i = 0; i < nameValues.Length; i += 2)
                node.Attributes.Add(new IIsConfigAttribute { Name = nameValues[i], Value = nameValues[i + 1] });
            return node;
        }

        /// <summary>
        /// The file is loaded fresh on every call, so assertions see only what the library
        /// committed to disk.
        /// </summary>
        static XmlNodeList All(string file, string xpath)
        {
            var doc = new XmlDocument();
            doc.Load(file);
            return doc.SelectNodes(xpath);
        }

        /// <summary>
        /// Single throws unless exactly one element matches, so every lookup also asserts that the
        /// element is unique. The file defaults to the applicationHost.config copy.
        /// </summary>
        XmlElement El(string xpath, string file = null) => (XmlElement)All(file ?? config, xpath).Cast<XmlNode>().Single();
        // The named attributes of the one element at xpath in applicationHost.config, space-separated.
        string Attrs(string xpath, params string[] names) => string.Join(" ", names.Select(El(xpath).GetAttribute));

        /// <summary>
        /// Returns the attribute from every matching element in document order, which lets tests
        /// assert both count and order.
        /// </summary>
        IEnumerable<string> Each(string xpath, string name) => All(config, xpath).Cast<XmlElement>().Select(e => e.GetAttribute(name));
        /// <summary>
        /// Prefixes an XPath with the Shop site element, wherever that element sits in the
        /// document.
        /// </summary>
        static string Shop(string xpath) => "//site[@name='Shop']/" + xpath;

        // An FTP site with authorization rules for a group, two users and a denied user.
        void AddFtpSite()
        {
            // Adds site Ftp1 (id 5) before </sites> and a location holding three authorization
            // rules before </configuration>. string.Replace rewrites every occurrence, so each
            // closing tag must appear only once in the file.
            File.WriteAllText(config, File.ReadAllText(config)
                .Replace("</sites>", "<site name=\"Ftp1\" id=\"5\"><application path=\"/\" applicationPool=\"DefaultAppPool\"><virtualDirectory path=\"/\" physicalPath=\""
                    + dir + "/ftp\" /></application><bindings><binding protocol=\"ftp\" bindingInformation=\"*:21:\" /></bindings></site></sites>")
                .Replace("</configuration>", "<location path=\"Ftp1\"><system.ftpServer><security><authorization>"
                    + "<add accessType=\"Allow\" roles=\"ftpgroup\" permissions=\"Read, Write\" /><add accessType=\"Allow\" users=\"u1,u2\" permissions=\"Read\" />"
                    + "<add accessType=\"Deny\" users=\"bad\" permissions=\"Write\" /></authorization></security></system.ftpServer></location></configuration>"));
        }

        /// <summary>
        /// In CmpIIS, newNodes are the destination and oldNodes the source: reports name the
        /// destination, and the source's values and paths are the ones shown.
        /// </summary>
        [Fact]
        public void Compare_ReportsMissingAndDifferingNodes()
        {
            // The destination mimeMap that the source's ".JSON" entry is keyed to.
            var mime = Node("system.webServer/staticContent/mimeMap", "fileExtension", ".json", "mimeType", "application/json");
            var newNodes = Nodes(Node("system.webServer/directoryBrowse", "enabled", "true"), mime);
            // The directoryBrowse pair differs only in letter case, so it yields no item and only
            // two items are expected.
            var oldNodes = Nodes(
                Node("system.webServer/directoryBrowse", "enabled", "TRUE"),
                Node("system.webServer/staticContent/mimeMap", "fileExtension", ".JSON", "mimeType", "text/json"),
                Node("system.webServer/httpCompression", "directory", @"c:\temp\gz"));
            var cmp = new CmpIIS(newNodes, oldNodes);
            cmp.Compare();
            Assert.Equal(2, cmp.Items.Count);
            Assert.All(cmp.Items, i => Assert.Equal(StateResultConst.CompareFailed, i.State.State));
            // Items follow source order: the mimeMap (source index 1) comes before httpCompression
            // (source index 2).
            Assert.Same(oldNodes[1], cmp.Items[0].OldNode);
            Assert.Same(mime, cmp.Items[0].NewNode);
            Assert.Equal("Destination: not equal attrs.", cmp.Items[0].Info);
            // DiffTxt lists each differing attribute as name=source value followed by " \r\n".
            // Here only mimeType differs, because the ".JSON" and ".json" keys match.
            Assert.Equal("mimeType=text/json \r\n", cmp.Items[0].DiffTxt);
            Assert.Same(oldNodes[2], cmp.Items[1].OldNode);
            // A source node with no destination counterpart is reported with a null NewNode.
            Assert.Null(cmp.Items[1].NewNode);
            Assert.Equal("Destination: Item not found.", cmp.Items[1].Info);
        }

        [Fact]
        public void Compare_MatchesByKeyCommaPiecesAndFilePaths()
        {
            // Handler entries are keyed by name. "php" matches "PHP" ignoring case, so the two
            // handlers are compared field by field.
            const string handlers = "system.webServer/handlers/add";
            var newNodes = Nodes(
                Node(handlers, "name", "PHP", "verb", "GET,HEAD,POST", "responseBufferLimit", "4194304", "scriptProcessor", @"c:\php\php-cgi.exe"),
                Node("system.webServer/staticContent/mimeMap", "fileExtension", ".css", "mimeType", "text/css"));
            var oldNodes = Nodes(
                Node(handlers, "name", "php", "verb", "POST,GET", "responseBufferLimit", "419430", "scriptProcessor", @"d:\php\php-cgi.exe"),
                Node("system.webServer/staticContent/mimeMap", "fileExtension", ".woff", "mimeType", "font/woff"),
                Node("system.webServer/asp"));
            // The source holds three nodes, but the attribute-less asp node yields no item, so
            // only the handler and the mimeMap are reported.
            var cmp = new CmpIIS(newNodes, oldNodes);
            cmp.Compare();
            // Every piece of "POST,GET" is in the destination's verb list. The buffer limit differs though
            // the source value is part of the destination's, and the processor differs, its source file
            // not on this machine.
            Assert.Equal(2, cmp.Items.Count);
            Assert.Same(newNodes[0], cmp.Items[0].NewNode);
            // FilePath holds the source scriptProcessor path, the file that the "File or path not
            // found" note in DiffTxt refers to.
            Assert.Equal(@"d:\php\php-cgi.exe", cmp.Items[0].FilePath);
            // Each differing attribute gets its own " \r\n" line, and the missing-file note
            // follows after an extra line.
            Assert.Equal("responseBufferLimit=419430 \r\nscriptProcessor=d:\\php\\php-cgi.exe \r\n \r\n File or path not found: d:\\php\\php-cgi.exe", cmp.Items[0].DiffTxt);
            // The key ".woff" is on no destination node of that path; the attribute-less node is not reported.
            Assert.Equal("Destination: Attr not found", cmp.Items[1].Info);
            Assert.Null(cmp.Items[1].NewNode);
        }

        [Fact]
        public void CreateSite_WritesBindingsApplicationsAndVirtualDirectories()
        {
            // ID "2" is requested, but Shop already holds that id. Pool is used for the root
            // application and PoolFromApplicationDefaults for applications that name no pool.
            var site = new IIsConfigSite { ID = "2", SiteName = "Blog", State = IIS_STATE.I_STARTED, Pool = "BlogPool", PoolFromApplicationDefaults = "DefaultAppPool" };
            site.Headers.Add(new BindingHeader { Protocol = "http", IP = "*", Port = "81", Header = "blog.local" });
            // SSLFlags on the https binding is written through as "1", while the http binding
            // carries none.
            site.Headers.Add(new BindingHeader { Protocol = "https", IP = "*", Port = "443", Header = "blog.local", SSLFlags = "1" });
            var root = new IIsSiteApplication { Path = "/", PhysicalPath = dir + "/blog" };
            root.VirtualDir.Add(new IIsSiteVirtualDirectory { Path = "/img", PhysicalPath = dir + "/img" });
            site.Applications.Add(root);
            site.Applications.Add(new IIsSiteApplication { Path = "/api", PhysicalPath = dir + "/api" });
            // CreateSite reports Created instead of Success when it adds a new site.
            Assert.Equal(StateResultConst.Created, IIsMan.CreateSite(site, local, 0).State);
            Assert.Equal("3 true", Attrs("//site[@name='Blog']", "id", "serverAutoStart"));   // id 2 is Shop's: the next free one
            // GetAttribute returns "" for the absent sslFlags, which is why the expected text ends
            // in a space.
            Assert.Equal("http *:81:blog.local ", Attrs("//site[@name='Blog']/bindings/binding[1]", "protocol", "bindingInformation", "sslFlags"));
            Assert.Equal("https *:443:blog.local 1", Attrs("//site[@name='Blog']/bindings/binding[2]", "protocol", "bindingInformation", "sslFlags"));
            Assert.Equal("BlogPool", Attrs("//site[@name='Blog']/application[@path='/']", "applicationPool"));
            // The root application's own "/" directory, made from its PhysicalPath, comes before
            // the added /img directory.
            Assert.Equal(new[] { dir + "/blog", dir + "/img" }, Each("//site[@name='Blog']/application[@path='/']/virtualDirectory", "physicalPath"));
            // /api names no pool, so it gets DefaultAppPool from PoolFromApplicationDefaults, and
            // its root directory comes from its PhysicalPath.
            Assert.Equal("DefaultAppPool " + dir + "/api", Attrs("//site[@name='Blog']/application[@path='/api']", "applicationPool")
                + " " + Attrs("//site[@name='Blog']/application[@path='/api']/virtualDirectory[@path='/']", "physicalPath"));
            // The lookup matches "blog" to "Blog" ignoring case. The result carries the
            // Microsoft.Web.Administration Site object with state Info.
            StateResultObject found = IIsMan.FindSite("blog", local);
            Assert.Equal(StateResultConst.Info, found.State);
            Assert.Equal("Blog", ((Site)found.Result).Name);
            // SiteExist matches by name only and also ignores case.
            Assert.True(IIsMan.SiteExist(new IIsConfigSite { SiteName = "BLOG" }, local));
        }

        [Fact]
        public void Sites_MissingSiteTakenNameAndFreeIds()
        {
            // This snapshot lets the last assertion prove that none of the refused calls wrote to
            // the file.
            string before = File.ReadAllText(config);
            var missing = new IIsConfigSite { SiteName = "Nope" };
            Assert.Equal(StateResultConst.NotFound, IIsMan.FindSite("Nope", local).State);
            Assert.False(IIsMan.SiteExist(missing, local));
            // The out counters stay at zero when the site is not found.
            Assert.Equal(StateResultConst.NotFound, IIsMan.UpdateSite(missing, local, out long apps, out long vdirs, 0, 0, 0).State);
            Assert.Equal(0, apps + vdirs);
            Assert.Equal(StateResultConst.NotFound, IIsMan.UpdateSiteWebConfig(missing, local, 0).State);
            // Ids 1 and 2 are taken in the sample, so a search starting at 1 ends at 3. Id 7 is
            // free, so a search starting there returns 7.
            Assert.Equal(3, IIsMan.GetFreeSiteID(1, local));
            Assert.Equal(7, IIsMan.GetFreeSiteID(7, local));
            // A name already on the host is refused (SiteMigrator asks SiteExist first).
            Assert.Equal(StateResultConst.Failure, IIsMan.CreateSite(new IIsConfigSite { ID = "9", SiteName = "shop" }, local, 0).State);
            Assert.Equal(before, File.ReadAllText(config));
        }

        [Fact]
        public void UpdateSite_AddsBindingApplicationVirtualDirectoryAndAnonymousUser()
        {
            // Anonymous settings travel on the site object, not in ConfigData.
            var site = new IIsConfigSite { SiteName = "Shop", AnonEnabled = true, AnonUser = "anon2", AnonUserPwd = "pw2" };
            site.Headers.Add(new BindingHeader { Protocol = "http", IP = "*", Port = "8090", Header = "shop.local" });
            var root = new IIsSiteApplication { Path = "/" };
            root.VirtualDir.Add(new IIsSiteVirtualDirectory { Path = "/new", PhysicalPath = dir + "/new" });
            site.Applications.Add(root);
            // This ConfigData on /new is applied as metainfo after the directory is created,
            // giving the one ST_DONE child.
            root.VirtualDir[0].ConfigData.Add(Node("virtualDirectory", "logonMethod", "Network"));
            site.Applications.Add(new IIsSiteApplication { Path = "/api", PhysicalPath = dir + "/api", Pool = "ShopPool" });
            // Each child result reports metainfo for one application or directory in order: "/",
            // /new, /api.
            StateResultObject r = IIsMan.UpdateSite(site, local, out long apps, out long vdirs, 0, 0, 0);
            Assert.Equal(StateResultConst.Success, r.State);
            // Metainfo: none for the root application, applied to /new, none for /api.
            Assert.Equal(new[] { StateResultConst.NOCHANGE, StateResultConst.ST_DONE, StateResultConst.NOCHANGE },
                r.ChildSRO.Where(c => c.Message == "Not changed." || c.Message.StartsWith("Metainfo has been created: ")).Select(c => c.State).ToArray());
            // apps counts "/" and /api. vdirs counts only /new, even though /api also gets a "/"
            // directory.
            Assert.Equal(2, apps);
            Assert.Equal(1, vdirs);
            // The existing *:8080: binding is kept and the new one is appended after it.
            Assert.Equal(new[] { "*:8080:", "*:8090:shop.local" }, Each(Shop("bindings/binding"), "bindingInformation"));
            Assert.Equal(dir + "/new", Attrs(Shop("application[@path='/']/virtualDirectory[@path='/new']"), "physicalPath"));
            Assert.Equal("ShopPool", Attrs(Shop("application[@path='/api']"), "applicationPool"));
            Assert.Equal(dir + "/api", Attrs(Shop("application[@path='/api']/virtualDirectory[@path='/']"), "physicalPath"));
            // Anonymous credentials go into a location element for Shop in applicationHost.config,
            // not into the site element.
            Assert.Equal("true anon2 pw2", Attrs("/configuration/location[@path='Shop']/" + Anon, "enabled", "userName", "password"));
        }

        [Fact]
        public void UpdateSite_KeepsExistingPathsHttpsAndCaps()
        {
            var site = new IIsConfigSite { SiteName = "Shop", AnonEnabled = true, UseSAP = true };
            // This binding matches Shop's existing *:8080: binding. Its SSLFlags of 7 is written
            // as 3, because only the Sni (1) and CentralCertStore (2) bits are kept.
            site.Headers.Add(new BindingHeader { Protocol = "http", IP = "*", Port = "8080", Header = "", SSLFlags = "7" });
            site.Headers.Add(new BindingHeader { Protocol = "https", IP = "*", Port = "443", Header = "" });
            // The existing root application keeps its physical path, so /elsewhere is never
            // written, and its pool is set to DefaultAppPool.
            site.Applications.Add(new IIsSiteApplication { Path = "/", PhysicalPath = "/elsewhere", Pool = "DefaultAppPool" });
            // /b is refused because of the cap the zero argument sets, so only /a is added.
            foreach (string path in new[] { "/a", "/b" })
                site.Applications.Add(new IIsSiteApplication { Path = path, PhysicalPath = dir + path });
            // A site-level node matched by path /files updates Shop's existing /files directory
            // with the new credentials.
            site.ConfigData.Add(Node("site/application/virtualDirectory", "path", "/files", "physicalPath", dir + "/shopfiles", "userName", "newvd", "password", "np"));
            // The logFile directory is written onto the Shop site's logFile element.
            site.ConfigData.Add(Node("site/logFile", "directory", dir + "/logs"));
            // InfoCountApps 0 lets two applications through: "/" and "/a".
            Assert.Equal(StateResultConst.Success, IIsMan.UpdateSite(site, local, out long apps, out long vdirs, 0, 0, 0).State);
            Assert.Equal(2, apps);
            Assert.Equal("3", Assert.Single(Each(Shop("bindings/binding"), "sslFlags")));   // https is never created here; Sni | CentralCertStore only
            Assert.Equal(dir + "/shop", Attrs(Shop("application[@path='/']/virtualDirectory[@path='/']"), "physicalPath"));
            Assert.Equal("DefaultAppPool", Attrs(Shop("application[@path='/']"), "applicationPool"));
            Assert.Equal(new[] { "/", "/a" }, Each(Shop("application"), "path"));
            Assert.Equal("newvd", Attrs(Shop("application/virtualDirectory[@path='/files']"), "userName"));
            Assert.Equal(dir + "/logs", Attrs(Shop("logFile"), "directory"));
            // AnonEnabled is set without AnonUser, so userName is written empty.
            Assert.Equal("", Attrs("/configuration/location[@path='Shop']/" + Anon, "userName"));   // the pool identity
        }

        [Fact]
        public void UpdateSiteWebConfig_WritesLocalNodesToTheSitesWebConfig()
        {
            var site = new IIsConfigSite { SiteName = "Shop" };
            // Local nodes land under /configuration in Shop's web.config.
            site.ConfigData.Add(Local("system.webServer/directoryBrowse", "enabled", "true"));
            site.ConfigData.Add(Local("system.webServer/defaultDocument/files/add", "value", "home.html"));
            // A host-type node passed to UpdateSiteWebConfig is written to neither file, as the
            // two Empty checks show.
            site.ConfigData.Add(Node("system.webServer/staticContent/mimeMap", "fileExtension", ".x", "mimeType", "a/b"));
            Assert.Equal(StateResultConst.Success, IIsMan.UpdateSiteWebConfig(site, local, 0).State);
            Assert.Equal("true", El("/configuration/system.webServer/directoryBrowse", Web).GetAttribute("enabled"));
            Assert.Equal("home.html", El("/configuration/system.webServer/defaultDocument/files/add", Web).GetAttribute("value"));
            Assert.Empty(All(Web, "//staticContent"));            // a host node is not the web.config's
            Assert.Empty(All(config, "//staticContent"));
        }

        [Fact]
        public void UpdateSiteWebConfig_AddsEachKeyOnceAndWritesLocations()
        {
            var site = new IIsConfigSite { SiteName = "Shop" };
            site.ConfigData.Add(Local("system.webServer/defaultDocument/files/add", "value", "home.html"));
            site.ConfigData.Add(Local("system.webServer/staticContent/mimeMap", "fileExtension", ".webp", "mimeType", "image/webp"));
            // Each Locations key becomes a location path inside the web.config, holding that key's
            // nodes.
            site.Locations["files"] = Nodes(Local("system.webServer/directoryBrowse", "enabled", "true"));
            Assert.Equal(StateResultConst.Success, IIsMan.UpdateSiteWebConfig(site, local, 0).State);
            // The second run replaces .webp's mimeType. Because an entry with that key already
            // exists, it is neither overwritten nor duplicated.
            site.ConfigData[1] = Local("system.webServer/staticContent/mimeMap", "fileExtension", ".webp", "mimeType", "image/other");
            Assert.Equal(StateResultConst.Success, IIsMan.UpdateSiteWebConfig(site, local, 0).State);
            // Running twice still leaves one home.html entry, so an existing collection key is not
            // added again.
            Assert.Equal(1, All(Web, "//defaultDocument/files/add").Count);
            Assert.Equal("image/webp", El("//staticContent/mimeMap", Web).GetAttribute("mimeType"));
            Assert.Equal("true", El("/configuration/location[@path='files']/system.webServer/directoryBrowse", Web).GetAttribute("enabled"));
        }

        [Fact]
        public void CreatePool_AddsThePoolFirstWithItsSettings()
        {
            var pool = new IIsConfigPool { PoolName = "NewPool", VerAspNet = "v4.0" };
            // The "add" path is the pool element itself, and "add/processModel" is its child
            // element.
            pool.ConfigData.Add(Node("add", "name", "NewPool", "managedRuntimeVersion", "v4.0", "autoStart", "true"));
            pool.ConfigData.Add(Node("add/processModel", "identityType", "SpecificUser", "userName", "u1", "password", "p1"));
            Assert.Equal(StateResultConst.Created, IIsMan.CreatePool(pool, local, 0).State);
            // The new pool is inserted as the first entry of applicationPools, which is why add[1]
            // is checked.
            Assert.Equal("NewPool v4.0 true", Attrs("//applicationPools/add[1]", "name", "managedRuntimeVersion", "autoStart"));
            Assert.Equal("u1", Attrs("//applicationPools/add[1]/processModel", "userName"));
            // FindPool ignores case and returns the ApplicationPool object with state Info.
            StateResultObject found = IIsMan.FindPool("newpool", local);
            Assert.Equal(StateResultConst.Info, found.State);
            Assert.Equal("NewPool", ((ApplicationPool)found.Result).Name);
        }

        [Fact]
        public void Pools_UpdateOnlyExistingKeepNamesAndRefuseTakenNames()
        {
            // "shoppool" finds ShopPool ignoring case. The name attribute "Renamed" is not
            // applied, since the pool is still found by its old name afterwards.
            var shop = new IIsConfigPool { PoolName = "shoppool" };
            shop.ConfigData.Add(Node("add", "name", "Renamed", "managedPipelineMode", "Classic"));
            shop.ConfigData.Add(Node("add/processModel", "password", "new"));
            Assert.Equal(StateResultConst.Success, IIsMan.UpdatePool(shop, local, 0).State);
            Assert.Equal("Classic", Attrs("//applicationPools/add[@name='ShopPool']", "managedPipelineMode"));
            Assert.Equal("new", Attrs("//applicationPools/add[@name='ShopPool']/processModel", "password"));
            string before = File.ReadAllText(config);
            // An unknown pool yields SkipThis, not Failure, and leaves the file unchanged.
            Assert.Equal(StateResultConst.SkipThis, IIsMan.UpdatePool(new IIsConfigPool { PoolName = "Nope" }, local, 0).State);
            Assert.Equal(StateResultConst.NotFound, IIsMan.FindPool("Nope", local).State);
            // Creating a pool under a taken name fails before anything is written.
            Assert.Equal(StateResultConst.Failure, IIsMan.CreatePool(new IIsConfigPool { PoolName = "ShopPool" }, local, 0).State);
            Assert.Equal(before, File.ReadAllText(config));
        }

        [Fact]
        public void HostInfo_SetsSectionAttributesChildrenAndCollectionEntries()
        {
            // Each node is resolved against the section list set in the constructor. For example,
            // ".../log/centralW3CLogFile" resolves to section system.applicationHost/log with
            // child element centralW3CLogFile. A mimeMap or add path becomes a collection entry.
            foreach (IIsConfigNodeData node in new[] {
                Node(Anon, "enabled", "false"),
                Node("system.webServer/staticContent/mimeMap", "fileExtension", ".webp", "mimeType", "image/webp"),
                Node("system.applicationHost/log/centralW3CLogFile", "enabled", "true"),
                Node(BakExt, "fileExtension", ".bak", "allowed", "false"),
                Node("configProtectedData/providers/add", "name", "P1", "type", "T1"),
                Node("system.applicationHost/applicationPools/applicationPoolDefaults/processModel", "idleTimeout", "00:10:00"),
                Node("system.applicationHost/applicationPools/applicationPoolDefaults/processModel", "maxProcesses", "2") })
                Assert.Equal(StateResultConst.Success, IIsMan.create_update_host_info(node, local).State);
            // Only the given attributes change: enabled becomes false while the sample's userName
            // IUSR stays.
            Assert.Equal("false IUSR", Attrs("/configuration/" + Anon, "enabled", "userName"));
            Assert.Equal("image/webp", Attrs("/configuration/system.webServer/staticContent/mimeMap[@fileExtension='.webp']", "mimeType"));
            Assert.Equal("true", Attrs("/configuration/system.applicationHost/log/centralW3CLogFile", "enabled"));
            Assert.Equal("false", Attrs("/configuration/" + BakExt, "allowed"));
            Assert.Equal("T1", Attrs("/configuration/configProtectedData/providers/add[@name='P1']", "type"));   // a one-segment section
            // "applicationPools" holds no verb: both nodes set the one processModel element.
            Assert.Equal("00:10:00 2", Attrs("//applicationPoolDefaults/processModel", "idleTimeout", "maxProcesses"));
        }

        [Fact]
        public void DefaultInfo_WritesDefaultsWithTheMigratedPassword()
        {
            // The migrated-user list matches DEFUSER to "defuser" ignoring case, so the
            // processModel password "old" is replaced with newpw.
            var users = new List<MigrateUserItem> { new MigrateUserItem { Username = "DEFUSER", Password = "newpw" } };
            var nodes = Nodes(
                Node("applicationPoolDefaults", "managedRuntimeVersion", "v4.0"),
                Node("applicationPoolDefaults/processModel", "identityType", "SpecificUser", "userName", "defuser", "password", "old"),
                Node("applicationPoolDefaults/recycling/periodicRestart/schedule/add", "value", "03:00:00"));
            // The section path is passed separately, and node paths are relative to it. For
            // example, applicationPoolDefaults/processModel lands under
            // system.applicationHost/applicationPools.
            Assert.Equal(StateResultConst.Success, IIsMan.create_update_default_info("pools", "system.applicationHost/applicationPools", nodes, users, local).State);
            const string defaults = "/configuration/system.applicationHost/applicationPools/applicationPoolDefaults";
            Assert.Equal("v4.0", Attrs(defaults, "managedRuntimeVersion"));
            Assert.Equal("newpw", Attrs(defaults + "/processModel", "password"));
            Assert.Equal("03:00:00", Attrs(defaults + "/recycling/periodicRestart/schedule/add", "value"));
        }

        [Fact]
        public void Location_WritesHostNodesToApplicationHostAndLocalNodesToWebConfig()
        {
            var nodes = Nodes(Node(Anon, "userName", "filesanon", "password", "p"), Local(BakExt, "fileExtension", ".bak", "allowed", "false"));
            // Changes made through the two Configuration objects reach disk only when
            // CommitChanges runs on the same ServerManager.
            using (ServerManager mngr = IIsMan.get_valid_server_manager(local))
            {
                // The host node goes to a location element in applicationHost.config. The local
                // node goes to a location element in Shop's web.config, because "Shop/files" sits
                // under that site.
                StateResultObject r = IIsMan.create_meta_info_location("Shop/files", nodes, mngr.GetApplicationHostConfiguration(), mngr.GetWebConfiguration("Shop"), local);
                Assert.Equal(StateResultConst.Created, r.State);
                mngr.CommitChanges();
            }
            Assert.Equal("filesanon", Attrs("/configuration/location[@path='Shop/files']/" + Anon, "userName"));
            Assert.Equal("false", El("/configuration/location[@path='Shop/files']/" + BakExt, Web).GetAttribute("allowed"));
            // Nothing from the local node spills into applicationHost.config.
            Assert.Empty(All(config, "//requestFiltering"));
        }

        [Fact]
        public void Location_SkipsDuplicatesAndRemotePasswordsTakesParametersRefusesNoName()
        {
            var remote = new ConnectToUserInfo { IsRemote = true };
            using (ServerManager mngr = IIsMan.get_valid_server_manager(local))
            {
                Configuration host = mngr.GetApplicationHostConfiguration();
                // The web configuration may be null when only host nodes are passed.
                Assert.Equal(StateResultConst.Created, IIsMan.create_meta_info_location("Shop", Nodes(Node(BakExt, "fileExtension", ".bak")), host, null, local).State);
                // Repeating an identical entry still reports Created, but with no metainfo, and
                // the file keeps a single .bak entry.
                StateResultObject again = IIsMan.create_meta_info_location("Shop", Nodes(Node(BakExt, "fileExtension", ".bak")), host, null, local);
                Assert.Equal(StateResultConst.Created, again.State);
                Assert.EndsWith("Metainfo: none", again.Message);
                // A password is left to WMI when the target is remote.
                IIsMan.create_meta_info_location("Shop", Nodes(Node(Anon, "userName", "remote", "password", "r")), host, null, remote);
                // "/t" parameters after the location name become attributes of the node.
                IIsMan.create_meta_info_location("Shop /tenabled=false", Nodes(Node(Anon, "logonMethod", "Batch")), host, null, local);
                // A path segment that starts with "t" is part of the location name.
                IIsMan.create_meta_info_location("Shop/tools", Nodes(Node(Anon, "userName", "toolsanon")), host, null, local);
                // An empty location name is refused with Failure.
                Assert.Equal(StateResultConst.Failure, IIsMan.create_meta_info_location("", Nodes(), host, null, local).State);
                mngr.CommitChanges();
            }
            Assert.Equal(1, All(config, "/configuration/location[@path='Shop']/" + BakExt).Count);
            // The four values combine the sample's credentials with the parameter and node written
            // above.
            Assert.Equal("shopanon old false Batch", Attrs("/configuration/location[@path='Shop']/" + Anon, "userName", "password", "enabled", "logonMethod"));
            Assert.Equal("toolsanon", Attrs("/configuration/location[@path='Shop/tools']/" + Anon, "userName"));
        }

        [Fact]
        public void UnlistedSection_IsRefusedByHostAndSkippedByLocationAndWebConfig()
        {
            // httpCompression is not in the constructor's section list, so every route either
            // refuses or skips it.
            IIsConfigNodeData node = Node("system.webServer/httpCompression", "directory", dir);
            Assert.Equal(StateResultConst.Failure, IIsMan.create_update_host_info(node, local).State);
            using (ServerManager mngr = IIsMan.get_valid_server_manager(local))
            {
                StateResultObject r = IIsMan.create_meta_info_location("Shop", Nodes(node), mngr.GetApplicationHostConfiguration(), null, local);
                Assert.Equal(StateResultConst.Created, r.State);
                // The location call still returns Created, but its message names the section as
                // out of range.
                Assert.Contains("Out range in config: system.webServer/httpCompression", r.Message);
            }
            var site = new IIsConfigSite { SiteName = "Shop" };
            site.ConfigData.Add(Local("system.webServer/httpCompression", "directory", dir));
            StateResultObject web = IIsMan.UpdateSiteWebConfig(site, local, 0);
            // UpdateSiteWebConfig reports the unlisted section as a child result instead of
            // failing as a whole.
            Assert.Contains(web.ChildSRO, c => c.Message.StartsWith("Unhandled path."));
            Assert.Empty(All(config, "//httpCompression"));
            Assert.Empty(All(Web, "//httpCompression"));
        }

        [Fact]
        public void Ntfs_FromFtpRulesAndAnonymousUsersOfMigratedSites()
        {
            AddFtpSite();
            // The anchor text includes the sample's exact line break and indentation. It adds a
            // /blog application to Shop, plus a location giving it the anonymous user bloganon.
            File.WriteAllText(config, File.ReadAllText(config)
                .Replace("password=\"old\" />\n        </application>", "password=\"old\" />\n        </application><application path=\"/blog\" applicationPool=\"ShopPool\"><virtualDirectory path=\"/\" physicalPath=\""
                    + dir + "/blog\" /></application>")
                .Replace("</configuration>", "<location path=\"Shop/blog\"><system.webServer><security><authentication><anonymousAuthentication userName=\"bloganon\" />"
                    + "</authentication></security></system.webServer></location></configuration>"));
            // Only Shop is in the migrated list, which "shop" matches ignoring case. Ftp1's rules
            // are listed even though Ftp1 is not in that list.
            List<NtfsOverIIs> list = IIsMan.get_all_ntfs_from_iis(new List<IIsConfigSite> { new IIsConfigSite { SiteName = "shop" } }, local);
            // Default Web Site is not migrated; Shop/files inherits the anonymous user of location Shop.
            Assert.Equal(new[] {
                "Shop/ shopanon user R access0 type0 ShopPool",
                "Shop/files shopanon user R access0 type0 ShopPool",
                "Shop/ bloganon user R access0 type0 ShopPool",
                "Ftp1/ ftpgroup group RW access0 type1 DefaultAppPool",
                "Ftp1/ u1 user R access0 type1 DefaultAppPool",
                "Ftp1/ u2 user R access0 type1 DefaultAppPool",
                "Ftp1/ bad user W access1 type1 DefaultAppPool" },
                list.Select(n => n.IIsSite + n.IIsVdir + " " + n.WindowsActor + (n.IIsIsUser ? " user " : " group ") + (n.WindowsRead ? "R" : "")
                    + (n.WindowsWrite ? "W" : "") + " access" + n.IIsAccess + " type" + n.TypePath + " " + n.Pool));
            // Nothing is returned before iis_meta_ntfs_paths is assigned.
            Assert.Empty(IIsMan.get_ntfs_info_by_iis(dir + "/FTP"));     // nothing cached yet
            IIsMan.iis_meta_ntfs_paths = list;
            // "/FTP" matches Ftp1's dir + "/ftp" path ignoring case and returns its four rules.
            Assert.Equal(4, IIsMan.get_ntfs_info_by_iis(dir + "/FTP").Count);
            // The shopfiles folder maps only to the Shop/files entry.
            Assert.Equal("shopanon", Assert.Single(IIsMan.get_ntfs_info_by_iis(dir + "/shopfiles")).WindowsActor);
        }

        [Fact]
        public void FtpServers_ListsOnlyFtpBindings()
        {
            // Ftp1 is the only site with an ftp binding.
            AddFtpSite();
            // Only the ftp binding is returned; the http bindings of the other sites are left out.
            StateResultObject r = MainLib.GetListFTPServersOnHost(local);
            Assert.Equal(StateResultConst.Success, r.State);
            BindingHeaderBySite b = Assert.Single((List<BindingHeaderBySite>)r.Result);
            // "*:21:" splits into IP *, port 21 and an empty host header, hence the trailing
            // space.
            Assert.Equal("Ftp1 ftp * 21 ", string.Join(" ", b.Site, b.Protocol, b.IP, b.Port, b.Header));
        }

        [Fact]
        public void UnreadableConfig_IsReportedAsFailure()
        {
            // The variable now names a file that does not exist, so every call below must fail to
            // open the configuration.
            Environment.SetEnvironmentVariable("IIS_APPHOST_CONFIG", Path.Combine(dir, "missing.config"));
            var site = new IIsConfigSite { SiteName = "Shop" };
            var pool = new IIsConfigPool { PoolName = "ShopPool" };
            // Creating, updating and reading calls all return Failure on an unreadable host file.
            Assert.All(new[] {
                IIsMan.FindSite("Shop", local), IIsMan.FindPool("ShopPool", local), MainLib.GetListFTPServersOnHost(local),
                IIsMan.CreateSite(site, local, 0), IIsMan.UpdateSite(site, local, out _, out _, 0, 0, 0), IIsMan.UpdateSiteWebConfig(site, local, 0),
                IIsMan.CreatePool(pool, local, 0), IIsMan.UpdatePool(pool, local, 0), IIsMan.create_update_host_info(Node(Anon, "enabled", "true"), local),
                IIsMan.create_update_default_info("pools", "system.applicationHost/applicationPools", Nodes(), null, local) },
                r => Assert.Equal(StateResultConst.Failure, r.State));
            // None of the failed calls creates the missing file.
            Assert.False(File.Exists(Path.Combine(dir, "missing.config")));
        }

        [Fact]
        public void MachineConfig_ListsSectionsAndGroupMembers()
        {
            // The path comes from the running .NET installation, so these checks depend on the
            // machine and not on the test folder.
            string path = MainLib.PathToMachineConfig();
            Assert.True(File.Exists(path));
            Assert.Equal("machine.config", Path.GetFileName(path));
            // The list holds both section groups such as system.web and their members as
            // "group/section", for example system.web/authentication.
            List<string> sections = MainLib.GetSectionsMachineConfig();
            Assert.Contains("appSettings", sections);
            Assert.Contains("system.web", sections);
            Assert.Contains("system.web/authentication", sections);
            Assert.Contains("system.web/caching", sections);
        }
    }
}
