/*
 * Tests MainLib's routines that walk a model of IIS sites, applications, virtual directories and
 * pools. They cover gathering users, passwords and physical folders, finding attributes and nodes,
 * dropping duplicates that differ only in case, and deep copying, plus small string, file and
 * counter helpers. Node, L and Users build nodes from name/value pairs and flatten results to
 * "name:type" strings, so expected lists compare as plain arrays. Shop returns a fresh object
 * graph on each call, which the copy test uses as an untouched reference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using iemtlib;
using ZALib;
using Xunit;

namespace Tests
{
    /// <summary>iemtlib's readers and copiers of the source configuration model, and its utilities.</summary>
    public class IemtlibModelTests
    {
        /// <summary>
        /// Schema paths of the anonymous-authentication and virtual-directory sections, which the
        /// user and password readers look for.
        /// </summary>
        const string Anon = "system.webServer/security/authentication/anonymousAuthentication";
        const string VDir = "site/application/virtualDirectory";

        /// <summary>
        /// Reads arguments as alternating attribute name and value, so an odd count throws
        /// IndexOutOfRangeException at nameValues[i + 1].
        /// </summary>
        static IIsConfigNodeData Node(string path, params string[] nameValues)
        {
            var n = new IIsConfigNodeData(IIsConfigNodeData.NODE_CFG_IIS) { IisSchemaPath = path };
            for (int i = 0; i < nameValues.Length; i += 2)
                n.Attributes.Add(new IIsConfigAttribute { Name = nameValues[i], Value = nameValues[i + 1] });
            return n;
        }

        static List<T> L<T>(params T[] items) => items.ToList();

        /// <summary>
        /// Joins name and migration type so order and type are checked together, e.g. user "anon"
        /// with TypeMigr 0 becomes "anon:0".
        /// </summary>
        static string[] Users(List<MigrateUserItem> items) => items.Select(u => u.Username + ":" + u.TypeMigr).ToArray();

        /// <summary>
        /// Site "Shop": an anonymous user in the locations of the site, its application (twice) and
        /// its virtual directory, and a virtual directory that connects as its own user.
        /// </summary>
        static IIsConfigSite Shop()
        {
            // The vdir holds a connect-as user "vdiruser" with password "vpw" in its own
            // ConfigData, apart from its anonymous user in Locations.
            var vdir = new IIsSiteVirtualDirectory { Name = "img", Path = "/img", PhysicalPath = @"D:\img" };
            vdir.ConfigData.Add(Node(VDir, "path", "/img", "userName", "vdiruser", "password", "vpw"));
            vdir.Locations.Add("Shop/app/img", L(Node(Anon, "userName", "vdiranon", "password", "p3")));
            var app = new IIsSiteApplication { Path = "/app", PhysicalPath = @"D:\app", VirtualDir = L(vdir) };
            app.Locations.Add("Shop/app", L(Node(Anon, "userName", "appanon", "password", "p2")));
            // Repeats the vdir's connect-as user in upper case and has no password, so it adds
            // neither a user nor a password.
            app.Locations.Add("Shop/app/old", L(Node(Anon, "userName", "VDIRUSER")));
            var site = new IIsConfigSite { ID = "2", SiteName = "Shop", Applications = L(app) };
            site.Headers.Add(new BindingHeader { Protocol = "http", Port = "80" });
            // The directoryBrowse node has no userName or password, so the readers skip it.
            site.Locations.Add("Shop", L(Node(Anon, "userName", "anon", "password", "p1"),
                Node("system.webServer/directoryBrowse", "enabled", "true")));
            return site;
        }

        /// <summary>
        /// "VDIRUSER" from the app's "old" location is left out as a case-only repeat, and the
        /// order is vdir connect-as, then site, application and vdir locations.
        /// </summary>
        [Fact]
        public void GetUsersFromSites_takes_location_and_connect_as_users_once_each()
        {
            // The vdir's own user comes first, so its type (4) wins over the same name at type 0.
            Assert.Equal(new[] { "vdiruser:4", "anon:0", "appanon:0", "vdiranon:0" }, Users(MainLib.GetUsersFromSites(L(Shop()))));
        }

        [Fact]
        public void GetUsersFromPools_takes_named_pool_identities_once()
        {
            // Only the first pool yields a user: the empty name is skipped, "PoolUser" repeats
            // "pooluser" ignoring case, and the last pool has no ConfigData.
            var pools = L(new IIsConfigPool { ConfigData = L(Node("processModel", "userName", "pooluser")) },
                new IIsConfigPool { ConfigData = L(Node("processModel", "userName", "")) },
                new IIsConfigPool { ConfigData = L(Node("processModel", "userName", "PoolUser")) },
                new IIsConfigPool());
            Assert.Equal(new[] { "pooluser:6" }, Users(MainLib.GetUsersFromPools(pools)));
        }

        [Fact]
        public void GetUsersFromFTP_takes_logins_and_their_users_once_each()
        {
            // The login's name gives a type 7 entry, and its userName "ftpanon" gives a type 10
            // entry.
            var login = new IIsSiteVirtualDirectory { Name = "ftplogin", ConfigData = L(Node(VDir, "userName", "ftpanon")) };
            // Its name matches "ftpanon" ignoring case and its userName is empty, so this vdir
            // adds nothing.
            var again = new IIsSiteVirtualDirectory { Name = "FTPANON", ConfigData = L(Node(VDir, "userName", "")) };
            var ftp = new IIsConfigSite { Applications = L(new IIsSiteApplication { VirtualDir = L(login, again) }) };
            Assert.Equal(new[] { "ftplogin:7", "ftpanon:10" }, Users(MainLib.GetUsersFromFTP(L(ftp))));
        }

        [Fact]
        public void GetPwdFromConfigSite_takes_authentication_and_vdir_passwords()
        {
            // Site, application and vdir-location passwords come first, then the vdir's own
            // password.
            Assert.Equal(new[] { "p1", "p2", "p3", "vpw" }, MainLib.GetPwdFromConfigSite(L(Shop())).Select(a => a.Value));
        }

        [Fact]
        public void GetPhysDirsFromMeta_types_web_and_ftp_folders_and_drops_repeats()
        {
            // Sets a process-wide variable so that %SITE_DRIVE% in the application path expands to
            // "D:".
            Environment.SetEnvironmentVariable("SITE_DRIVE", "D:");
            var web = Shop();
            web.Applications[0].PhysicalPath = @"%SITE_DRIVE%\app";
            // After expansion "d:\APP" equals "D:\app" ignoring case, so it is dropped and two
            // folders remain.
            web.Applications[0].VirtualDir.Add(new IIsSiteVirtualDirectory { PhysicalPath = @"d:\APP" });
            var dirs = MainLib.GetPhysDirsFromMeta(L(web), MigratePhysDirType.SITE);
            Assert.Equal(new[] { @"D:\app:0", @"D:\img:3" }, dirs.Select(d => d.Path + ":" + d.TypeMigr));
            // With FTP_SERVER the same two folders come back typed FTP_SERVER and FTP_USER.
            dirs = MainLib.GetPhysDirsFromMeta(L(Shop()), MigratePhysDirType.FTP_SERVER);
            Assert.Equal(new[] { MigratePhysDirType.FTP_SERVER, MigratePhysDirType.FTP_USER }, dirs.Select(d => d.TypeMigr));
        }

        [Fact]
        public void GetAttrsBySchemaPath_and_GetConfigNodeByNameAttrValue_match_part_of_the_path_and_names_in_any_case()
        {
            // anon and vdir hold the same user in different case, and basic spells the attribute
            // name "USERNAME".
            IIsConfigNodeData anon = Node(Anon, "userName", "Administrator"), vdir = Node(VDir, "userName", "administrator"),
                basic = Node("system.webServer/security/authentication/basicAuthentication", "USERNAME", "b"),
                browse = Node("system.webServer/directoryBrowse", "enabled", "true");
            var nodes = L(anon, basic, vdir, browse);
            // The fragment matches anon and basic but not vdir's path, and "username" matches
            // either spelling. Values follow node order.
            var found = MainLib.GetAttrsBySchemaPath("security/authentication/", "username", nodes);
            Assert.Equal(new[] { "Administrator", "b" }, found.Select(a => a.Value));
            // An empty value and empty fragment keep every node that has the attribute, so only
            // browse is left out.
            Assert.Equal(L(anon, basic, vdir), MainLib.GetConfigNodeByNameAttrValue("userName", "", "", nodes));
            // The value comparison ignores case, so both administrator nodes match.
            Assert.Equal(L(anon, vdir), MainLib.GetConfigNodeByNameAttrValue("userName", "ADMINISTRATOR", "", nodes));
            Assert.Equal(L(vdir), MainLib.GetConfigNodeByNameAttrValue("userName", "", "virtualDirectory", nodes));
        }

        [Fact]
        public void RemoveDublicate_keeps_the_first_of_names_and_paths_that_differ_only_in_case()
        {
            // "A" repeats "a" and is dropped even though its type differs; the first entry wins.
            var users = L(new MigrateUserItem { Username = "a", TypeMigr = 0 }, new MigrateUserItem { Username = "B", TypeMigr = 4 },
                new MigrateUserItem { Username = "A", TypeMigr = 6 });
            Assert.Equal(new[] { "a:0", "B:4" }, Users(MainLib.RemoveDublicateMUI(users)));
            var dirs = L(new MigratePhysDirItem { Path = @"C:\www", TypeMigr = 0 }, new MigratePhysDirItem { Path = @"c:\WWW", TypeMigr = 3 });
            // The two paths differ only in case, so only the first, type 0, remains.
            Assert.Equal(new[] { 0 }, MainLib.RemoveDublicatePhysDirs(dirs).Select(d => d.TypeMigr));
        }

        [Fact]
        public void Copies_of_sites_and_pools_hold_the_same_values_and_share_nothing_with_the_source()
        {
            var source = Shop();
            // Returns one copy per source site.
            IIsConfigSite site = MainLib.CopyListSiteObject(L(source)).Single();
            Assert.Equal(new[] { "2", "Shop", "80" }, new[] { site.ID, site.SiteName, site.Headers[0].Port });
            Assert.Equal(Users(MainLib.GetUsersFromSites(L(source))), Users(MainLib.GetUsersFromSites(L(site))));
            Assert.Equal(MainLib.GetPhysDirsFromMeta(L(source), 0).Select(d => d.Path),
                MainLib.GetPhysDirsFromMeta(L(site), 0).Select(d => d.Path));
            // Changes the copy's binding, a site-location attribute and the vdir's userName, and
            // empties an application location list.
            site.Headers[0].Port = "8080";
            site.Locations["Shop"][0].Attributes[0].Value = "changed";
            site.Applications[0].VirtualDir[0].ConfigData[0].Attributes[1].Value = "changed";
            site.Applications[0].Locations["Shop/app"].Clear();
            Assert.Equal("80", source.Headers[0].Port);
            // A fresh Shop() gives the source's expected users, so none of the edits above reached
            // the source's nodes or lists.
            Assert.Equal(Users(MainLib.GetUsersFromSites(L(Shop()))), Users(MainLib.GetUsersFromSites(L(source))));
            var pool = new IIsConfigPool { PoolName = "ShopPool", ConfigData = L(Node("processModel", "userName", "pooluser")) };
            IIsConfigPool copy = MainLib.CopyListPoolObject(L(pool)).Single();
            Assert.Equal("ShopPool", copy.PoolName);
            // The pool copy's attribute is changed; the source pool must still report "pooluser".
            copy.ConfigData[0].Attributes[0].Value = "changed";
            Assert.Equal(new[] { "pooluser:6" }, Users(MainLib.GetUsersFromPools(L(pool))));
        }

        [Fact]
        public void PasswordMake_gives_a_new_password_of_the_asked_length()
        {
            // Without an argument a password of 10 characters is expected, and two calls must
            // differ.
            string first = MainLib.PasswordMake();
            Assert.Equal(10, first.Length);
            Assert.NotEqual(first, MainLib.PasswordMake());
        }

        [Fact]
        public void NewFileName_takes_the_first_numbered_name_not_on_disk()
        {
            // A new, unique folder name under the temp path keeps earlier runs from taking
            // numbers.
            string dir = Path.Combine(Path.GetTempPath(), "iemt-" + Guid.NewGuid().ToString("N"));
            // Numbering starts at 0 and the parts are joined with a backslash. The test creates no
            // folder, so the write below needs dir to exist by then.
            string first = MainLib.NewFileName(dir, "users", "txt");
            Assert.Equal(dir + @"\users0.txt", first);
            File.WriteAllText(first, "");
            // With users0.txt on disk, the next free number is 1.
            Assert.Equal(dir + @"\users1.txt", MainLib.NewFileName(dir, "users", "txt"));
            File.Delete(first);
        }

        [Fact]
        public void IsValidRegex_refuses_empty_and_broken_patterns_and_RegExpSuccess_reads_backslashes_literally()
        {
            Assert.True(MainLib.IsValidRegex(@"^c:\\temp"));
            // Empty patterns are refused, and "([" is refused for its unclosed group and class.
            Assert.False(MainLib.IsValidRegex(""));
            Assert.False(MainLib.IsValidRegex("(["));
            // Backslashes are literal and case is ignored, so "c:\inetpub" matches the start of
            // the longer path.
            Assert.True(MainLib.RegExpSuccess(@"c:\inetpub", @"C:\InetPub\wwwroot"));
            // Read literally, "\d" is not a digit class, so "c:1" does not match.
            Assert.False(MainLib.RegExpSuccess(@"c:\d", @"c:1"));
        }

        [Fact]
        public void MigratePhysDirTypeToString_names_every_type_apart_and_nothing_else()
        {
            // MigratePhysDirType runs from UNKNOWN (-1) to AD (8).
            var names = Enumerable.Range(MigratePhysDirType.UNKNOWN, MigratePhysDirType.AD + 2).Select(MainLib.MigratePhysDirTypeToString).ToList();
            // Range(-1, 10) yields -1 to 8; all ten names differ and none is "none", while 9 gives
            // "none".
            Assert.Equal(10, names.Distinct().Count());
            Assert.DoesNotContain("none", names);
            Assert.Equal("none", MainLib.MigratePhysDirTypeToString(9));
        }

        [Fact]
        public void GetSiteNameWithOutBracket_cuts_a_bracket_suffix_only()
        {
            // A trailing "[...]" or "<...>" is cut together with the space before it; a leading
            // bracket stays.
            Assert.Equal("Default Web Site", MainLib.GetSiteNameWithOutBracket("Default Web Site [1]"));
            Assert.Equal("Shop", MainLib.GetSiteNameWithOutBracket("Shop <ftp>"));
            Assert.Equal("[1] Shop", MainLib.GetSiteNameWithOutBracket("[1] Shop"));
        }

        [Fact]
        public void ExtractValueByName_reads_the_account_name_of_a_WMI_path()
        {
            // "name" matches the "Name" key ignoring case, and the value comes back without its
            // quotes.
            Assert.Equal("IIS_IUSRS", MainLib.ExtractValueByName("name", "=",
                "\\\\SRV\\root\\cimv2:Win32_Group.Domain=\"SRV\",Name=\"IIS_IUSRS\""));
            // With no Name key the result is an empty string.
            Assert.Equal("", MainLib.ExtractValueByName("name", "=", "\\\\SRV\\root\\cimv2:Win32_Group.Domain=\"SRV\""));
        }

        [Fact]
        public void CounterResource_totals_and_formats_the_seven_counts_only()
        {
            // StatusSites and StatusWinUsers are set to 100 to show they count toward neither
            // Total nor Format.
            var c = new CounterResource
            {
                Sites = 2, Apps = 5, Vdirs = 1, FtpLogins = 4, SSLCerts = 1, WinGroups = 6, WinUsers = 3, StatusSites = 100, StatusWinUsers = 100
            };
            // 2 + 5 + 1 + 4 + 1 + 6 + 3 = 22.
            Assert.Equal(22, c.Total());
            Assert.Equal("S 2: A 5: V 1: F 4: C 1: G 6: U 3", c.Format());
        }
    }
}
