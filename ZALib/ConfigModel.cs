/*
 * Plain data classes that carry a source IIS server's exported configuration and the target
 * connection settings, with no behaviour beyond one debug formatter. The same nesting repeats at
 * each level: a site holds bindings and applications, and an application holds virtual
 * directories. Each of these levels, and each pool, keeps its own ConfigData list of elements plus
 * a Locations map of element lists keyed by path. Windows principals, group memberships and
 * derived NTFS grants sit beside the IIS model.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZALib
{
    /// <summary>
    /// Connection settings for the target host. An empty Srv is the local machine.
    /// </summary>
    public class ConnectToUserInfo
    {
        public string Srv = "";
        public string Usr = "";
        public string Pwd = "";
        public string Dom = "";
        public bool AD;
        public bool IsRemote;
        public bool IsServerCore;
    }

    /// <summary>
    /// Both name and value are kept as text, so numbers and booleans from the configuration stay
    /// strings until a consumer parses them.
    /// </summary>
    public class IIsConfigAttribute
    {
        public string Name = "";
        public string Value = "";
    }

    /// <summary>
    /// One element of an IIS configuration: its schema path and attributes, the first attribute
    /// being the key.
    /// </summary>
    public class IIsConfigNodeData
    {
        /// <summary>The node belongs to applicationHost.config.</summary>
        public const int NODE_CFG_IIS = 0;
        /// <summary>The node belongs to the site's own web.config.</summary>
        public const int NODE_CFG_LOCAL = 1;

        /// <summary>
        /// Starts empty, so a node read before any attribute is added has no key attribute; code
        /// that takes the first entry must check the count.
        /// </summary>
        public List<IIsConfigAttribute> Attributes = new List<IIsConfigAttribute>();
        public int ConfigType;
        public string IisSchemaPath = "";

        /// <summary>
        /// Only the config type is set here; any int is stored unchecked, although the two
        /// constants above name the expected values.
        /// </summary>
        public IIsConfigNodeData(int configType)
        {
            ConfigType = configType;
        }

        /// <summary>
        /// Joins name=value pairs with ", " in list order; for example, attributes name/Default and
        /// port/80 give "name=Default, port=80", and an empty list gives an empty string.
        /// </summary>
        public string DebugAttributesToString()
        {
            return string.Join(", ", Attributes.Select(a => a.Name + "=" + a.Value));
        }
    }

    public class IIsConfigPool
    {
        public string PoolName = "";
        public string Identity = "";
        public string ManagedPipeline = "";
        public string VerAspNet = "";
        public string Status = "";
        public List<IIsConfigNodeData> ConfigData = new List<IIsConfigNodeData>();
    }

    /// <summary>
    /// Only one member is named, so default(IIS_STATE) is 0, which has no name; a site whose State
    /// is never assigned holds 0, not I_STARTED.
    /// </summary>
    public enum IIS_STATE
    {
        I_STARTED = 1
    }

    public class BindingHeader
    {
        /// <summary>
        /// Port is kept as a string, so any comparison or range check on it needs parsing first.
        /// </summary>
        public string Protocol = "";
        public string IP = "";
        public string Port = "";
        public string Header = "";
        public string CertHash = "";
        public string SSLFlags = "";
    }

    /// <summary>
    /// Same fields as BindingHeader plus the owning site's name, and without CertHash and SSLFlags.
    /// </summary>
    public class BindingHeaderBySite
    {
        public string Site = "";
        public string Protocol = "";
        public string IP = "";
        public string Port = "";
        public string Header = "";
    }

    /// <summary>
    /// A web or FTP site of the source server.
    /// </summary>
    public class IIsConfigSite
    {
        public string ID = "";
        public string SiteName = "";
        public IIS_STATE State;
        public string Pool = "";
        public string PoolFromApplicationDefaults = "";
        public bool UsePoolFromApplicationDefaults;
        public string VerAspNet = "";
        public bool UseSSL;
        public bool IsProcessed;
        public string Tag = "";
        public bool AnonEnabled;
        public string AnonUser = "";
        public string AnonUserPwd = "";
        public bool UseSAP;
        public List<BindingHeader> Headers = new List<BindingHeader>();
        /// <summary>
        /// Applications own their virtual directories, so walking a site's folders means looping
        /// over both levels.
        /// </summary>
        public List<IIsSiteApplication> Applications = new List<IIsSiteApplication>();
        public List<IIsConfigNodeData> ConfigData = new List<IIsConfigNodeData>();
        /// <summary>
        /// Keys are ordered by the default string comparer, and SortedList.Add throws if the same
        /// path is added twice; the indexer overwrites instead.
        /// </summary>
        public SortedList<string, List<IIsConfigNodeData>> Locations = new SortedList<string, List<IIsConfigNodeData>>();
    }

    public class IIsSiteApplication
    {
        public string Name = "";
        public string Path = "";
        public string PhysicalPath = "";
        public string Pool = "";
        public List<IIsSiteVirtualDirectory> VirtualDir = new List<IIsSiteVirtualDirectory>();
        public List<IIsConfigNodeData> ConfigData = new List<IIsConfigNodeData>();
        /// <summary>
        /// Same keyed shape as the site's Locations, but scoped to this application.
        /// </summary>
        public SortedList<string, List<IIsConfigNodeData>> Locations = new SortedList<string, List<IIsConfigNodeData>>();
    }

    public class IIsSiteVirtualDirectory
    {
        public string Name = "";
        public string Path = "";
        public string PhysicalPath = "";
        public string Tag = "";
        public List<IIsConfigNodeData> ConfigData = new List<IIsConfigNodeData>();
        public SortedList<string, List<IIsConfigNodeData>> Locations = new SortedList<string, List<IIsConfigNodeData>>();
    }

    /// <summary>
    /// A Windows user or group of the source server.
    /// </summary>
    public class GaPrincipalInfo
    {
        public string Name = "";
        public string Description = "";
        public string Password = "";
        public string AccountExpirationDate = "";
        public bool DelegationPermitted;
        public string DisplayName = "";
        public string EmailAddress = "";
        public string EmployeeId = "";
        public string Enabled = "";
        public string GivenName = "";
        public string HomeDirectory = "";
        public string HomeDrive = "";
        public string MiddleName = "";
        public bool PasswordNeverExpires;
        public bool PasswordNotRequired;
        public string SamAccountName = "";
        public string ScriptPath = "";
        public bool SmartcardLogonRequired;
        public string Surname = "";
        public bool UserCannotChangePassword;
        public string UserPrincipalName = "";
        public string VoiceTelephoneNumber = "";
        /// <summary>Tab-separated decimal bytes.</summary>
        public string PermittedLogonTimes = "";
        /// <summary>Tab-separated host names.</summary>
        public string PermittedWorkstations = "";
    }

    public class UsersInGroup
    {
        public string Group = "";
        /// <summary>
        /// Member names are plain strings and are not checked against the Users list of
        /// GaPrincipalInfo entries.
        /// </summary>
        public List<string> Users = new List<string>();
    }

    /// <summary>
    /// The parsed configuration exported from the source server.
    /// </summary>
    public class IIsGaDataParse
    {
        public List<IIsConfigNodeData> Defaults = new List<IIsConfigNodeData>();
        /// <summary>
        /// Keyed like the site Locations; Defaults holds elements that are not grouped under a key.
        /// </summary>
        public SortedList<string, List<IIsConfigNodeData>> DefaultsConfigNode = new SortedList<string, List<IIsConfigNodeData>>();
    }

    /// <summary>
    /// One NTFS grant derived from the IIS configuration. TypePath: 0 web-site path, 1 FTP path.
    /// </summary>
    public class NtfsOverIIs
    {
        public string IIsSite = "";
        public string IIsApp = "";
        public string IIsVdir = "";
        public string IIsActor = "";
        public bool IIsIsUser;
        public int IIsAccess;
        public int IIsPremissions;
        public string PhysicalPath = "";
        public string Pool = "";
        /// <summary>
        /// WindowsActor, WindowsRead and WindowsWrite hold the Windows-side result of mapping
        /// IIsActor and its IIS access values.
        /// </summary>
        public string WindowsActor = "";
        public bool WindowsRead;
        public bool WindowsWrite;
        public int TypePath;
    }

    /// <summary>
    /// How the administrator account is handled on the target.
    /// </summary>
    public static class UserExclude
    {
        /// <summary>
        /// The three handling modes are the distinct values 0, 1 and 2, with 0 meaning no special
        /// handling.
        /// </summary>
        public const int FLAG_ADMIN_NONE = 0;
        public const int FLAG_ADMIN_IEMT = 1;
        public const int FLAG_ADMIN_PASSWORD = 2;
        public const string ADMINISTRATOR = "Administrator";
    }
}
