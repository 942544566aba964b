/*
 * Reads and writes IIS configuration through Microsoft.Web.Administration to migrate sites: it
 * creates and updates application pools and sites, and applies schema-path nodes
 * (IIsConfigNodeData) to applicationHost sections, location sections, site elements and the site's
 * web configuration. It also collects access entries for NTFS work from FTP authorization rules
 * and anonymous authentication settings. Pool, site and host operations each open their own
 * ServerManager through get_valid_server_manager, so an empty server name targets the local
 * machine and any other name a remote applicationHost.config over UNC. A node's path goes through
 * clear_xml_path and is_section to find its section, then is walked segment by segment, and verbs
 * such as add create collection elements. Most operations catch exceptions into a
 * StateResultObject tree, and section lookup needs the static iis_sections list to be filled
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO;
using System.Runtime.InteropServices;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using ZALib;
using Microsoft.Win32;
using System.Management;
using Microsoft.Web.Administration;
using System.Security.Principal;

namespace iemtlib
{
    /// <summary>
    /// Stateless apart from the two public static lists below, which every caller shares:
    /// iis_sections drives every section lookup, and iis_meta_ntfs_paths backs
    /// get_ntfs_info_by_iis. Neither is locked, so filling them while another thread runs a lookup
    /// is not coordinated here.
    /// </summary>
    public static class IIsMan
    {
        /// <summary>
        /// The only name in ARR_IIS_INTERNAL_USER, so is_internal_iis_user is true for this name
        /// alone, in any letter case.
        /// </summary>
        public const string IIS_INTERNAL_USER_IUSR = "IUSR";
        public const string IIS_USER_IEMT_ADMIN = "IEMTAdmin";
        public const string IIS_VERB_ADD = "add";
        public const string IIS_VERB_CLEAR = "clear";
        public const string IIS_VERB_REMOVE = "remove";
        public const string IIS_VERB_LOCATION = "location";
        public const string IIS_VERB_ERROR = "error";
        public const string IIS_VERB_APP = "application";
        public const string IIS_VERB_ENV_VAR = "environmentVariable";
        public const string IIS_VERB_FILTER = "filter";
        public const string IIS_VERB_MIMEMAP = "mimeMap";
        public const string IIS_VERB_BINDING = "binding";
        public const string IIS_VERB_ALLOW = "allow";
        public const string IIS_VERB_DENY = "deny";
        public const string IIS_VERB_CONFIG = "configuration";

        public const string IIS_NEW_FTP_SITE = "new-ftp-site";          // default FTP site for IIS
        public const string IIS_NEW_FTP_LOGIN = "#sys@login#";          // default login for default FTP site
        /// <summary>
        /// is_internal_iis_user scans this array, so adding a name here is all it takes to extend
        /// that check.
        /// </summary>
        public static string[] ARR_IIS_INTERNAL_USER = new string[] { IIS_INTERNAL_USER_IUSR };
        /// <summary>
        /// Twelve path words that are not element names. The "clear" and "location" entries make it
        /// wider than ARR_IIS_ADDING. The order matters to remove_last_verb, which stops at the
        /// first verb in this order that it finds. The walks in create_meta_info_location and
        /// update_meta_info_iis_site test membership with a case-sensitive Contains, while
        /// is_xml_verb, is_item_verb and is_not_collection_word ignore case.
        /// </summary>
        public static string[] ARR_IIS_VERBS = new string[] { 
          IIS_VERB_ADD, 
          IIS_VERB_CLEAR, 
          IIS_VERB_LOCATION, 
          IIS_VERB_REMOVE, 
          IIS_VERB_ERROR, 
          IIS_VERB_APP, 
          IIS_VERB_ENV_VAR, 
          IIS_VERB_FILTER, 
          IIS_VERB_MIMEMAP, 
          IIS_VERB_BINDING, 
          IIS_VERB_ALLOW, 
          IIS_VERB_DENY 
        };
        /// <summary>
        /// Matched whole and case-sensitively by is_not_excluded_path, through Array.IndexOf with
        /// the default string equality. "site/application" is excluded, while "Site/Application" or
        /// "site/application/x" are not.
        /// </summary>
        public static string[] ARR_IIS_EXCLUDE = new string[] { 
            "site/application", 
            "site/application/virtualDirectory" 
        };
        /// <summary>
        /// The ten verbs that mean "create a new collection element here". It lacks clear and
        /// location, so the web.config handlers and get_child_element_by_path treat those two as
        /// ordinary element names unless they check for them on their own.
        /// </summary>
        public static string[] ARR_IIS_ADDING = new string[] { 
          IIS_VERB_ADD, 
          IIS_VERB_REMOVE, 
          IIS_VERB_ERROR, IIS_VERB_APP, 
          IIS_VERB_ENV_VAR, 
          IIS_VERB_FILTER, 
          IIS_VERB_MIMEMAP, 
          IIS_VERB_BINDING, 
          IIS_VERB_ALLOW, 
          IIS_VERB_DENY 
        };
        /// <summary>
        /// Null until a caller fills it. While it is null, is_section returns "" for every path, so
        /// the section-based handlers find no section and fall through to their no-section
        /// branches.
        /// </summary>
        public static List<string> iis_sections = null;
        /// <summary>
        /// This class only reads this list. get_ntfs_info_by_iis returns an empty list while it is
        /// null.
        /// </summary>
        public static List<NtfsOverIIs> iis_meta_ntfs_paths = null;
        #region MyRegion

        /// <summary>
        /// True only for names in ARR_IIS_INTERNAL_USER, compared case-insensitively.
        /// </summary>
        public static bool is_internal_iis_user(string name)
        {
            bool result = false;
            for (int i = 0; i < ARR_IIS_INTERNAL_USER.Length; i++)
            {
                // The array elements are non-null literals, so a null name just compares unequal
                // and the method returns false.
                if (!ARR_IIS_INTERNAL_USER[i].Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                result = true;
                break;
            }
            return result;
        }

        /// <summary>
        /// Builds a fresh list from ARR_IIS_VERBS on every call and returns true when v matches
        /// none of the twelve verbs, ignoring case. update_meta_info_iis_site uses it to stop a
        /// "site/..." walk at the first verb.
        /// </summary>
        static bool is_not_collection_word(string v)
        {
            List<string> l_verbs = new List<string>();
            l_verbs.AddRange(ARR_IIS_VERBS);
            return l_verbs.Find(x => x.Equals(v, StringComparison.OrdinalIgnoreCase)) == null;
        }

        /// <summary>
        /// Returns the first element with the given tag whose attributes match the name/value pairs
        /// in keyValues. Values are compared as strings, case-insensitively. keyValues must hold an
        /// even number of items, or indexing the value past the end throws. With no pairs, the
        /// first element with the tag matches.
        /// </summary>
        public static ConfigurationElement find_element(
            ConfigurationElementCollection collection, string elementTagName, params string[] keyValues)
        {
            // Entries are visited in collection order and the first full match returns at once, so
            // with duplicate keys the earliest entry wins. For example, find_element(coll, "add",
            // "name", "Pool1") matches an entry written as name="pool1".
            foreach (ConfigurationElement element in collection)
            {
                if (string.Equals(element.ElementTagName, elementTagName,
                    StringComparison.OrdinalIgnoreCase))
                {
                    bool matches = true;
                    for (int i = 0; i < keyValues.Length; i += 2)
                    {
                        // A missing attribute value becomes null, and string.Equals(null, x) is
                        // true only when x is also null, so a null key in keyValues matches only
                        // entries without that value.
                        object o = element.GetAttributeValue(keyValues[i]);
                        string value = null;
                        if (o != null)
                        {
                            value = o.ToString();
                        }
                        if (!string.Equals(value, keyValues[i + 1], StringComparison.OrdinalIgnoreCase))
                        {
                            matches = false;
                            break;
                        }
                    }
                    if (matches)
                    {
                        return element;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True when a segment after the first character is a whole verb, so "/address" does not
        /// count as "/add".
        /// </summary>
        static bool is_xml_verb(string path)
        {
            bool res = false;
            for (int i = 0; i < ARR_IIS_VERBS.Length; i++)
            {
                // Adding a trailing slash lets a verb in the last segment match.
                // "system.webServer/handlers/add" becomes ".../handlers/add/", where "/add/" is
                // found at a positive index, so the result is true. "add/x" gives false, because
                // its first segment has no leading slash, and a match at index 0 would not count
                // anyway.
                res = (path + "/").LastIndexOf("/" + ARR_IIS_VERBS[i] + "/", StringComparison.OrdinalIgnoreCase) > 0;
                if (res) break;
            }
            return res;
        }

        static bool is_item_verb(string item)
        {
            bool res = false;
            for (int i = 0; i < ARR_IIS_VERBS.Length; i++)
            {
                // An exact segment comparison, ignoring case. Unlike is_xml_verb, it looks at one
                // path item rather than a whole path, so create_update_host_info uses it on the
                // first segment below a section.
                res = item.Equals(ARR_IIS_VERBS[i], StringComparison.OrdinalIgnoreCase);
                if (res) break;
            }
            return res;
        }

        /// <summary>
        /// Cuts at the last occurrence of the first verb, in array order, that appears after
        /// position 0. Verb text inside a longer segment also matches, because only "/verb" is
        /// searched.
        /// </summary>
        static string remove_last_verb(string path)
        {
            string res = path;
            for (int i = 0; i < ARR_IIS_VERBS.Length; i++)
            {
                // For example, "system.webServer/defaultDocument/files/add" cuts at "/add" and
                // gives "system.webServer/defaultDocument/files". In "a/remove/b/add" the add verb
                // is tested first, so the cut lands at "/add" and gives "a/remove/b".
                int idx = res.LastIndexOf("/" + ARR_IIS_VERBS[i], StringComparison.OrdinalIgnoreCase);
                if (idx > 0)
                {
                    res = res.Substring(0, idx);
                    break;
                }
            }
            return res;
        }

        /// <summary>
        /// A single-segment path is returned as given, without the empty-entry removal applied to
        /// longer paths.
        /// </summary>
        static List<string> split_xml_path(string path)
        {
            List<string> arr_itemes = new List<string>();
            // RemoveEmptyEntries drops the gaps from doubled or edge slashes: "a//b" gives
            // ["a","b"]. But "/a" splits to a single item, so the else branch returns "/a" with
            // its slash intact.
            string[] items = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (items.Length > 1)
            {
                arr_itemes.AddRange(items.ToList<string>());
            }
            else
            {
                arr_itemes.Add(path);
            }
            return arr_itemes;
        }

        /// <summary>
        /// Returns the trimmed text before the first slash, or "" for a null or empty path.
        /// "system.web/x" gives "system.web".
        /// </summary>
        static string get_first_item_xml_path(string path)
        {
            string res = "";
            if (!string.IsNullOrEmpty(path))
            {
                string[] arr_items = path.Split(new char[] { '/' });
                if (arr_items.Length > 0) res = arr_items[0].Trim();
                else res = path.Trim();
            }
            return res;
        }

        /// <summary>
        /// Returns the trimmed text after the last slash. A trailing slash makes the last piece
        /// empty, so "a/b/" gives "" rather than "b". wmi_get_manage_path relies on this to pick
        /// out a section name such as anonymousAuthentication.
        /// </summary>
        static string get_last_item_xml_path(string path)
        {
            string res = "";
            if (!string.IsNullOrEmpty(path))
            {
                string[] arr_items = path.Split(new char[] { '/' });
                if (arr_items.Length > 0) res = arr_items[arr_items.Length - 1].Trim();
                else res = path.Trim();
            }
            return res;
        }

        /// <summary>
        /// Converts the text value to the CLR type the schema expects. Integer kinds first try
        /// UInt32 and fall back to Int64 for negative or larger values. Note that the other setters
        /// in this class use Int32 instead. Unknown types pass the string through. Parse failures
        /// in the bool, timeSpan or long branches throw to the caller.
        /// </summary>
        static object set_iis_cfg_attr(string type_attr, IIsConfigAttribute a)
        {
            object res = null;
            // type_attr is the schema type name of the target attribute, and a.Value is always the
            // text from the node. Each branch turns that text into the CLR type the attribute
            // setter accepts.
            switch (type_attr)
            {
                case "int":
                case "uint":
                case "short":
                case "ushort":
                    // For example, "-1" fails UInt32 and becomes Int64 -1, while "300" stays
                    // UInt32 300.
                    try
                    {
                        res = Convert.ToUInt32(a.Value);
                    }
                    catch
                    {
                        res = Convert.ToInt64(a.Value);
                    }
                    break;
                // Both unsigned and signed 64-bit schema types go through Int64, so a ulong text
                // above Int64.MaxValue, such as "18446744073709551615", throws OverflowException
                // to the caller.
                case "ulong":
                case "long":
                case "int64":
                    res = Convert.ToInt64(a.Value);
                    break;
                // Convert.ToBoolean accepts only "True" or "False", in any letter case and with
                // surrounding spaces. "1" or "yes" throws FormatException.
                case "bool":
                    res = Convert.ToBoolean(a.Value);
                    break;
                case "timeSpan":
                    // TimeSpan.Parse reads "00:20:00" as twenty minutes but reads a bare "20" as
                    // twenty days, so exported values must keep the hh:mm:ss form.
                    res = TimeSpan.Parse(a.Value);
                    break;
                // Every other schema type, such as string, enum or flags, gets the raw text, and
                // the configuration layer decides whether it accepts it.
                default:
                    res = a.Value;
                    break;
            }
            return res;
        }

        /// <summary>
        /// Walks xpath from item through child elements. When the last segment is an adding verb or
        /// "clear", it creates and adds a new element to the collection of the parent reached, but
        /// only for NODE_CFG_IIS nodes; for other types it returns the parent element. "root",
        /// "add" or an empty path returns null. attrs must not be null when the last segment is an
        /// adding verb, because it is enumerated.
        /// </summary>
        static ConfigurationElement get_child_element_by_path(ConfigurationElement item, string xpath, int cfg_type, List<IIsConfigAttribute> attrs = null)
        {
            ConfigurationElement result = null;
            // "root", a bare "add" and an empty path name no element below item, so they return
            // null. create_meta_info_iis then decides on its own whether to apply attributes to
            // item itself.
            if (string.IsNullOrEmpty(xpath) || xpath.Equals("root", StringComparison.OrdinalIgnoreCase) ||
                xpath.Equals(IIS_VERB_ADD, StringComparison.OrdinalIgnoreCase)) return result;

            ConfigurationElementCollection coll = null;
            ConfigurationElement ce = null;
            bool is_adding = false;
            bool is_clear = false;
            string add_item = IIS_VERB_ADD;
            // Split keeps empty entries here, so a path with a doubled slash yields an empty
            // segment, and the GetChildElement call for that segment fails.
            string[] arr_path_items = xpath.Split(new char[] { '/' });
            if (arr_path_items.Length > 0)
            {
                int cnt = arr_path_items.Length;
                add_item = arr_path_items[cnt - 1].Trim();
                for (int i = 0; i < ARR_IIS_ADDING.Length; i++)
                {
                    // The verb test ignores case, so "Add" or "MIMEMAP" at the end count as adding
                    // verbs as well.
                    is_adding = add_item.Equals(ARR_IIS_ADDING[i], StringComparison.OrdinalIgnoreCase);
                    if (is_adding) break;
                }
                is_clear = arr_path_items[cnt - 1].Equals(IIS_VERB_CLEAR, StringComparison.OrdinalIgnoreCase);
                if (is_adding || is_clear)
                {
                    // The trailing verb is not a child element, so it is excluded from the walk.
                    cnt--;
                }
                result = item;

                // For example, "recycling/periodicRestart/schedule/add" drops the trailing add
                // from the count, walks recycling, periodicRestart and schedule, then creates an
                // "add" element in the schedule collection. A path with no verb, such as
                // "processModel", just returns item.GetChildElement("processModel").
                for (int i = 0; i < cnt; i++)
                {
                    result = result.GetChildElement(arr_path_items[i]);
                }
                if (is_adding || is_clear)
                {
                    if (cfg_type == IIsConfigNodeData.NODE_CFG_IIS)
                    {
                        // GetCollection() with no name returns the element's default collection,
                        // which is where verbs such as add and clear live in the schema.
                        coll = result.GetCollection();
                        if (is_adding)
                        {
                            ce = coll.CreateElement(add_item);
                            foreach (IIsConfigAttribute a in attrs)
                            {
                                // The attribute must exist in the element's schema; an unknown
                                // name makes the indexer throw, which the caller's catch turns
                                // into an error result.
                                switch (ce.Attributes[a.Name].Schema.Type)
                                {
                                    case "int":
                                    case "uint":
                                    case "short":
                                    case "ushort":
                                        // Int32 is the target here, so a uint value above
                                        // Int32.MaxValue, such as "4294967295", throws
                                        // OverflowException. set_iis_cfg_attr would accept it.
                                        ce.Attributes[a.Name].Value = Convert.ToInt32(a.Value);
                                        break;
                                    case "ulong":
                                    case "long":
                                    case "int64":
                                        ce.Attributes[a.Name].Value = Convert.ToInt64(a.Value);
                                        break;
                                    case "bool":
                                        ce.Attributes[a.Name].Value = Convert.ToBoolean(a.Value);
                                        break;
                                    case "timeSpan":
                                        ce.Attributes[a.Name].Value = TimeSpan.Parse(a.Value);
                                        break;
                                    default:
                                        ce.Attributes[a.Name].Value = a.Value;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // A clear verb adds a bare clear element with no attributes. In
                            // applicationHost it stands for dropping inherited entries.
                            ce = coll.CreateElement(IIS_VERB_CLEAR);
                        }
                        // Add appends to the end of the collection. The new element is then
                        // returned, and create_meta_info_iis sets the same attributes on it a
                        // second time, which leaves the values unchanged.
                        coll.Add(ce);
                        result = ce;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Strips a leading "add", "location" or "configuration[/location]" prefix and a leading
        /// slash. It returns "" for the bare words add, location, root and configuration. Padding
        /// to 16 characters keeps the fixed-length Substring checks in range for short paths. For
        /// example, "configuration/location/system.webServer/x" becomes "system.webServer/x". Plain
        /// "system.webServer/x" is returned unchanged.
        /// </summary>
        static string clear_xml_path(string xpath)
        {
            //site/application/virtualDirectory
            string res = "";
            // The bare words name no node below the root, so they clean to "" and callers skip
            // them through their empty-path checks.
            if (xpath.Equals(IIS_VERB_ADD,
                StringComparison.OrdinalIgnoreCase) ||
                xpath.Equals(IIS_VERB_LOCATION, StringComparison.OrdinalIgnoreCase) ||
                xpath.Equals("root", StringComparison.OrdinalIgnoreCase) ||
                xpath.Equals(IIS_VERB_CONFIG, StringComparison.OrdinalIgnoreCase)) return res;

            // Only shorter paths are padded. Anything of 16 characters or more keeps its length,
            // so the trailing Trim calls strip only padding that was added here or spaces that
            // were already there.
            xpath = xpath.PadRight(16, ' ');
            bool is_add_path = xpath.Substring(0, IIS_VERB_ADD.Length).Equals(
                IIS_VERB_ADD, StringComparison.OrdinalIgnoreCase);
            bool is_loc_path = xpath.Substring(0, IIS_VERB_LOCATION.Length).Equals(
                IIS_VERB_LOCATION, StringComparison.OrdinalIgnoreCase);
            bool is_cfg_path = xpath.Substring(0, IIS_VERB_CONFIG.Length).Equals(
                IIS_VERB_CONFIG, StringComparison.OrdinalIgnoreCase);
            if (is_add_path || is_loc_path || is_cfg_path)
            {
                // The prefix cut uses the length of "add" or, for both location and configuration,
                // the length of "location". The configuration case is recomputed just below.
                res = xpath.Substring(is_add_path ?
                    IIS_VERB_ADD.Length : IIS_VERB_LOCATION.Length);
                if (is_cfg_path)
                {
                    // Skipping "configuration" and its slash, 14 characters in all, turns
                    // "configuration/system.webServer/x" into "system.webServer/x". Then a
                    // following location prefix, if any, is cut in the same way.
                    res = xpath.Substring(IIS_VERB_CONFIG.Length + 1);
                    res = res.PadRight(16, ' ');
                    is_loc_path = res.Substring(0, IIS_VERB_LOCATION.Length).Equals(
                        IIS_VERB_LOCATION, StringComparison.OrdinalIgnoreCase);
                    if (is_loc_path)
                    {
                        res = res.Substring(IIS_VERB_LOCATION.Length);
                    }
                    res = res.Trim();
                }
            }
            else
            {
                // Paths without a known prefix pass through here still padded. The final Trim
                // removes that padding.
                res = xpath;
            }
            // A path that is all padding trims to empty before this point only through the outer
            // Trim below, so res[0] is read while padding is still present. A non-empty res is
            // required here.
            if (res[0] == '/')
            {
                // Only one leading slash is removed, so "//a" becomes "/a".
                res = res.Substring(1);
            }
            return res.Trim();
        }

        /// <summary>
        /// Finds the longest leading part of the cleaned path, with any trailing verb removed, that
        /// is a known section name in iis_sections. For example,
        /// "system.webServer/security/authentication/anonymousAuthentication/x" yields the
        /// anonymousAuthentication section when it is listed. Returns "" when iis_sections is null
        /// or nothing matches. Matching is case-insensitive.
        /// </summary>
        public static string is_section(string path)
        {
            //system.webServer/serverRuntime
            string res = "";
            // The section search starts from the cleaned path with its trailing verb removed, so
            // "location/system.webServer/handlers/add" is searched as "system.webServer/handlers".
            string _path = clear_xml_path(path);
            _path = remove_last_verb(_path);
            List<string> _items = split_xml_path(_path);
            string[] arr_items = _items.ToArray<string>();
            string ls_path = _path;
            if (iis_sections != null)
            {
                // Trace for "system.webServer/handlers": the first pass tests the full two-segment
                // path. If that is not listed, ls_path becomes Join(items, 0, 1) =
                // "system.webServer" and is tested on the next pass. After the last pass it
                // becomes "" and the loop ends with res still "".
                for (int i = _items.Count; i > 0; i--)
                {
                    string res_section = iis_sections.Find(x => x.Equals(ls_path, StringComparison.OrdinalIgnoreCase));
                    if (res_section != null)
                    {
                        // The returned text comes from the cleaned path, not from the iis_sections
                        // entry, so it keeps the caller's letter case. Callers then compare it
                        // with the cleaned path using exact equality, and that equality holds only
                        // when nothing was dropped.
                        res = ls_path;
                        break;
                    }
                    // The candidate shrinks one segment per pass, down to the first segment.
                    ls_path = string.Join("/", arr_items, 0, i - 1);
                }
            }
            return res;
        }

        /// <summary>
        /// Builds the administrative-share UNC path to applicationHost.config on ctui.Srv. This
        /// assumes the system drive is C: and that the caller can reach the c$ share.
        /// </summary>
        public static string get_remote_iis_config_string(ConnectToUserInfo ctui)
        {
            string result = "";
            // ctui.Srv is inserted as given, so it must be a bare host name or address without
            // leading backslashes, or the doubled prefix breaks the UNC path.
            result = "\\\\" + ctui.Srv + "\\c$\\windows\\system32\\inetsrv\\config\\applicationHost.config";
            return result;
        }

        /// <summary>
        /// An empty server name opens local configuration; otherwise the remote
        /// applicationHost.config is opened through the UNC path. The caller owns and must dispose
        /// the returned manager.
        /// </summary>
        public static ServerManager get_valid_server_manager(ConnectToUserInfo ctui)
        {
            ServerManager result = null;
            // The path constructor makes ServerManager read and later commit to that one
            // applicationHost.config file. The parameterless one opens the local server's own
            // configuration.
            if (string.IsNullOrEmpty(ctui.Srv))
            {
                result = new ServerManager();
            }
            else
            {
                result = new ServerManager(get_remote_iis_config_string(ctui));
            }
            return result;
        }

        /// <summary>
        /// Applies one node to the applicationHost section named by its schema path and commits at
        /// once. A path that is exactly a section sets section attributes. Otherwise the path below
        /// the section is walked, and a new collection element is created when the path holds a
        /// verb. An unknown section path or attribute throws, and the exception is returned as an
        /// error result.
        /// </summary>
        public static StateResultObject create_update_host_info(IIsConfigNodeData data, ConnectToUserInfo ctui)
        {
            // The result starts as ST_ERROR with a placeholder message and turns to S only after
            // the commit succeeds. Anything thrown earlier is reported by the catch block instead.
            StateResultObject sro = new StateResultObject(StateResultConst.ST_INFO, "");
            sro.State = StateResultConst.ST_ERROR;
            sro.ItemDescription = SysAppInfo.GetMethodName();
            sro.Message = "Empty input parameters.";
            string attr_vals = "";
            try
            {
                // xml_path is the cleaned path and section_path its longest listed section prefix.
                // Both come from the same cleaning, so they can be compared character for
                // character below.
                string xml_path = clear_xml_path(data.IisSchemaPath);
                string section_path = is_section(data.IisSchemaPath);
                using (ServerManager mngr = get_valid_server_manager(ctui))
                {
                    Configuration cfg = mngr.GetApplicationHostConfiguration();
                    ConfigurationSection section = cfg.GetSection(section_path);
                    IIsConfigNodeData c_data = data;
                    // Exact equality means the node names the section itself, for example
                    // "system.webServer/directoryBrowse", so its attributes go straight onto the
                    // section.
                    if (section_path.Equals(xml_path))
                    {
                        foreach (IIsConfigAttribute a in c_data.Attributes)
                        {
                            section.Attributes[a.Name].Value = set_iis_cfg_attr(section.Attributes[a.Name].Schema.Type, a);
                        }
                    }
                    else
                    {
                        // The +1 skips the slash after the section. With section
                        // "system.applicationHost/sites" and path
                        // "system.applicationHost/sites/siteDefaults/limits", this gives
                        // "siteDefaults/limits".
                        string child_xml_path = xml_path.Substring(section_path.Length + 1);
                        string[] items = child_xml_path.Split(new char[] { '/' });
                        string add_item = items[items.Length - 1];
                        ConfigurationElement ce = null;
                        ConfigurationElementCollection ce_coll = null;
                        // When the first segment below the section is a verb, the new element is
                        // created in the section's own collection, named after the last segment.
                        if (is_item_verb(items[0]))
                        {
                            ce_coll = section.GetCollection();
                            ce = ce_coll.CreateElement(add_item);
                        }
                        else
                        {
                            ce = section.GetChildElement(items[0]);
                        }
                        // Trace for ".../requestFiltering/fileExtensions/add" with section
                        // ".../requestFiltering": items[0] is fileExtensions and becomes ce. The
                        // path holds a verb, the inner loop has nothing to walk, and an "add" is
                        // created in the fileExtensions collection.
                        if (items.Length > 1)
                        {
                            // is_xml_verb checks the whole schema path, so a verb found anywhere
                            // in it makes the last segment a new element of the collection of the
                            // element before it.
                            if (is_xml_verb(c_data.IisSchemaPath))
                            {
                                for (int i = 1; i < items.Length - 1; i++)
                                {
                                    ce = ce.GetChildElement(items[i]);
                                }
                                ce_coll = ce.GetCollection();
                                ce = ce_coll.CreateElement(add_item);
                            }
                            else
                            {
                                for (int i = 1; i < items.Length; i++)
                                {
                                    ce = ce.GetChildElement(items[i]);
                                }
                            }
                        }
                        if (c_data.Attributes.Count > 0)
                        {
                            foreach (IIsConfigAttribute a in c_data.Attributes)
                            {
                                // The schema type is read per attribute before the value is
                                // converted, so an attribute missing from the schema fails here
                                // before any value is written.
                                string attrTypeof = ce.Attributes[a.Name].Schema.Type;
                                attr_vals += " ` " + a.Name + "=" + a.Value + ", " + attrTypeof;
                                switch (attrTypeof)
                                {
                                    case "int":
                                    case "uint":
                                    case "short":
                                    case "ushort":
                                        ce.Attributes[a.Name].Value = Convert.ToInt32(a.Value);
                                        break;
                                    case "ulong":
                                    case "long":
                                    case "int64":
                                        ce.Attributes[a.Name].Value = Convert.ToInt64(a.Value);
                                        break;
                                    case "bool":
                                        ce.Attributes[a.Name].Value = Convert.ToBoolean(a.Value);
                                        break;
                                    case "timeSpan":
                                        ce.Attributes[a.Name].Value = TimeSpan.Parse(a.Value);
                                        break;
                                    default:
                                        ce.Attributes[a.Name].Value = a.Value;
                                        break;
                                }
                            }
                        }
                        // ce_coll is set only when a new element was created. Edits to an existing
                        // child element change it in place and need no Add.
                        if (ce_coll != null)
                        {
                            ce_coll.Add(ce);
                        }
                    }
                    // Each call commits the whole applicationHost file once for this one node, so
                    // a batch of nodes sent through this method causes as many writes.
                    mngr.CommitChanges();
                }
                sro.State = StateResultConst.S;
                sro.Message = "IIS host - updated or created. " + data.IisSchemaPath + ", " + data.DebugAttributesToString();
            }
            catch (Exception EE)
            {
                sro.Message = "EXP. IIS host - " + EE.ToString() + "\r\n [" + data.IisSchemaPath + ", " + data.DebugAttributesToString() + "]";
                sro.State = StateResultConst.ST_ERROR;
                sro.Result = EE;
                sro.TypeResult = EE.GetType();
            }
            return sro;
        }

        /// <summary>
        /// Applies each node below the section cfg_def_path and commits once at the end, so any
        /// failure leaves nothing committed. The first segment must be a child element of the
        /// section. When a node has both userName and password, the password is replaced by the
        /// migrated user's password with the same name, if one is listed in users.
        /// </summary>
        public static StateResultObject create_update_default_info(string cfg_name, string cfg_def_path, List<IIsConfigNodeData> data,
            List<MigrateUserItem> users,
            ConnectToUserInfo ctui)
        {
            StateResultObject sro = new StateResultObject(StateResultConst.ST_INFO, "");
            sro.State = StateResultConst.ST_ERROR;
            sro.ItemDescription = SysAppInfo.GetMethodName();
            sro.Message = "Empty input parameters.";
            string attr_vals = "";
            try
            {
                using (ServerManager mngr = get_valid_server_manager(ctui))
                {
                    Configuration cfg = mngr.GetApplicationHostConfiguration();
                    // cfg_def_path must be a section name. Every node path below it is taken
                    // relative to that section, with no cleaning or section lookup.
                    ConfigurationSection section = cfg.GetSection(cfg_def_path);
                    foreach (IIsConfigNodeData c_data in data)
                    {
                        // For example, with section "system.applicationHost/sites", the node
                        // "siteDefaults/logFile" walks siteDefaults and then logFile. A
                        // single-segment node such as "applicationDefaults" just selects that
                        // child.
                        string[] items = c_data.IisSchemaPath.Split(new char[] { '/' });
                        string add_item = items[items.Length - 1].Trim();
                        ConfigurationElement ce = section.GetChildElement(items[0]);
                        ConfigurationElementCollection ce_coll = null;
                        if (items.Length > 1)
                        {
                            // A verb anywhere in the node path makes the last segment a new
                            // element in the collection of the element reached before it. For
                            // example, "x/y/add" walks to y and creates an add there.
                            if (is_xml_verb(c_data.IisSchemaPath))
                            {
                                for (int i = 1; i < items.Length - 1; i++)
                                {
                                    ce = ce.GetChildElement(items[i]);
                                }
                                ce_coll = ce.GetCollection();
                                ce = ce_coll.CreateElement(add_item);
                            }
                            else
                            {
                                for (int i = 1; i < items.Length; i++)
                                {
                                    ce = ce.GetChildElement(items[i]);
                                }
                            }
                        }
                        if (c_data.Attributes.Count > 0)
                        {
                            // userName is matched case-insensitively. An empty user value skips
                            // the substitution, so its password attribute is written as exported.
                            IIsConfigAttribute ia = c_data.Attributes.Find(x => x.Name.Equals("userName", StringComparison.OrdinalIgnoreCase));
                            if (ia != null && !string.IsNullOrEmpty(ia.Value))
                            {
                                IIsConfigAttribute pass_attr = c_data.Attributes.Find(x => x.Name.Equals("password", StringComparison.OrdinalIgnoreCase));
                                if (pass_attr != null)
                                {
                                    // users must not be null once a node carries both a userName
                                    // and a password. The first migrated user whose name matches,
                                    // ignoring case, wins. The password attribute object is
                                    // overwritten in place, so the caller's node list holds the
                                    // new password afterwards.
                                    MigrateUserItem mui = users.Find(x => x.Username.Equals(ia.Value, StringComparison.OrdinalIgnoreCase));
                                    if (mui != null)
                                    {
                                        pass_attr.Value = mui.Password;
                                    }
                                }
                            }
                            foreach (IIsConfigAttribute a in c_data.Attributes)
                            {
                                string attrTypeof = ce.Attributes[a.Name].Schema.Type;
                                // Passwords are masked in the log text only; the real value is
                                // still written.
                                string log_value = a.Name.Equals("password", StringComparison.OrdinalIgnoreCase) ? "***" : a.Value;
                                attr_vals += " ` " + a.Name + "=" + log_value + ", " + attrTypeof;
                                switch (attrTypeof)
                                {
                                    case "int":
                                    case "uint":
                                    case "short":
                                    case "ushort":
                                        ce.Attributes[a.Name].Value = Convert.ToInt32(a.Value);
                                        break;
                                    case "ulong":
                                    case "long":
                                    case "int64":
                                        ce.Attributes[a.Name].Value = Convert.ToInt64(a.Value);
                                        break;
                                    case "bool":
                                        ce.Attributes[a.Name].Value = Convert.ToBoolean(a.Value);
                                        break;
                                    case "timeSpan":
                                        ce.Attributes[a.Name].Value = TimeSpan.Parse(a.Value);
                                        break;
                                    default:
                                        ce.Attributes[a.Name].Value = a.Value;
                                        break;
                                }
                            }
                        }
                        // As in create_update_host_info, only newly created elements are added.
                        // Edited children need no Add.
                        if (ce_coll != null)
                        {
                            ce_coll.Add(ce);
                        }
                    }
                    mngr.CommitChanges();
                }
                sro.State = StateResultConst.S;
                // attr_vals joins every node's attributes with passwords masked, so the success
                // message lists all values that were written.
                sro.Message = "Defaults IIS host - updated or created. " + attr_vals;
            }
            catch (Exception EE)
            {
                sro.Message = "EXP. Defaults IIS host - " + EE.ToString() + "[" + attr_vals + "]";
                sro.State = StateResultConst.ST_ERROR;
                sro.Result = EE;
                sro.TypeResult = EE.GetType();
            }
            return sro;
        }

        /// <summary>
        /// Builds the WMI object path for the anonymousAuthentication section at a location. Any
        /// other schema path yields "".
        /// </summary>
        public static string wmi_get_manage_path(string loc, string xml_path_schema)
        {
            string result = "";
            // Only the last path segment decides the WMI class, so any path ending in
            // anonymousAuthentication, at whatever depth, maps to the same object path.
            string item = get_last_item_xml_path(xml_path_schema);
            if (item.Equals("anonymousAuthentication", StringComparison.OrdinalIgnoreCase))
            {
                // AnonymousAuthenticationSection.Path='MACHINE/WEBROOT/APPHOST',Location='Default Web Site/VD1/app3/vd51'
                result = "AnonymousAuthenticationSection.Path='MACHINE/WEBROOT/APPHOST',Location='" + loc + "'";
            }
            return result;
        }
        /// <summary>
        /// Sends only nodes that carry a password attribute, one SetAttrByLocation call each over
        /// the WebAdministration namespace on the remote server. The state is ST_DONE even when
        /// individual child results failed; inspect ChildSRO.
        /// </summary>
        public static StateResultObject create_remote_meta_info_location_passwords(
            string loc_name,
            List<IIsConfigNodeData> data,
            Configuration config_iis_host,
            Configuration config_iis_site,
            ConnectToUserInfo ctui)
        {
            StateResultObject sro = new StateResultObject(StateResultConst.ST_INFO, "");
            sro.State = StateResultConst.ST_ERROR;
            sro.ItemDescription = SysAppInfo.GetMethodName();
            sro.Message = "Empty input parameters.";
            string old_explname = "";
            string attr_vals = "";
            // A missing location, node list or host configuration returns ST_ERROR at once, with
            // one reason appended to the message for each missing input.
            if (string.IsNullOrEmpty(loc_name) || data == null || config_iis_host == null)
            {
                string msg = string.IsNullOrEmpty(loc_name) ? "None location. " : "";
                msg += data == null ? "ConfigNodeData list is empty. " : "";
                msg += config_iis_host == null ? "Config IIS host it empty. " : "";
                sro.Message += msg;
                return sro;
            }
            string explname = "";
            try
            {
                // The WMI connection uses ctui's server, user name and password and is opened on
                // the root\WebAdministration namespace before any node is sent.
                WMI wmi_serv = new WMI(ctui.Srv, ctui.Usr, ctui.Pwd);
                wmi_serv.Connect("\\root\\WebAdministration");
                List<IIsConfigNodeData> l_data = new List<IIsConfigNodeData>();
                // Case-insensitive filter: only nodes with an attribute named password are sent.
                // The others are left to create_meta_info_location.
                foreach (IIsConfigNodeData idata in data)
                {
                    if (idata.Attributes.Find(x => x.Name.Equals("password", StringComparison.OrdinalIgnoreCase)) != null)
                    {
                        l_data.Add(idata);
                    }
                }
                StateResultObject _sro = null;
                foreach (IIsConfigNodeData id in l_data)
                {
                    // Nodes whose path does not end in anonymousAuthentication get an empty object
                    // path, and it is still passed to SetAttrByLocation. Their outcome shows only
                    // in the child result.
                    explname = wmi_get_manage_path(loc_name, id.IisSchemaPath);
                    _sro = wmi_serv.SetAttrByLocation(explname, id);
                    sro.ChildSRO.Add(_sro);
                }
                // The message names only the last object path built, since explname is overwritten
                // on each pass.
                sro.State = StateResultConst.ST_DONE;
                sro.Message = "REMOTE WMI. Added. Location: " + loc_name + "[ " + explname + "] . Metainfo: " + attr_vals;
            }
            catch (Exception EE)
            {
                sro.Message = "REMOTE WMI_EXP. Error: <" + loc_name + "," + old_explname + "," + explname + ">, a: " + attr_vals + ", msg: " + EE.ToString();
                sro.State = StateResultConst.ST_ERROR;
                sro.Result = EE;
                sro.TypeResult = EE.GetType();
            }
            return sro;
        }

        /// <summary>
        /// Applies one location's nodes to the host or site Configuration objects that the caller
        /// supplies, without committing. UpdateSite commits them later through its own manager. A
        /// thrown exception stops the remaining nodes and returns ST_ERROR. Otherwise the state is
        /// ST_DONE, and problems such as missing sections appear only in the message.
        /// </summary>
        public static StateResultObject create_meta_info_location(
            string loc_name,
            List<IIsConfigNodeData> data,
            Configuration config_iis_host,
            Configuration config_iis_site,
            ConnectToUserInfo ctui)
        {
            StateResultObject sro = new StateResultObject(StateResultConst.ST_INFO, "");
            sro.State = StateResultConst.ST_ERROR;
            sro.ItemDescription = SysAppInfo.GetMethodName();
            sro.Message = "Empty input parameters.";
            // The same input guard as the remote password method: each missing input adds its own
            // reason to the ST_ERROR message.
            if (string.IsNullOrEmpty(loc_name) || data == null || config_iis_host == null)
            {
                string msg = string.IsNullOrEmpty(loc_name)? "None location. " : "";
                msg += data == null ? "ConfigNodeData list is empty. " : "";
                msg += config_iis_host == null ? "Config IIS host it empty. " : "";
                sro.Message += msg;
                return sro;
            }
            string xml_path_schema = "";
            string xml_path_clear = "";
            string attr_vals = "";
            try
            {
                foreach (IIsConfigNodeData c_data in data)
                {
                    // A non-null attribute returned for "password" marks the node as carrying a
                    // password, which is the only test for the remote skip below.
                    IIsConfigAttribute pass_attr = MainLib.GetAttrFromNode("password", c_data);
                    // Nodes holding a password are skipped for remote targets;
                    // create_remote_meta_info_location_passwords sets those values over WMI
                    // instead.
                    if (pass_attr != null && ctui.IsRemote)
                    {
                        continue;
                    }
                    xml_path_schema = c_data.IisSchemaPath;
                    xml_path_clear = clear_xml_path(xml_path_schema);
                    // Nodes with an empty schema path are passed over without a message.
                    if (!string.IsNullOrEmpty(xml_path_schema))
                    {
                        // The raw schema path goes to is_section, which cleans it itself, while
                        // xml_path_clear is kept for the exact comparison further on.
                        string section_path = is_section(xml_path_schema);
                        if (!string.IsNullOrEmpty(section_path))
                        {
                            // loc_name may carry "/t"-separated "name=value" pairs after the
                            // location path. They are split off, and the location name is cut back
                            // to the part before the first " /t". For example, "Site/app
                            // /tenabled=true" gives location "Site/app" plus attribute
                            // enabled=true. loc_name is reassigned, so only the first node that
                            // reaches this point is parsed. The pairs are appended to that node's
                            // attribute list, which changes the caller's data.
                            int idx_lp = loc_name.IndexOf(" /t");
                            if (idx_lp > 0)
                            {
                                string str_loc_params = loc_name.Substring(idx_lp).Trim();
                                loc_name = loc_name.Substring(0, idx_lp).Trim();
                                string[] arr_loc_params = str_loc_params.Split(new string[] { "/t" }, StringSplitOptions.RemoveEmptyEntries);
                                foreach (string s in arr_loc_params)
                                {
                                    if (!string.IsNullOrEmpty(s.Trim()))
                                    {
                                        string[] prm_val = s.Trim().Split(new char[] { '=' });
                                        // Only the first "=" split is used. In "a=b=c" the value
                                        // becomes "b", and any text after a second "=" is lost.
                                        if (prm_val.Length >= 2)
                                        {
                                            c_data.Attributes.Add(new IIsConfigAttribute()
                                            {
                                                Name = prm_val[0].Trim(),
                                                Value = prm_val[1].Trim()
                                            });
                                        }
                                    }
                                }
                            }

                            // NODE_CFG_IIS nodes go to the host configuration; every other type
                            // goes to the site configuration.
                            Configuration cfg = c_data.ConfigType == IIsConfigNodeData.NODE_CFG_IIS ? config_iis_host : config_iis_site;
                            // GetSection with a location path reads or creates the section under
                            // that location tag, so the values apply only at the location and
                            // below it.
                            ConfigurationSection section = cfg.GetSection(section_path, loc_name);
                            if (section != null)
                            {
                                // When the cleaned path is exactly the section, attributes are set
                                // on the section itself. Otherwise the remaining path is walked
                                // below the section.
                                if (section_path.Equals(xml_path_clear))
                                {
                                    foreach (IIsConfigAttribute a in c_data.Attributes)
                                    {
                                        section.Attributes[a.Name].Value = set_iis_cfg_attr(section.Attributes[a.Name].Schema.Type, a);
                                    }
                                    attr_vals = attr_vals + " Attrs: " + c_data.DebugAttributesToString();
                                }
                                else
                                {
                                    // The +1 skips the slash after the section name. The remainder
                                    // is split with empty segments removed.
                                    string change_xpath = xml_path_clear.Substring(section_path.Length + 1);
                                    List<string> l_change_xpath_items = split_xml_path(change_xpath);
                                    ConfigurationElement ce = null;
                                    ConfigurationElementCollection ce_coll = null;
                                    foreach (string s in l_change_xpath_items)
                                    {
                                        // Verbs such as "add" create a new collection element.
                                        // Only the first verb on the path creates one, because
                                        // ce_coll is non-null after it. Plain names step into
                                        // child elements. ARR_IIS_VERBS.Contains is case-sensitive
                                        // here, unlike the helpers above.
                                        if (ARR_IIS_VERBS.Contains(s))
                                        {
                                            if (ce_coll == null && ce == null)
                                            {
                                                ce_coll = section.GetCollection();
                                                ce = ce_coll.CreateElement(s);
                                            }
                                            if (ce_coll == null && ce != null)
                                            {
                                                ce_coll = ce.GetCollection();
                                                ce = ce_coll.CreateElement(s);
                                            }
                                        }
                                        else
                                        {
                                            // The first plain segment is looked up on the section
                                            // and later ones on the current element. This walk has
                                            // no child-of-collection-entry step, so an element
                                            // name after a verb is looked up on the newly created
                                            // entry.
                                            ce = ce == null ? section.GetChildElement(s) : ce.GetChildElement(s);
                                        }
                                    }
                                    // Attributes go onto whatever element the walk ended at: a new
                                    // collection entry when a verb was seen, or an existing child
                                    // otherwise. An unknown attribute name throws and ends the
                                    // whole location.
                                    foreach (IIsConfigAttribute a in c_data.Attributes)
                                    {
                                        ce.Attributes[a.Name].Value = set_iis_cfg_attr(ce.Attributes[a.Name].Schema.Type, a);
                                    }
                                    attr_vals = attr_vals + " Attrs: " + c_data.DebugAttributesToString();
                                    if (ce_coll != null && ce != null)
                                    {
                                        // The element is added only when no entry with the same
                                        // schema name and identical attribute values is already
                                        // present. A duplicate is reported as "none" in the log
                                        // text.
                                        if (!item_exist_in_collection(ce_coll, ce))
                                        {
                                            ce_coll.Add(ce);
                                        }
                                        else
                                        {
                                            attr_vals = "none";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                attr_vals = attr_vals + "Location: " + loc_name + ". Section: " + section_path + ". Not found.";
                            }
                        }
                        else
                        {
                            // A node whose path is just "location" is the location container
                            // itself and is skipped quietly. Any other path without a known
                            // section is recorded as out of range.
                            if (!xml_path_schema.Equals(IIS_VERB_LOCATION, StringComparison.OrdinalIgnoreCase))
                            {
                                attr_vals = attr_vals + "Location: " + loc_name + ". Out range in config: " + xml_path_schema;
                            }
                        }
                    }
                }
                // ST_DONE is set even when some sections were not found or entries were
                // duplicates; the message holds those details.
                sro.State = StateResultConst.ST_DONE;
                sro.Message = "Added. Location: " + loc_name + ". Metainfo: " + attr_vals;
            }
            catch (Exception EE)
            {
                sro.Message = "EXP. Error: <" + loc_name + "," + xml_path_schema + ">, a: " + attr_vals + ", msg: " + EE.ToString();
                sro.State = StateResultConst.ST_ERROR;
                sro.Result = EE;
                sro.TypeResult = EE.GetType();
            }
            return sro;
        }

        /// <summary>
        /// Returns true as soon as any collection entry has the same schema name, the same
        /// attribute count and equal string values for every attribute. A null value on the new
        /// element counts as "". An empty collection yields false.
        /// </summary>
        public static bool item_exist_in_collection(ConfigurationElementCollection coll, ConfigurationElement e)
        {
            bool ret = false;
            foreach (ConfigurationElement i in coll)
            {
                // Schema names are compared case-sensitively, so only entries of the same element
                // kind, such as add versus remove, are compared at all.
                if (i.Schema.Name.Equals(e.Schema.Name))
                {
                    if (i.Attributes.Count == e.Attributes.Count)
                    {
                        ret = true;
                        foreach (ConfigurationAttribute i_attr in i.Attributes)
                        {
                            // The existing entry drives the loop. For each of its attributes, the
                            // same name is looked up on the new element and compared by string
                            // value.
                            var e_attr = e.Attributes[i_attr.Name];
                            ret = ret && e_attr != null;
                            if (e_attr != null)
                            {
                                string v = (e_attr.Value == null)? "" : e_attr.Value.ToString();
                                ret = ret && v.Equals(i_attr.Value.ToString());
                            }
                        }
                        // Finding one matching entry ends the search. Otherwise ret is reset on
                        // the next entry, so the value after the loop reflects only the last entry
                        // checked.
                        if (ret) return ret;
                    }
                    else
                    {
                        ret = false;
                    }
                }
                else
                {
                    ret = false;
                }
            }
            return ret;
        }

        /// <summary>
        /// Sets attributes from non-local nodes onto item or onto a child reached by each node's
        /// path. Verb paths add new elements, as described in get_child_element_by_path. Nodes
        /// whose path has no "/" apply to item itself. The "name" attribute is skipped so an
        /// element's key is never renamed. A run that applied attributes returns ST_DONE, one that
        /// applied none NOCHANGE; only ST_ERROR signals failure.
        /// </summary>
        public static StateResultObject create_meta_info_iis(ConfigurationElement item, List<IIsConfigNodeData> data)
        {
            StateResultObject sro = new StateResultObject(StateResultConst.ST_INFO, "");
            // The result starts as NOCHANGE and becomes ST_DONE only when at least one node's
            // attributes were written.
            sro.State = StateResultConst.NOCHANGE;
            sro.ItemDescription = SysAppInfo.GetMethodName();
            sro.Message = "Not changed.";
            string xml_path_schema = "";
            string attr_vals = "";
            string attTypeof = "";
            bool changed = false;
            try
            {
                foreach (IIsConfigNodeData c_data in data)
                {
                    // Local-type nodes belong to web.config and are applied by
                    // UpdateSiteWebConfig, so this host-side pass ignores them.
                    if (c_data.ConfigType == IIsConfigNodeData.NODE_CFG_LOCAL) continue;
                    ConfigurationElement ce = null;
                    xml_path_schema = clear_xml_path(c_data.IisSchemaPath);
                    // A bare "add" path clears to "", so it is restored here. That path then
                    // applies its attributes to item directly through the no-slash rule below.
                    if (c_data.IisSchemaPath.Equals(IIS_VERB_ADD, StringComparison.OrdinalIgnoreCase))
                    {
                        xml_path_schema = IIS_VERB_ADD;
                    }
                    if (!string.IsNullOrEmpty(xml_path_schema))
                    {
                        if (!xml_path_schema.Equals(IIS_VERB_ADD, StringComparison.OrdinalIgnoreCase))
                        {
                            // For NODE_CFG_IIS nodes with a trailing adding verb, this call
                            // already creates the element, sets its attributes and adds it to the
                            // collection. The loop below then writes the same values again.
                            ce = get_child_element_by_path(item, xml_path_schema, c_data.ConfigType, c_data.Attributes);
                        }
                        if (c_data.Attributes.Count > 0)
                        {
                            // Any path without a slash, not only "add", has its attributes set on
                            // item itself. For a single-segment path such as "processModel", this
                            // replaces the child element the walk returned with item.
                            if (c_data.IisSchemaPath.IndexOf('/') == -1)
                            {
                                ce = item;
                            }
                            if (ce != null)
                            {
                                foreach (IIsConfigAttribute a in c_data.Attributes) {
                                    if (a.Name.Equals("name", StringComparison.OrdinalIgnoreCase)) continue;
                                    attTypeof = ce.Attributes[a.Name].Schema.Type;
                                    string log_value = a.Name.Equals("password", StringComparison.OrdinalIgnoreCase) ? "***" : a.Value;
                                    // attr_vals is overwritten per attribute, so an error message
                                    // names the attribute that was being written when the
                                    // exception occurred.
                                    attr_vals = a.Name + "=" + log_value + ", " + attTypeof;
                                    switch (attTypeof)
                                    {
                                        case "int":
                                        case "uint":
                                        case "short":
                                        case "ushort":
                                            ce.Attributes[a.Name].Value = Convert.ToInt32(a.Value);
                                            break;
                                        case "ulong":
                                        case "long":
                                        case "int64":
                                            ce.Attributes[a.Name].Value = Convert.ToInt64(a.Value);
                                            break;
                                        case "bool":
                                            ce.Attributes[a.Name].Value = Convert.ToBoolean(a.Value);
                                            break;
                                        case "timeSpan":
                                            ce.Attributes[a.Name].Value = TimeSpan.Parse(a.Value);
                                            break;
                                        default:
                                            ce.Attributes[a.Name].Value = a.Value;
                                            break;
                                    }
                                }
                                // One S child result is recorded for each node whose attributes
                                // reached an element, carrying that node's attribute text.
                                sro.ChildSRO.Add(new StateResultObject(StateResultConst.S, "Attr: " + c_data.DebugAttributesToString(), null, "meta-attr"));
                                changed = true;
                            }
                        }
                    }
                }
                if (changed)
                {
                    sro.State = StateResultConst.ST_DONE;
                    // The message names item's schema name unless the last node processed had an
                    // empty cleaned path, in which case it says "none".
                    sro.Message = "Metainfo has been created: " + (string.IsNullOrEmpty(xml_path_schema) ? "none" : item.Schema.Name);
                }
            }
            catch (Exception EE)
            {
                sro.Message = "EXP. Error: " + xml_path_schema + ", a: " + attr_vals + ", msg: " + EE.ToString();
                sro.State = StateResultConst.ST_ERROR;
                sro.Result = EE;
                sro.TypeResult = EE.GetType();
            }
            return sro;
        }

        /// <summary>
        /// Inserts a pool element at the head of the collection, re-reads it through
        /// ApplicationPools to confirm it is visible, applies its config data and commits. A name
        /// that already exists is not checked for beforehand, so the add fails and the exception is
        /// returned.
        /// </summary>
        public static StateResultObject CreatePool(IIsConfigPool pool, ConnectToUserInfo ctui, int timeout = 1000)
        {
            StateResultObject sro = new StateResultObject(StateResultConst.ST_INFO, "");
            sro.State = StateResultConst.ST_ERROR;
            sro.ItemDescription = SysAppInfo.GetMethodName();
            // The pool's name, ASP.NET version and identity are joined once for use in the
            // messages.
            string attr_vals = pool.PoolName + "," + pool.VerAspNet + "," + pool.Identity;
            try
            {
                using (ServerManager mngr = get_valid_server_manager(ctui))
                {
                    Configuration cfg = mngr.GetApplicationHostConfiguration();
                    ConfigurationSection section = cfg.GetSection("system.applicationHost/applicationPools");
                    ConfigurationElementCollection coll = section.GetCollection();
                    // The element kind for a pool entry is "add", and only its name is set before
                    // the config nodes fill in everything else.
                    ConfigurationElement ce = coll.CreateElement(IIS_VERB_ADD);
                    ce["name"] = pool.PoolName;
                    // AddAt(0) places the new pool first in the applicationPools collection rather
                    // than at the end.
                    coll.AddAt(0, ce);
                    // ApplicationPools is read through the same manager that holds the uncommitted
                    // addition. A null result returns the initial ST_ERROR without committing
                    // anything.
                    ApplicationPool p = mngr.ApplicationPools[pool.PoolName];
                    if (p == null)
                    {
                        sro.Message = "Pool search after add: null [" + pool.PoolName + "]";
                        return sro;
                    }
                    // The result is replaced by create_meta_info_iis's own result, so its children
                    // and item description are carried forward. Its NOCHANGE or ST_DONE state is
                    // overwritten with ST_DONE after the commit.
                    sro = create_meta_info_iis(ce, pool.ConfigData);
                    if (sro.State == StateResultConst.ST_ERROR)
                    {
                        return sro;
                    }
                    // check_appconfig only sleeps and always returns true, so the commit happens
                    // after a fixed delay.
                    if (check_appconfig(timeout))
                    {
                        mngr.CommitChanges();
                    }
                }
                sro.State = StateResultConst.ST_DONE;
                sro.Message = "Pool has been created [" + attr_vals + "]";
                return sro;
            }
            catch (Exception EE)
            {
                // The catch keeps the attribute summary so the failing pool can be identified from
                // the message alone.
                sro.Message = "EXP. Error on create pool [" + attr_vals + "]. Msg: " + EE.ToString();
                sro.Result = EE;
                sro.TypeResult = EE.GetType();
                sro.State = StateResultConst.ST_ERROR;
            }
            return sro;
        }

        /// <summary>
        /// Updates only an existing pool, matched by name case-insensitively. A missing pool leaves
        /// the NOCHANGE result untouched.
        /// </summary>
        public static StateResultObject UpdatePool(IIsConfigPool pool, ConnectToUserInfo ctui, int timeout = 1000)
        {
            StateResultObject sro = new StateResultObject(StateResultConst.ST_INFO, "");
            sro.State = StateResultConst.NOCHANGE;
            sro.ItemDescription = SysAppInfo.GetMethodName();
            string attr_vals = pool.PoolName + "," + pool.VerAspNet + "," + pool.Identity;
            try
            {
                using (ServerManager mngr = get_valid_server_manager(ctui))
                {
                    Configuration cfg = mngr.GetApplicationHostConfiguration();
                    ConfigurationSection section = cfg.GetSection("system.applicationHost/applicationPools");
                    ConfigurationElementCollection coll = section.GetCollection();
                    // The pool is matched by its name attribute on "add" entries, ignoring case. A
                    // missing pool falls through with nothing committed.
                    ConfigurationElement ce = find_element(coll, IIS_VERB_ADD, "name", pool.PoolName);
                    if (ce != null)
                    {
                        sro = create_meta_info_iis(ce, pool.ConfigData);
                        if (sro.State == StateResultConst.ST_ERROR)
                        {
                            return sro;
                        }
                        if (check_appconfig(timeout))
                        {
                            mngr.CommitChanges();
                        }
                        // A successful update reports S, which differs from the ST_DONE that
                        // CreatePool reports, so callers that compare states must accept both.
                        sro.State = StateResultConst.S;
                        sro.Message = "Pool has been updated [" + attr_vals + "]";
                    }
                }
            }
            catch (Exception EE)
            {
                sro.Message = "EXP. Error on update pool [" + attr_vals + "]. Msg: " + EE.ToString();
                sro.Result = EE;
                sro.TypeResult = EE.GetType();
                sro.State = StateResultConst.ST_ERROR;
            }
            return sro;
        }

        /// <summary>
        /// Scans every pool and matches the name case-insensitively. A match returns ST_FOUND with
        /// the ApplicationPool object in Result, a miss returns F, and an exception returns
        /// ST_ERROR with only the exception message. The manager that produced the returned object
        /// is disposed before the method returns.
        /// </summary>
        public static StateResultObject FindPool(string name, ConnectToUserInfo ctui)
        {
            StateResultObject sro = new StateResultObject(StateResultConst.ST_INFO, "");
            sro.State = StateResultConst.F;
            sro.ItemDescription = SysAppInfo.GetMethodName();
            sro.Message = "Pool not found. Name: " + name;
            try
            {
                using (ServerManager mngr = get_valid_server_manager(ctui))
                {
                    foreach (ApplicationPool ap in mngr.ApplicationPools)
                    {
                        if (ap.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                        {
                            sro.State = StateResultConst.ST_FOUND;
                            sro.Result = ap;
                            sro.Message = "Pool found. Name: " + name;
                            break;
                        }
                    }
                }
            }
            catch (Exception EE)
            {
                sro.State = StateResultConst.ST_ERROR;
                sro.Message = EE.Message;
                sro.Result = EE;
            }
            return sro;
        }

        /// <summary>
        /// Looks the site up through the Sites indexer, which yields null when no site has that
        /// name. The state is ST_FOUND with the Site in Result, F when absent, and ST_ERROR on an
        /// exception. As in FindPool, the manager is disposed before return.
        /// </summary>
        public static StateResultObject FindSite(string name, ConnectToUserInfo ctui)
        {
            StateResultObject sro = new StateResultObject(StateResultConst.ST_INFO, "");
            sro.State = StateResultConst.F;
            sro.ItemDescription = SysAppInfo.GetMethodName();
            sro.Message = "Site not found. Name: " + name;
            try
            {
                using (ServerManager mngr = get_valid_server_manager(ctui))
                {
                    Site s = mngr.Sites[name];
                    if (s != null)
                    {
                        sro.State = StateResultConst.ST_FOUND;
                        sro.Result = s;
                        sro.Message = "Site found. Name: " + name;
                    }
                }
            }
            catch (Exception EE)
            {
                sro.State = StateResultConst.ST_ERROR;
                sro.Message = EE.Message;
                sro.Result = EE;
            }
            return sro;
        }

        /// <summary>
        /// Returns id_site when it is free. Otherwise it returns the first free id among id_site+1
        /// to id_site+999. If all of those are taken, id_site is returned unchanged and the later
        /// add will collide. For example, with 5 and 6 in use, 5 becomes 7.
        /// </summary>
        public static long GetFreeSiteID(long id_site, ConnectToUserInfo ctui)
        {
            long ret = id_site;
            List<long> siteList = new List<long>();
            // A separate manager is opened only to read the current site ids. Any connection
            // failure propagates to the caller, which in CreateSite is its catch block.
            using (ServerManager mngr = get_valid_server_manager(ctui))
            {
                foreach (Site s in mngr.Sites)
                {
                    siteList.Add(s.Id);
                }
            }
            if (siteList.Contains(id_site))
            {
                // Candidates run from id_site+1 up to id_site+999, and the first id not in use
                // wins.
                for (long j = 1; j < 1000; j++)
                {
                    long nextID = id_site + j;
                    if (!siteList.Contains(nextID))
                    {
                        ret = nextID;
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds the whole site element, including bindings, applications and their virtual
        /// directories, before adding it and committing once. sslFlags must parse as Int32 or the
        /// site is not created.
        /// </summary>
        public static StateResultObject CreateSite(IIsConfigSite site, ConnectToUserInfo ctui, int timeout = 1000)
        {
            StateResultObject sro = new StateResultObject(StateResultConst.ST_INFO, "");
            sro.State = StateResultConst.ST_ERROR;
            sro.ItemDescription = SysAppInfo.GetMethodName();
            string attr_vals = site.SiteName + "," + site.Pool + "," + site.VerAspNet;
            try
            {
                using (ServerManager mngr = get_valid_server_manager(ctui))
                {
                    Configuration cfg = mngr.GetApplicationHostConfiguration();
                    ConfigurationSection section = cfg.GetSection("system.applicationHost/sites");
                    ConfigurationElementCollection coll = section.GetCollection();
                    // The new site element is built entirely in memory and joins the sites
                    // collection only after its bindings and applications are attached.
                    ConfigurationElement ce = coll.CreateElement("site");
                    ce["name"] = site.SiteName;
                    // The id comes from GetFreeSiteID, so a migrated site whose id is already
                    // taken receives the next free one, and its id on the target may differ from
                    // the source.
                    ce["id"] = GetFreeSiteID(Convert.ToInt64(site.ID), ctui);
                    // serverAutoStart is true only when the source state is I_STARTED. Any other
                    // state creates the site without auto-start.
                    ce["serverAutoStart"] = site.State == IIS_STATE.I_STARTED ? true : false;
                    if (site.Headers.Count > 0)
                    {
                        ConfigurationElementCollection coll_bind = ce.GetCollection("bindings");
                        foreach (BindingHeader bh in site.Headers)
                        {
                            ConfigurationElement cce = coll_bind.CreateElement(IIS_VERB_BINDING);
                            cce["protocol"] = bh.Protocol;
                            // The binding string is built as IP:Port:Header. For example, IP "*",
                            // port "80" and an empty header give "*:80:", which matches all
                            // addresses on port 80 with no host name.
                            string head = bh.IP + ":" + bh.Port + ":" + bh.Header;
                            cce["bindingInformation"] = head;

                            if (!string.IsNullOrEmpty(bh.SSLFlags))
                            {
                                // Int32.Parse throws on non-numeric text, and that exception
                                // aborts the whole site creation.
                                cce["sslFlags"] = Int32.Parse(bh.SSLFlags);
                            }
                            coll_bind.Add(cce);
                        }
                    }
                    if (site.Applications.Count > 0)
                    {
                        // The site element's default collection holds its applications, so
                        // application elements are created there.
                        ConfigurationElementCollection coll_app = ce.GetCollection();
                        foreach (IIsSiteApplication app in site.Applications)
                        {
                            ConfigurationElement ce_app = coll_app.CreateElement(IIS_VERB_APP);
                            ce_app["path"] = app.Path;
                            // The root application takes the defaults pool when
                            // UsePoolFromApplicationDefaults is set and otherwise the site pool.
                            // Other applications use their own pool. Any empty result falls back
                            // to the defaults pool.
                            string pool_name = app.Path.Equals("/") ?
                                site.UsePoolFromApplicationDefaults ? site.PoolFromApplicationDefaults : site.Pool :
                                app.Pool;
                            if (string.IsNullOrEmpty(pool_name))
                            {
                                pool_name = site.PoolFromApplicationDefaults;
                            }
                            ce_app["applicationPool"] = pool_name;
                            // Each application's default collection holds its virtual directories.
                            ConfigurationElementCollection coll_ce = ce_app.GetCollection();
                            ConfigurationElement ce_vd = coll_ce.CreateElement("virtualDirectory");
                            // Every application gets a root virtual directory at "/" from its own
                            // physical path before the extra ones are added. A listed directory
                            // with path "/" would therefore duplicate it.
                            ce_vd["path"] = "/";
                            ce_vd["physicalPath"] = app.PhysicalPath;
                            coll_ce.Add(ce_vd);
                            if (app.VirtualDir.Count > 0)
                            {
                                foreach (IIsSiteVirtualDirectory vd in app.VirtualDir)
                                {
                                    ce_vd = coll_ce.CreateElement("virtualDirectory");
                                    ce_vd["path"] = vd.Path;
                                    ce_vd["physicalPath"] = vd.PhysicalPath;
                                    coll_ce.Add(ce_vd);
                                }
                            }
                            coll_app.Add(ce_app);
                        }
                    }
                    // Only now is the finished site appended to the sites collection, so a failure
                    // while building it leaves the configuration untouched.
                    coll.Add(ce);
                    if (check_appconfig(timeout))
                    {
                        mngr.CommitChanges();
                    }
                }
                sro.State = StateResultConst.ST_DONE;
                sro.Message = "Site has been created [" + attr_vals + "]";
                return sro;
            }
            catch (Exception EE)
            {
                // The state stays ST_ERROR from initialisation, since the catch sets only the
                // message and the exception.
                sro.Message = "EXP. Error on create site [" + attr_vals + "]. Msg: " + EE.ToString();
                sro.Result = EE;
                sro.TypeResult = EE.GetType();
            }
            return sro;
        }

        /// <summary>
        /// Brings an existing site in line with the migrated data. It patches bindings, adds
        /// missing applications and virtual directories, applies their config data and locations,
        /// site config nodes, virtual directory credentials and anonymous authentication, then
        /// commits once. For remote targets, password-bearing locations go over WMI after that
        /// commit. Each step adds a child result, and the top-level state is S, F when the site is
        /// missing, or ST_ERROR.
        /// </summary>
        public static StateResultObject UpdateSite(IIsConfigSite site, ConnectToUserInfo ctui, out long countApps, out long countVDirs,
            long InfoCountApps = 0L, long InfoCountVDir = 0L, int timeout = 1000)
        {
            StateResultObject sro = new StateResultObject(StateResultConst.ST_INFO, "");
            sro.State = StateResultConst.NOCHANGE;
            sro.ItemDescription = SysAppInfo.GetMethodName();
            string attr_vals = site.SiteName + "," + site.Pool + "," + site.VerAspNet;
            // These counters are int, while the caps and out parameters are long. Only the caps
            // limit them.
            int cntApp = 0;
            int cntVDir = 0;
            // The application and virtual directory loops are capped at the reported counts plus
            // two. Items beyond the cap are skipped silently, and the counts actually processed
            // are returned through countApps and countVDirs.
            long maxCountApp = InfoCountApps + 2;
            long maxCountVDir = InfoCountVDir + 2;
            string pop_php = "";
            StateResultObject sro_child = null;
            try
            {
                ServerManager mngr = null;
                // The ServerManager assigned here is the one the using block disposes. The remote
                // branch below replaces mngr with a fresh manager after the first commit, and the
                // using declaration after that branch disposes the second instance.
                using (ServerManager SMS = mngr = get_valid_server_manager(ctui))
                {
                    Configuration cfg = mngr.GetApplicationHostConfiguration();
                    Configuration cfg_site = null;
                    // A null site ends up in the F branch below, with no change made.
                    Site s = mngr.Sites[site.SiteName];
                    if (ctui.IsRemote && s != null)
                    {
                        // For a remote server, the root virtual directory's physical path is
                        // temporarily rewritten through RemoteIO.ReplaceWindowsDisk and committed.
                        // A fresh manager, configuration and site are then loaded so later edits
                        // work on the committed state. The original path is kept in pop_php and
                        // written back just before the final commit.
                        pop_php = s.Applications["/"].VirtualDirectories["/"].PhysicalPath;
                        s.Applications["/"].VirtualDirectories["/"].PhysicalPath = RemoteIO.ReplaceWindowsDisk(pop_php, ctui.Srv);
                        mngr.CommitChanges();
                        // Reload after commit. Objects from the previous manager must not be mixed
                        // with the new one, so cfg and s are re-read from it.
                        mngr = get_valid_server_manager(ctui);
                        cfg = mngr.GetApplicationHostConfiguration();
                        s = mngr.Sites[site.SiteName];
                    }
                    using ServerManager replaced = (mngr != SMS) ? mngr : null;
                    // The per-site web configuration is taken from the manager that is current
                    // after the remote swap. Location and site-level edits below write to either
                    // this configuration or cfg, depending on each node's ConfigType.
                    cfg_site = mngr.GetWebConfiguration(site.SiteName);
                    if (s != null)
                    {
                        // First pass: bindings that already match on protocol and "IP:Port:Header"
                        // get their certificate hash, store name and SSL flags. New bindings are
                        // added only in the second pass.
                        foreach (BindingHeader head in site.Headers)
                        {
                            // Bindings are scanned by index. A site may hold several bindings with
                            // the same protocol, and each one that matches is updated.
                            for (int i = 0; i < s.Bindings.Count; i++)
                            {
                                Binding ss = s.Bindings[i];
                                if (ss.Protocol.Equals(head.Protocol, StringComparison.OrdinalIgnoreCase))
                                {
                                    if (ss.BindingInformation.Equals(head.IP + ":" + head.Port + ":" + head.Header, StringComparison.OrdinalIgnoreCase))
                                    {
                                        if (!string.IsNullOrEmpty(head.CertHash))
                                        {
                                            // The certificate hash is set from the UTF-8 bytes of
                                            // the stored string, not from a hex decode of it.
                                            ss.CertificateHash = Encoding.UTF8.GetBytes(head.CertHash);
                                            // The certificate store name comes from the first
                                            // config node whose path contains the SSLCertHash
                                            // segment. That one store is applied to every binding
                                            // updated with a hash.
                                            IIsConfigNodeData config_node = site.ConfigData.Find(x => x.IisSchemaPath.IndexOf("\\SSLCertHash\\") > 0);
                                            if (config_node != null)
                                            {
                                                IIsConfigAttribute cert_store = config_node.Attributes.Find(x => x.Name.Equals("StoreName", StringComparison.OrdinalIgnoreCase));
                                                if (cert_store != null)
                                                {
                                                    ss.CertificateStoreName = cert_store.Value;
                                                }
                                            }
                                        }
                                        // SSL flags are written only while the binding still has
                                        // none. Only the Sni and CentralCertStore bits are carried
                                        // over from the numeric value; any other bits are dropped.
                                        if (ss.SslFlags == SslFlags.None && !string.IsNullOrEmpty(head.SSLFlags))
                                        {
                                            int flVal = Int32.Parse(head.SSLFlags);
                                            SslFlags fl = SslFlags.None;
                                            // For example, "3" sets both Sni and CentralCertStore,
                                            // while "5" keeps only Sni, because its value-4 bit is
                                            // not carried over.
                                            if (((SslFlags)flVal).HasFlag(SslFlags.Sni))
                                            {
                                                fl = SslFlags.Sni;
                                            }
                                            if (((SslFlags)flVal).HasFlag(SslFlags.CentralCertStore))
                                            {
                                                fl |= SslFlags.CentralCertStore;
                                            }
                                            ss.SslFlags = fl;
                                        }
                                    }
                                }
                            }
                        }
                        foreach (BindingHeader head in site.Headers)
                        {
                            // Missing bindings are added only for non-https protocols. An https
                            // binding is updated when it already exists but is never created here.
                            if (!head.Protocol.Equals("https", StringComparison.OrdinalIgnoreCase))
                            {
                                // For example, an http node with IP "*", port "8080" and an empty
                                // header is added as "*:8080:" with protocol http, unless a
                                // binding with that exact string already exists.
                                string newIP = head.IP + ":" + head.Port + ":" + head.Header;
                                bool isNew = true;
                                for (int i = 0; i < s.Bindings.Count; i++)
                                {
                                    Binding ss = s.Bindings[i];
                                    // A binding counts as existing when its information string
                                    // matches, whatever its protocol.
                                    if (ss.BindingInformation.Equals(newIP, StringComparison.OrdinalIgnoreCase))
                                    {
                                        isNew = false;
                                    }
                                }
                                if (isNew)
                                {
                                    s.Bindings.Add(newIP, head.Protocol);
                                }
                            }
                        }
                        foreach (IIsSiteApplication app in site.Applications)
                        {
                            // Applications past the cap are skipped silently, and cntApp counts
                            // only those processed.
                            if (cntApp < maxCountApp)
                            {
                                Microsoft.Web.Administration.Application app_add = s.Applications[app.Path];
                                // The application is created only when its path is absent.
                                // Existing applications keep their physical path, and only the
                                // pool is changed, and only when one is given.
                                if (app_add == null)
                                {
                                    // The new application's physical path becomes the path of its
                                    // root virtual directory.
                                    app_add = s.Applications.Add(app.Path, app.PhysicalPath);
                                    sro.ChildSRO.Add(new StateResultObject(StateResultConst.ST_DONE,
                                        "App [" + app.Path + "," + app.PhysicalPath + "] has been created.", null, "site-app-create"));
                                }
                                if (!string.IsNullOrEmpty(app.Pool))
                                {
                                    app_add.ApplicationPoolName = app.Pool;
                                }
                                cntApp++;
                                // The raw configuration element of the application is looked up by
                                // path so that create_meta_info_iis can apply schema-path
                                // attributes that the Application wrapper does not expose.
                                ConfigurationElementCollection app_coll = ((ConfigurationElement)s.Applications).GetCollection();
                                // The raw element is found by its path attribute, ignoring case,
                                // among application entries of the site.
                                ConfigurationElement ce_app = find_element(app_coll, IIS_VERB_APP, "path", app.Path);
                                sro_child = create_meta_info_iis(ce_app, app.ConfigData);
                                sro.ChildSRO.Add(sro_child);
                                // Application locations are written into cfg or cfg_site in
                                // memory. They are committed together with everything else at the
                                // end.
                                foreach (string path in app.Locations.Keys)
                                {
                                    sro_child = create_meta_info_location(path, app.Locations[path], cfg, cfg_site, ctui);
                                    sro.ChildSRO.Add(sro_child);
                                }
                                foreach (IIsSiteVirtualDirectory vd in app.VirtualDir)
                                {
                                    // The virtual directory counter is not reset per application,
                                    // so the cap limits the total across the whole site.
                                    if (cntVDir < maxCountVDir)
                                    {
                                        VirtualDirectory vd_add = app_add.VirtualDirectories[vd.Path];
                                        if (vd_add == null)
                                        {
                                            // A virtual directory is created only when its path is
                                            // absent. An existing one keeps its physical path.
                                            vd_add = app_add.VirtualDirectories.Add(vd.Path, vd.PhysicalPath);
                                            sro.ChildSRO.Add(new StateResultObject(StateResultConst.ST_DONE,
                                                "Vdir [" + vd.Path + "," + vd.PhysicalPath + "] has been created.", null, "site-vdir-create"));
                                        }
                                        ConfigurationElementCollection vd_coll = ce_app.GetCollection();
                                        // A virtual directory just added through the wrapper is
                                        // expected to show up in the raw collection. If it does
                                        // not, an error child result is recorded and processing
                                        // continues.
                                        ConfigurationElement ce_vd = find_element(vd_coll, "virtualDirectory", "path", vd.Path);
                                        if (ce_vd != null)
                                        {
                                            sro_child = create_meta_info_iis(ce_vd, vd.ConfigData);
                                            sro.ChildSRO.Add(sro_child);
                                        }
                                        else
                                        {
                                            sro.ChildSRO.Add(new StateResultObject(StateResultConst.ST_ERROR,
                                                "Vdir [" + vd.Path + "," + vd.PhysicalPath + "] transaction invalid.", null, "site-vdir-create"));
                                        }
                                        foreach (string path in vd.Locations.Keys)
                                        {
                                            sro_child = create_meta_info_location(path, vd.Locations[path], cfg, cfg_site, ctui);
                                            sro.ChildSRO.Add(sro_child);
                                        }
                                        cntVDir++;
                                    }
                                }
                            }
                        }
                        // Site-level locations run after all applications, using the same
                        // in-memory configurations.
                        foreach (string loc_vpath in site.Locations.Keys)
                        {
                            List<IIsConfigNodeData> data = site.Locations[loc_vpath];
                            sro_child = create_meta_info_location(loc_vpath, data, cfg, cfg_site, ctui);
                            sro.ChildSRO.Add(sro_child);
                        }
                        // Each site config node is applied separately, so one failing node gives
                        // an ST_ERROR child result while the others still run.
                        foreach (IIsConfigNodeData ndata in site.ConfigData)
                        {
                            sro_child = update_meta_info_iis_site(s, cfg, cfg_site, ndata);
                            sro.ChildSRO.Add(sro_child);
                        }
                        // Virtual directory credentials are matched against the whole site node
                        // list rather than per application.
                        sro_child = update_meta_info_vdir(s, site.ConfigData);
                        sro.ChildSRO.Add(sro_child);
                        // With UseSAP set, the anonymous user name is emptied; in IIS an empty
                        // name there means the application pool identity. Explicit credentials are
                        // written only for local targets. For remote targets, passwords are set
                        // later through WMI, after the commit.
                        if (site.AnonEnabled)
                        {
                            // The anonymous section is opened at the site's location, so it
                            // applies to the site and its contents below.
                            ConfigurationSection section = cfg.GetSection("system.webServer/security/authentication/anonymousAuthentication", site.SiteName);
                            section["enabled"] = true;
                            if (site.UseSAP)
                            {
                                section["userName"] = "";
                            }
                            else
                            {
                                if (!ctui.IsRemote)
                                {
                                    section["userName"] = site.AnonUser;
                                    section["password"] = site.AnonUserPwd;
                                }
                            }
                        }
                        if (check_appconfig(timeout))
                        {
                            // Restore the original root physical path before the final commit so
                            // the remote rewrite does not persist.
                            if (ctui.IsRemote)
                            {
                                s.Applications["/"].VirtualDirectories["/"].PhysicalPath = pop_php;
                            }
                            // One commit writes every change made through this manager, from
                            // bindings and applications to locations and anonymous settings.
                            mngr.CommitChanges();
                        }
                        // Location nodes that carry a password are pushed over WMI after the
                        // commit. The matching nodes were skipped by create_meta_info_location
                        // when the target is remote.
                        if (ctui.IsRemote)
                        {
                            foreach (string loc_vpath in site.Locations.Keys)
                            {
                                List<IIsConfigNodeData> data = site.Locations[loc_vpath];
                                // A non-null result here is what sends the location to the WMI
                                // step. Inside that step, only nodes with a password attribute are
                                // sent.
                                if (MainLib.GetAttrsFromNodes("password", data) != null)
                                {
                                    sro_child = create_remote_meta_info_location_passwords(loc_vpath, data, cfg, cfg_site, ctui);
                                    sro.ChildSRO.Add(sro_child);
                                }
                            }
                        }
                        // S is reported even when child results hold errors, so callers must walk
                        // ChildSRO to find failed parts.
                        sro.State = StateResultConst.S;
                        sro.Message = "Site has been updated: " + attr_vals;
                    }
                    else
                    {
                        sro.State = StateResultConst.F;
                        sro.Message = "Site NOT FOUND: " + attr_vals;
                    }
                }
            }
            catch (Exception EE)
            {
                sro.Message = "EXP. Error on update site [" + attr_vals + "]. Msg: " + EE.ToString();
                sro.Result = EE;
                sro.TypeResult = EE.GetType();
                sro.State = StateResultConst.ST_ERROR;
                // pop_php is non-empty only after the remote rewrite began, so the restore runs
                // only for remote updates that fail after that point.
                if (!string.IsNullOrEmpty(pop_php))
                {
                    sro.ChildSRO.Add(restore_root_physical_path(site.SiteName, pop_php, ctui));
                }
            }
            // The out counters are assigned after the try/catch, so callers get partial counts
            // even when an exception stops processing.
            countApps = cntApp;
            countVDirs = cntVDir;
            return sro;
        }

        /// <summary>
        /// Writes path back as the physical path of the site's root virtual directory and commits.
        /// A remote update that stops after committing its rewritten root path calls this.
        /// </summary>
        public static StateResultObject restore_root_physical_path(string site_name, string path, ConnectToUserInfo ctui)
        {
            StateResultObject sro = new StateResultObject(StateResultConst.ST_INFO, "");
            sro.ItemDescription = SysAppInfo.GetMethodName();
            try
            {
                using (ServerManager mngr = get_valid_server_manager(ctui))
                {
                    // A missing site makes the Sites indexer return null, and the next member
                    // access throws. The catch turns that into an ST_ERROR result.
                    mngr.Sites[site_name].Applications["/"].VirtualDirectories["/"].PhysicalPath = path;
                    mngr.CommitChanges();
                }
                sro.State = StateResultConst.ST_DONE;
                sro.Message = "Root physical path restored [" + site_name + "," + path + "]";
            }
            catch (Exception EE)
            {
                sro.Message = "EXP. Error on restore root physical path [" + site_name + "," + path + "]. Msg: " + EE.ToString();
                sro.Result = EE;
                sro.TypeResult = EE.GetType();
                sro.State = StateResultConst.ST_ERROR;
            }
            return sro;
        }

        /// <summary>
        /// True when the Sites indexer finds a site with that name. Exceptions from opening the
        /// manager are not caught here and reach the caller.
        /// </summary>
        public static bool SiteExist(IIsConfigSite site, ConnectToUserInfo ctui)
        {
            bool res = false;
            using (ServerManager mngr = get_valid_server_manager(ctui))
            {
                Configuration cfg = mngr.GetApplicationHostConfiguration();
                Site s  = mngr.Sites[site.SiteName];
                res = s != null;
            }
            return res;
        }

        /// <summary>
        /// Excludes the site-level application and virtual directory paths, and any path containing
        /// a backslash. Metabase-style paths such as the SSLCertHash node are among those.
        /// </summary>
        static bool is_not_excluded_path(string xp)
        {
            // For example, "site/application/virtualDirectory" and any path holding a backslash
            // are refused, while "site/limits" is allowed.
            return Array.IndexOf<string>(ARR_IIS_EXCLUDE, xp) == -1 && xp.IndexOf("\\") == -1;
        }
        /// <summary>
        /// Copies userName and password onto every existing virtual directory whose path and
        /// physical path both match a node containing "/application/virtualDirectory". Both
        /// comparisons are case-insensitive.
        /// </summary>
        public static StateResultObject update_meta_info_vdir(Site site, List<IIsConfigNodeData> data)
        {
            StateResultObject sro_main = new StateResultObject(StateResultConst.ST_INFO, "");
            sro_main.State = StateResultConst.NOCHANGE;
            sro_main.ItemDescription = SysAppInfo.GetMethodName();
            string attr_vals = "Site: " + site.Name + ", update. vdir. auth.";
            // size counts credential writes, and a virtual directory matched by several nodes is
            // counted once per match.
            long size = 0;
            try
            {
                foreach (Microsoft.Web.Administration.Application app in site.Applications)
                {
                    foreach (VirtualDirectory vdir in app.VirtualDirectories)
                    {
                        string tmp_path = vdir.Path;
                        string tmp_phys_path = vdir.PhysicalPath;
                        foreach (IIsConfigNodeData d in data)
                        {
                            // IndexOf > 0 requires text before the match, as in
                            // "site/application/virtualDirectory", where it starts after "site".
                            if (d.IisSchemaPath.IndexOf("/application/virtualDirectory") > 0)
                            {
                                IIsConfigAttribute p = MainLib.GetAttrFromNode("path", d);
                                if (p != null)
                                {
                                    IIsConfigAttribute ph = MainLib.GetAttrFromNode("physicalPath", d);
                                    if (ph != null)
                                    {
                                        IIsConfigAttribute u = MainLib.GetAttrFromNode("userName", d);
                                        IIsConfigAttribute pw = MainLib.GetAttrFromNode("password", d);
                                        if (u != null && pw != null &&
                                            p.Value.Equals(tmp_path, StringComparison.OrdinalIgnoreCase) &&
                                            ph.Value.Equals(tmp_phys_path, StringComparison.OrdinalIgnoreCase))
                                        {
                                            // The values are written in memory only. The caller's
                                            // commit, as in UpdateSite, makes them stick.
                                            vdir["userName"] = u.Value.ToString();
                                            vdir["password"] = pw.Value.ToString();
                                            size++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (size > 0)
                {
                    attr_vals = attr_vals + " count: " + size;
                }
                // S is reported even when nothing matched. The count appears in the message only
                // when it is above zero.
                sro_main.State = StateResultConst.S;
                sro_main.Message = attr_vals;
            }
            catch (Exception EE)
            {
                sro_main.Message = "EXP. Error on update metainfo [" + attr_vals + "]. Msg: " + EE.ToString();
                sro_main.Result = EE;
                sro_main.TypeResult = EE.GetType();
                sro_main.State = StateResultConst.ST_ERROR;
            }
            return sro_main;
        }

        /// <summary>
        /// Applies one node to the site, either through its section at the site's location or, for
        /// paths starting with "site", by walking child elements of the Site element. A "site" path
        /// that contains any verb is ignored.
        /// </summary>
        public static StateResultObject update_meta_info_iis_site(Site site,Configuration config_iis, Configuration config_site, IIsConfigNodeData data)
        {
            StateResultObject sro_main = new StateResultObject(StateResultConst.ST_INFO, "");
            sro_main.State = StateResultConst.NOCHANGE;
            sro_main.ItemDescription = SysAppInfo.GetMethodName();
            string attr_vals = "Site: " + site.Name + ", " + data.IisSchemaPath + ", a: " + data.DebugAttributesToString();
            string attr_result = "";
            bool isUpdated = false;
            try {
                // Excluded paths, the application and virtual directory ones and anything with a
                // backslash, go to their own handlers and yield NOCHANGE with "none" here.
                if (is_not_excluded_path(data.IisSchemaPath)) {
                    string xpath = data.IisSchemaPath;
                    string xmlpath = clear_xml_path(xpath);
                    if (!string.IsNullOrEmpty(xpath)) {
                        string sect = is_section(xpath);
                        if (!string.IsNullOrEmpty(sect)) {
                            // NODE_CFG_IIS nodes write into the host configuration, and every
                            // other type into the site's web configuration, both at the site name
                            // as location.
                            Configuration cfg = data.ConfigType == IIsConfigNodeData.NODE_CFG_IIS ? config_iis : config_site;
                            ConfigurationSection section = cfg.GetSection(sect, site.Name);
                            if (section != null) {
                                if (sect.Equals(xmlpath)) {
                                    foreach (IIsConfigAttribute a in data.Attributes) {
                                        section.Attributes[a.Name].Value = set_iis_cfg_attr(section.Attributes[a.Name].Schema.Type, a);
                                    }
                                    isUpdated = true;
                                } else {

                                    string change_xpath = xmlpath.Substring(sect.Length + 1);
                                    List<string> l_change_xpath_items = split_xml_path(change_xpath);
                                    ConfigurationElement change_ce = null;
                                    ConfigurationElementCollection change_ce_coll = null;
                                    foreach (string s in l_change_xpath_items) {
                                        // The same walk as in create_meta_info_location: the first
                                        // verb creates an entry, and a later verb leaves that
                                        // entry in place.
                                        if (ARR_IIS_VERBS.Contains(s)) {
                                            if (change_ce_coll == null && change_ce == null) {
                                                change_ce_coll = section.GetCollection();
                                                change_ce = change_ce_coll.CreateElement(s);
                                            }
                                            if (change_ce_coll == null && change_ce != null) {
                                                change_ce_coll = change_ce.GetCollection();
                                                change_ce = change_ce_coll.CreateElement(s);
                                            }
                                        } else {
                                            change_ce = change_ce == null ? section.GetChildElement(s) : change_ce.GetChildElement(s);
                                        }
                                    }
                                    foreach (IIsConfigAttribute ia in data.Attributes) {
                                        change_ce.Attributes[ia.Name].Value = set_iis_cfg_attr(change_ce.Attributes[ia.Name].Schema.Type, ia);
                                    }
                                    attr_result = attr_result + " Attrs: " + data.DebugAttributesToString();
                                    if (change_ce_coll != null && change_ce != null) {
                                        // Adding is skipped when an identical entry already
                                        // exists, and the message text then becomes "none".
                                        if (!item_exist_in_collection(change_ce_coll, change_ce)) {
                                            change_ce_coll.Add(change_ce);
                                        } else {
                                            attr_result = "none";
                                        }
                                    }
                                    isUpdated = true;
                                }
                            } else {
                                attr_result = attr_result + "Section: " + sect + ". Not found.";
                            }
                        } else {
                            // Trace for paths with no section: "site/limits" walks
                            // site.GetChildElement("limits") and gets its attributes.
                            // "site/bindings/binding" stops at the verb and changes nothing. A
                            // bare "site" has nothing to walk and also changes nothing.
                            string[] xpath_parts = split_xml_path(xpath).ToArray();
                            if (xpath_parts[0].Equals("site", StringComparison.OrdinalIgnoreCase)) {
                                ConfigurationElement cur_element = null;
                                for (int i = 1; i < xpath_parts.Length; i++) {
                                    if (is_not_collection_word(xpath_parts[i])) {
                                        cur_element = cur_element == null ? site.GetChildElement(xpath_parts[i]) : cur_element.GetChildElement(xpath_parts[i]);
                                    } else {
                                        cur_element = null;
                                        break;
                                    }
                                }
                                if (cur_element != null) {
                                    foreach (IIsConfigAttribute ia in data.Attributes) {
                                        cur_element.Attributes[ia.Name].Value = set_iis_cfg_attr(cur_element.Attributes[ia.Name].Schema.Type, ia);
                                    }
                                    isUpdated = true;
                                }
                            }
                        }
                    }
                    if (isUpdated) {
                        attr_result = "Updated : " + attr_vals + " " + attr_result;
                        // Text between "[enc:" and ":enc]" is cut from the message so encrypted
                        // values are not logged; the closing marker itself stays. This only
                        // happens when "[enc:" is found after position 0.
                        int enc_start = attr_result.IndexOf("[enc:");
                        if (enc_start > 0) {
                            int enc_end = attr_result.IndexOf(":enc]");
                            attr_result = attr_result.Remove(enc_start, enc_end - enc_start);
                        }
                        sro_main.State = StateResultConst.S;
                        sro_main.Message = attr_result;
                    }
                } else {
                    // Excluded paths report NOCHANGE with "none", which marks them as handled
                    // elsewhere.
                    sro_main.State = StateResultConst.NOCHANGE;
                    sro_main.Message = "none";

                }
            }
            catch (Exception EE)  {
                sro_main.Message = "EXP. Error on update metainfo [" + attr_vals + "]. Msg: " + EE.ToString();
                sro_main.Result = EE;
                sro_main.TypeResult = EE.GetType();
                sro_main.State = StateResultConst.ST_ERROR;
            }
            return sro_main;
        }

        /// <summary>
        /// True when the path holds two or more adding verbs, for example "x/add/y/add". Such paths
        /// are left to update_nested_meta_info_webconfig.
        /// </summary>
        static bool is_nested_verbs(string xp)
        {
            bool res = false;
            int cnt_add = 0;
            foreach (string s in split_xml_path(xp))
            {
                // Contains is case-sensitive here, so "Add" does not count. "handlers/add" counts
                // one and is treated as flat.
                if (ARR_IIS_ADDING.Contains(s)) cnt_add++;
            }
            res = cnt_add >= 2;
            return res;
        }

        /// <summary>
        /// True when an adding verb is directly followed by a non-verb element, for example
        /// "x/add/y". Such paths are also left to the nested handler.
        /// </summary>
        static bool is_verb_with_nested_element(string xp)
        {
            bool res = false;
            string[] items = split_xml_path(xp).ToArray();
            if (items.Length >= 2) {
                // Only the last two segments are checked. "fileExtensions/add" ends in a verb and
                // gives false, while "add/limits" gives true.
                string verb = items[items.Length - 2];
                string elem = items[items.Length - 1];
                res = ARR_IIS_ADDING.Contains(verb) && !ARR_IIS_ADDING.Contains(elem);
            }
            return res;
        }

        /// <summary>
        /// Handles flat web.config paths, where at most one verb comes last. Nested forms return S
        /// with an "Unprocessed" message so the nested handler can take them. A location may be
        /// passed for location-scoped sections. A new element is added only when no element with
        /// the same schema name and first-attribute value exists. That guards against keyed
        /// duplicates that item_exist_in_collection misses when other attributes differ.
        /// </summary>
        public static StateResultObject update_meta_info_webconfig(Configuration cfg, IIsConfigNodeData data, string location = "")
        {
            StateResultObject sro_main = new StateResultObject(StateResultConst.ST_INFO, "");
            // The result starts as NOCHANGE with "none". It switches to S only when a section was
            // written or a new entry was added.
            sro_main.State = StateResultConst.NOCHANGE;
            sro_main.ItemDescription = SysAppInfo.GetMethodName();
            sro_main.Message = "none";
            string attr_vals = "Info: " + data.IisSchemaPath + ", a: " + data.DebugAttributesToString();
            bool isUpdated = false;
            try
            {
                string xpath = data.IisSchemaPath;
                if (is_not_excluded_path(xpath))
                {
                    string clear_xpath = clear_xml_path(xpath);
                    if (is_nested_verbs(clear_xpath))
                    {
                        sro_main.State = StateResultConst.S;
                        sro_main.Message = "Unprocessed. Nested verbs. " + attr_vals;
                        return sro_main;
                    }
                    if (is_verb_with_nested_element(clear_xpath))
                    {
                        sro_main.State = StateResultConst.S;
                        sro_main.Message = "Unprocessed. Verb and last element. " + attr_vals;
                        return sro_main;
                    }

                    if (!string.IsNullOrEmpty(clear_xpath))
                    {
                        string sect = is_section(xpath);
                        if (!string.IsNullOrEmpty(sect))
                        {
                            ConfigurationSection section = null;
                            // An empty location opens the section at the configuration's own
                            // level. A location key scopes it to that sub-path.
                            if (string.IsNullOrEmpty(location))
                            {
                                section = cfg.GetSection(sect);
                            }
                            else
                            {
                                section = cfg.GetSection(sect, location);
                            }
                            if (section != null)
                            {
                                if (sect.Equals(clear_xpath))
                                {
                                    foreach (IIsConfigAttribute a in data.Attributes)
                                    {
                                        section.Attributes[a.Name].Value = set_iis_cfg_attr(section.Attributes[a.Name].Schema.Type, a);
                                    }
                                    isUpdated = true;
                                }
                                else
                                {
                                    string change_xpath = clear_xpath.Substring(sect.Length + 1);
                                    List<string> l_change_xpath_items = split_xml_path(change_xpath);
                                    ConfigurationElement change_ce = null;
                                    ConfigurationElementCollection change_ce_coll = null;
                                    foreach (string s in l_change_xpath_items)
                                    {
                                        // This walk tests ARR_IIS_ADDING, so clear and location
                                        // segments are looked up as child elements here, unlike in
                                        // the walks that use ARR_IIS_VERBS.
                                        if (ARR_IIS_ADDING.Contains(s))
                                        {
                                            if (change_ce_coll == null && change_ce == null)
                                            {
                                                change_ce_coll = section.GetCollection();
                                                change_ce = change_ce_coll.CreateElement(s);
                                            }
                                            else if (change_ce_coll == null && change_ce != null)
                                            {
                                                change_ce_coll = change_ce.GetCollection();
                                                change_ce = change_ce_coll.CreateElement(s);
                                            }
                                            else if (change_ce_coll != null && change_ce != null)
                                            {
                                                change_ce = change_ce_coll.CreateElement(s);
                                            }
                                        }
                                        else
                                        {
                                            change_ce = change_ce == null ?
                                                section.GetChildElement(s) : change_ce.GetChildElement(s);
                                        }
                                    }
                                    // Attributes are set before the duplicate checks, so the
                                    // checks compare the fully populated entry.
                                    foreach (IIsConfigAttribute ia in data.Attributes)
                                    {
                                        change_ce.Attributes[ia.Name].Value = set_iis_cfg_attr(change_ce.Attributes[ia.Name].Schema.Type, ia);
                                    }
                                    if (change_ce_coll != null && change_ce != null && !item_exist_in_collection(change_ce_coll, change_ce))
                                    {
                                        // For collections whose first schema attribute is the key,
                                        // such as one named name, an existing entry with that key
                                        // blocks the add even when its other values differ.
                                        // isUpdated then stays false, and the result remains
                                        // NOCHANGE.
                                        string atNm = change_ce.Attributes[0].Name.ToString();
                                        string atVl = change_ce.Attributes[0].Value.ToString();
                                        ConfigurationElement exist_ce = find_element(change_ce_coll, change_ce.Schema.Name, atNm, atVl);
                                        if (exist_ce == null)
                                        {
                                            change_ce_coll.Add(change_ce);
                                            isUpdated = true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A path with no listed section reports S with an "Unhandled path"
                            // message, not an error.
                            sro_main.State = StateResultConst.S;
                            sro_main.Message = attr_vals = "Unhandled path. " + attr_vals;
                        }
                    }
                }
                if (isUpdated)
                {
                    sro_main.State = StateResultConst.S;
                    sro_main.Message = "Updated. " + attr_vals;
                }
            }
            catch (Exception EE)
            {
                sro_main.Message = "EXP. Error on update web.config (metainfo) [" + attr_vals + "]. Msg: " + EE.ToString();
                sro_main.Result = EE;
                sro_main.TypeResult = EE.GetType();
                sro_main.State = StateResultConst.ST_ERROR;
            }
            return sro_main;
        }

        /// <summary>
        /// Finds the node of the same config type whose path ends in a single adding verb and is
        /// contained in data's path. The last such node in list order wins. Its first attribute is
        /// used as the key to find the existing parent element, so that attribute must be the
        /// collection key and the list must not be empty.
        /// </summary>
        public static IIsNodeParent get_parent_node_value(IIsConfigNodeData data, List<IIsConfigNodeData> nodes)
        {
            IIsNodeParent res = null;
            string xp = data.IisSchemaPath;
            foreach (IIsConfigNodeData d in nodes)
            {
                // Only nodes of the same config type can serve as the parent. Trace: for data
                // "x/rules/add/conditions/add", the node "x/rules/add" ends in one verb and is
                // contained in the data path, so its first attribute, for example name=R1, becomes
                // MainParam and MainValue.
                if (data.ConfigType == d.ConfigType)
                {
                    string c_xp = d.IisSchemaPath;
                    string c_pp = get_last_item_xml_path(c_xp);
                    // Nested nodes are excluded, so the data node itself cannot be its own parent
                    // even though its path contains itself.
                    if (ARR_IIS_ADDING.Contains(c_pp) && !is_nested_verbs(c_xp))
                    {
                        // Contains is a case-sensitive substring test. A shorter path that happens
                        // to appear inside a longer one also qualifies, and a later qualifying
                        // node replaces an earlier one.
                        if (xp.Contains(c_xp))
                        {
                            if (d.Attributes != null)
                            {
                                res = new IIsNodeParent();
                                res.Node = d;
                                res.Verb = c_pp;
                                res.MainParam = d.Attributes[0].Name;
                                res.MainValue = d.Attributes[0].Value != null ? d.Attributes[0].Value : "";
                            }
                        }
                    }
                }
            }
            return res;
        }
        /// <summary>
        /// Handles paths with nested verbs, or a verb followed by an element. The outer collection
        /// entry is located through the parent node from get_parent_node_value rather than created.
        /// When the path ends in an element under that entry, attributes are set on it in place and
        /// nothing is added.
        /// </summary>
        public static StateResultObject update_nested_meta_info_webconfig(
            Configuration cfg, IIsConfigNodeData data, List<IIsConfigNodeData> nodes)
        {
            StateResultObject sro_main = new StateResultObject(StateResultConst.ST_INFO, "");
            sro_main.State = StateResultConst.NOCHANGE;
            sro_main.ItemDescription = SysAppInfo.GetMethodName();
            sro_main.Message = "none";
            string attr_vals = "Info: " + data.IisSchemaPath + ", a: " + data.DebugAttributesToString();
            bool isUpdated = false;
            bool editInPlace = false;
            try
            {
                string xpath = data.IisSchemaPath;
                if (is_not_excluded_path(xpath))
                {
                    string clear_xpath = clear_xml_path(xpath);
                    bool is_nested = is_nested_verbs(clear_xpath);
                    bool is_last_elem = is_verb_with_nested_element(clear_xpath);
                    if (is_nested || is_last_elem)
                    {
                        if (!string.IsNullOrEmpty(clear_xpath))
                        {
                            string sect = is_section(xpath);
                            if (!string.IsNullOrEmpty(sect))
                            {
                                ConfigurationSection section = null;
                                // This handler opens the section with no location argument, so
                                // location-scoped nodes passed to it are applied at the
                                // configuration's own level.
                                section = cfg.GetSection(sect);
                                if (section != null)
                                {
                                    if (sect.Equals(clear_xpath))
                                    {
                                        foreach (IIsConfigAttribute a in data.Attributes)
                                        {
                                            section.Attributes[a.Name].Value = set_iis_cfg_attr(section.Attributes[a.Name].Schema.Type, a);
                                        }
                                        isUpdated = true;
                                    }
                                    else
                                    {
                                        string change_xpath = clear_xpath.Substring(sect.Length + 1);
                                        List<string> l_change_xpath_items = split_xml_path(change_xpath);
                                        // Without a parent node, the outer entry cannot be
                                        // located, and the node is left as NOCHANGE.
                                        IIsNodeParent parent = get_parent_node_value(data, nodes);
                                        if (parent != null)
                                        {
                                            ConfigurationElement change_ce = null;
                                            ConfigurationElementCollection change_ce_coll = null;
                                            int idx = 0;
                                            // Trace with section "x/rules" and remaining path
                                            // "add/conditions/add": the first add finds the
                                            // existing entry named by the parent. "conditions" is
                                            // followed by a verb, so it clears the collection. The
                                            // second add then fetches the "conditions" collection
                                            // of that entry and creates a new element in it.
                                            foreach (string s in l_change_xpath_items)
                                            {
                                                if (ARR_IIS_ADDING.Contains(s))
                                                {
                                                    if (change_ce_coll == null && change_ce == null)
                                                    {
                                                        change_ce_coll = section.GetCollection();
                                                        // The outer entry is looked up, not created, using
                                                        // the parent's verb and key. If no entry matches,
                                                        // change_ce stays null and the attribute loop below
                                                        // throws into the catch.
                                                        change_ce = find_element(change_ce_coll, parent.Verb, parent.MainParam, parent.MainValue);
                                                    }
                                                    else if (change_ce_coll == null && change_ce != null)
                                                    {
                                                        // Each inner collection is fetched by the name of
                                                        // the path segment just before the verb.
                                                        change_ce_coll = change_ce.GetCollection(l_change_xpath_items[idx - 1]);
                                                        change_ce = change_ce_coll.CreateElement(s);
                                                    }
                                                    else if (change_ce_coll != null && change_ce != null)
                                                    {
                                                        change_ce = change_ce_coll.CreateElement(s);
                                                    }
                                                }
                                                else
                                                {
                                                    if (change_ce == null)
                                                    {
                                                        change_ce = section.GetChildElement(s);
                                                    }
                                                    else
                                                    {
                                                        // A middle element directly before a verb only
                                                        // resets the collection, so the next verb fetches a
                                                        // new one by name. A final element is entered as a
                                                        // child, and editInPlace marks it for in-place
                                                        // editing.
                                                        int idx_chk = idx + 1 > l_change_xpath_items.Count - 1 ? 0 : idx + 1;
                                                        if (idx_chk != 0)
                                                        {
                                                            string next_item = l_change_xpath_items[idx_chk];
                                                            if (ARR_IIS_ADDING.Contains(next_item))
                                                            {
                                                                change_ce_coll = null;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Trace for "add/limits": the add finds the existing
                                                            // entry, and "limits" is the last segment, so the
                                                            // walk enters that child and marks it for in-place
                                                            // editing.
                                                            change_ce = change_ce.GetChildElement(s);
                                                            editInPlace = true;
                                                        }
                                                    }
                                                }
                                                idx++;
                                            }
                                            foreach (IIsConfigAttribute ia in data.Attributes)
                                            {
                                                change_ce.Attributes[ia.Name].Value = set_iis_cfg_attr(change_ce.Attributes[ia.Name].Schema.Type, ia);
                                            }
                                            // For an in-place edit, the child element differs from
                                            // the collection entries, so the duplicate check finds
                                            // nothing. isUpdated is then set without any Add.
                                            if (change_ce_coll != null && change_ce != null && !item_exist_in_collection(change_ce_coll, change_ce))
                                            {
                                                if (!editInPlace)
                                                {
                                                    change_ce_coll.Add(change_ce);
                                                }
                                                isUpdated = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (isUpdated)
                {
                    sro_main.State = StateResultConst.S;
                    sro_main.Message = "Updated (nested). " + attr_vals;
                }
            }
            catch (Exception EE)
            {
                sro_main.Message = "EXP. Error on update (nested) web.config (metainfo) [" + attr_vals + "]. Msg: " + EE.ToString();
                sro_main.Result = EE;
                sro_main.TypeResult = EE.GetType();
                sro_main.State = StateResultConst.ST_ERROR;
            }
            return sro_main;
        }

        /// <summary>
        /// Applies all local-type nodes of the site, its locations, applications, application
        /// locations, virtual directories and their locations to the site's web configuration. Each
        /// node is run through both the flat and the nested handler; each handler ignores the forms
        /// the other owns. The remote root-path rewrite and restore follow the same pattern as
        /// UpdateSite.
        /// </summary>
        public static StateResultObject UpdateSiteWebConfig(IIsConfigSite site, ConnectToUserInfo ctui, int timeout = 1000)
        {
            StateResultObject sro_main = new StateResultObject(StateResultConst.ST_INFO, "");
            // The result starts as NOCHANGE. It becomes S after the commit or F when the site is
            // missing.
            sro_main.State = StateResultConst.NOCHANGE;
            sro_main.ItemDescription = SysAppInfo.GetMethodName();
            string attr_vals = site.SiteName + "," + site.Pool + "," + site.VerAspNet;
            StateResultObject sro = null;
            string pop_phyc = "";
            try
            {
                ServerManager mngr = null;
                using (ServerManager SMS = mngr = get_valid_server_manager(ctui))
                {
                    Configuration cfg = mngr.GetApplicationHostConfiguration();
                    Site s = mngr.Sites[site.SiteName];
                    Configuration cfg_web = null;

                    if (ctui.IsRemote && s != null)
                    {
                        pop_phyc = s.Applications["/"].VirtualDirectories["/"].PhysicalPath;
                        s.Applications["/"].VirtualDirectories["/"].PhysicalPath = RemoteIO.ReplaceWindowsDisk(pop_phyc, ctui.Srv);
                        mngr.CommitChanges();
                        mngr = get_valid_server_manager(ctui);
                        cfg = mngr.GetApplicationHostConfiguration();
                        s = mngr.Sites[site.SiteName];
                    }
                    using ServerManager replaced = (mngr != SMS) ? mngr : null;
                    // All nodes, from the site, its applications and its virtual directories, are
                    // written into this one site-level web configuration. Only location nodes pass
                    // their key to scope them.
                    cfg_web = mngr.GetWebConfiguration(site.SiteName);

                    if (s != null)
                    {
                        // A count child result is added only when a group holds at least one local
                        // node, which makes the later per-node results easier to read.
                        int cnt = site.ConfigData.Count(x => x.ConfigType == IIsConfigNodeData.NODE_CFG_LOCAL);
                        if (cnt > 0)
                        {
                            sro_main.ChildSRO.Add(new StateResultObject(StateResultConst.S, "Site items: " + cnt, null, "count-items-web.cfg"));
                        }
                        foreach (IIsConfigNodeData data in site.ConfigData)
                        {
                            if (data.ConfigType == IIsConfigNodeData.NODE_CFG_LOCAL)
                            {
                                // Every local node goes through both handlers, so each adds two
                                // child results. Nodes that one handler ignores show up as S
                                // "Unprocessed" or as NOCHANGE.
                                sro = update_meta_info_webconfig(cfg_web, data);
                                sro_main.ChildSRO.Add(sro);
                                // The nested handler searches the same group's node list for the
                                // parent entry, so a parent in another group is not found.
                                sro = update_nested_meta_info_webconfig(cfg_web, data, site.ConfigData);
                                sro_main.ChildSRO.Add(sro);
                            }
                        }
                        foreach (string key in site.Locations.Keys)
                        {
                            cnt = site.Locations[key].Count(x => x.ConfigType == IIsConfigNodeData.NODE_CFG_LOCAL);
                            if (cnt > 0)
                            {
                                sro_main.ChildSRO.Add(new StateResultObject(StateResultConst.S, "Location items [" + key + "]: " + cnt, null, "count-items-web.cfg"));
                            }
                            foreach (IIsConfigNodeData data in site.Locations[key])
                            {
                                if (data.ConfigType == IIsConfigNodeData.NODE_CFG_LOCAL)
                                {
                                    sro = update_meta_info_webconfig(cfg_web, data, key);
                                    sro_main.ChildSRO.Add(sro);
                                    sro = update_nested_meta_info_webconfig(cfg_web, data, site.Locations[key]);
                                    sro_main.ChildSRO.Add(sro);
                                }
                            }
                        }
                        foreach (IIsSiteApplication app in site.Applications)
                        {
                            cnt = app.ConfigData.Count(x => x.ConfigType == IIsConfigNodeData.NODE_CFG_LOCAL);
                            if (cnt > 0)
                            {
                                sro_main.ChildSRO.Add(new StateResultObject(StateResultConst.S, "App items [" + app.Name + "," + app.Path + "]: " + cnt, null, "count-items-web.cfg"));
                            }
                            foreach (IIsConfigNodeData app_cfg_data in app.ConfigData)
                            {
                                if (app_cfg_data.ConfigType == IIsConfigNodeData.NODE_CFG_LOCAL)
                                {
                                    sro = update_meta_info_webconfig(cfg_web, app_cfg_data);
                                    sro_main.ChildSRO.Add(sro);
                                    sro = update_nested_meta_info_webconfig(cfg_web, app_cfg_data, app.ConfigData);
                                    sro_main.ChildSRO.Add(sro);
                                }
                            }
                            foreach (string key in app.Locations.Keys)
                            {
                                cnt = app.Locations[key].Count(x => x.ConfigType == IIsConfigNodeData.NODE_CFG_LOCAL);
                                if (cnt > 0)
                                {
                                    sro_main.ChildSRO.Add(new StateResultObject(StateResultConst.S, "App. location items [" + key + "]: " + cnt, null, "count-items-web.cfg"));
                                }
                                foreach (IIsConfigNodeData data in app.Locations[key])
                                {
                                    if (data.ConfigType == IIsConfigNodeData.NODE_CFG_LOCAL)
                                    {
                                        sro = update_meta_info_webconfig(cfg_web, data, key);
                                        sro_main.ChildSRO.Add(sro);
                                        sro = update_nested_meta_info_webconfig(cfg_web, data, app.Locations[key]);
                                        sro_main.ChildSRO.Add(sro);
                                    }
                                }
                            }
                            foreach (IIsSiteVirtualDirectory vd in app.VirtualDir)
                            {
                                cnt = vd.ConfigData.Count(x => x.ConfigType == IIsConfigNodeData.NODE_CFG_LOCAL);
                                if (cnt > 0)
                                {
                                    sro_main.ChildSRO.Add(new StateResultObject(StateResultConst.S, "Vdir. items [" + vd.Name + "]: " + cnt, null, "count-items-web.cfg"));
                                }
                                foreach (IIsConfigNodeData verd_cfg_data in vd.ConfigData)
                                {
                                    if (verd_cfg_data.ConfigType == IIsConfigNodeData.NODE_CFG_LOCAL)
                                    {
                                        sro = update_meta_info_webconfig(cfg_web, verd_cfg_data);
                                        sro_main.ChildSRO.Add(sro);
                                        sro = update_nested_meta_info_webconfig(cfg_web, verd_cfg_data, vd.ConfigData);
                                        sro_main.ChildSRO.Add(sro);
                                    }
                                }
                                foreach (string key in vd.Locations.Keys)
                                {
                                    cnt = vd.Locations[key].Count(x => x.ConfigType == IIsConfigNodeData.NODE_CFG_LOCAL);
                                    if (cnt > 0)
                                    {
                                        sro_main.ChildSRO.Add(new StateResultObject(StateResultConst.S, "Vdir. location items [" + key + "]: " + cnt, null, "count-items-web.cfg"));
                                    }
                                    foreach (IIsConfigNodeData data in vd.Locations[key])
                                    {
                                        if (data.ConfigType == IIsConfigNodeData.NODE_CFG_LOCAL)
                                        {
                                            sro = update_meta_info_webconfig(cfg_web, data, key);
                                            sro_main.ChildSRO.Add(sro);
                                            sro = update_nested_meta_info_webconfig(cfg_web, data, vd.Locations[key]);
                                            sro_main.ChildSRO.Add(sro);
                                        }
                                    }
                                }
                            }
                        }
                        // As in UpdateSite, the commit waits for check_appconfig, and the remote
                        // root path is restored first so that the rewrite does not persist.
                        if (check_appconfig(timeout))
                        {
                            if (ctui.IsRemote)
                            {
                                s.Applications["/"].VirtualDirectories["/"].PhysicalPath = pop_phyc;
                            }
                            mngr.CommitChanges();
                        }
                        sro_main.State = StateResultConst.S;
                        sro_main.Message = "Web.config for site has been updated: " + attr_vals;
                    }
                    else
                    {
                        sro_main.State = StateResultConst.F;
                        sro_main.Message = "Site NOT FOUND: " + attr_vals;
                    }
                }
            }
            catch (Exception EE)
            {
                sro_main.Message = "EXP. Error on update site (web.config) [" + attr_vals + "]. Msg: " + EE.ToString();
                sro_main.Result = EE;
                sro_main.TypeResult = EE.GetType();
                sro_main.State = StateResultConst.ST_ERROR;
                // pop_phyc is set only once the remote rewrite began, so only then does a failure
                // trigger the separate restore and its child result.
                if (!string.IsNullOrEmpty(pop_phyc))
                {
                    sro_main.ChildSRO.Add(restore_root_physical_path(site.SiteName, pop_phyc, ctui));
                }
            }
            return sro_main;
        }

        /// <summary>
        /// Returns the NTFS entries cached in iis_meta_ntfs_paths for this physical path,
        /// case-insensitive. The result is empty when the cache is null.
        /// </summary>
        public static List<NtfsOverIIs> get_ntfs_info_by_iis(string path) 
        {
            List<NtfsOverIIs> l_info = new List<NtfsOverIIs>();
            if (iis_meta_ntfs_paths != null)
            {
                // The entries are copied by reference into a new list, so adding to or removing
                // from the returned list leaves the cache untouched, while changes to the entries
                // are shared.
                List<NtfsOverIIs> l = iis_meta_ntfs_paths.FindAll(x => x.PhysicalPath.Equals(path, StringComparison.OrdinalIgnoreCase));
                if (l != null)
                {
                    l_info.AddRange(l);
                }
            }
            return l_info;
        }

        /// <summary>
        /// FTP sites are read from their authorization rules: each role and each user becomes one
        /// entry. Permission 1 means read, 2 write and 3 both. Other listed sites yield one
        /// read-only entry per virtual directory, for the anonymous user configured at that
        /// location. An empty userName gives an entry with an empty actor.
        /// </summary>
        public static List<NtfsOverIIs> get_all_ntfs_from_iis(List<IIsConfigSite> migr_sites, ConnectToUserInfo ctui) {
            List<NtfsOverIIs> l_ntfs_info = new List<NtfsOverIIs>();
            using (ServerManager mngr = get_valid_server_manager(ctui))
            {
                Configuration cfg = mngr.GetApplicationHostConfiguration();
                foreach (Site s in mngr.Sites)
                {
                    
                    // A site counts as FTP when any of its bindings uses the ftp protocol. Such
                    // sites are read whether or not they are in migr_sites.
                    if (s.Bindings.Count > 0 && s.Bindings.FirstOrDefault(x => x.Protocol.Equals("ftp", StringComparison.OrdinalIgnoreCase)) != null) {
                        string s_name = s.Name;
                        foreach (Microsoft.Web.Administration.Application app in s.Applications)
                        {
                            string app_name = app.Path;
                            foreach (VirtualDirectory vdir in app.VirtualDirectories)
                            {
                                // The location joins site, application and directory paths with
                                // trailing slashes removed. For example, site "S", application
                                // "/app" and directory "/" give "S/app", and the root application
                                // with directory "/docs" gives "S/docs".
                                string vd_path_composed = s.Name + app.Path.TrimEnd('/') + vdir.Path.TrimEnd('/');
                                string vd_phys_path = vdir.PhysicalPath;
                                ConfigurationSection section = cfg.GetSection("system.ftpServer/security/authorization", vd_path_composed);
                                if (section != null)
                                {
                                    ConfigurationElementCollection coll = section.GetCollection();
                                    if (coll != null)
                                    {
                                        foreach (ConfigurationElement ce in coll)
                                        {
                                            // A missing accessType or permissions value becomes
                                            // -1. A permissions value of -1 grants neither read
                                            // nor write below.
                                            int ac_type = (ce.Attributes["accessType"].Value != null) ? Convert.ToInt16(ce.Attributes["accessType"].Value) : -1;
                                            string roles = (ce.Attributes["roles"].Value != null) ? ce.Attributes["roles"].Value.ToString() : "";
                                            string users = (ce.Attributes["users"].Value != null) ? ce.Attributes["users"].Value.ToString() : "";
                                            int perms = (ce.Attributes["permissions"].Value != null) ? Convert.ToInt16(ce.Attributes["permissions"].Value) : -1;
                                            // The appended comma guarantees that Split returns at
                                            // least one item, and the empty pieces it produces are
                                            // skipped below.
                                            roles += ",";
                                            // For example, "Admins,Users" becomes "Admins,Users,"
                                            // and splits into "Admins", "Users" and an empty piece
                                            // that is skipped. Pieces are not trimmed, so "a, b"
                                            // yields " b" with its leading space.
                                            string[] roles_arr = roles.Split(new char[] { ',' });
                                            if (roles_arr.Length >= 1)
                                            {
                                                foreach (string s_r in roles_arr)
                                                {
                                                    if (!string.IsNullOrEmpty(s_r))
                                                    {
                                                        NtfsOverIIs na = new NtfsOverIIs();
                                                        na.IIsActor = s_r;
                                                        na.IIsApp = app_name;
                                                        na.IIsIsUser = false;
                                                        na.IIsPremissions = perms;
                                                        na.IIsSite = s_name;
                                                        na.IIsVdir = vdir.Path;
                                                        na.PhysicalPath = vd_phys_path;
                                                        na.IIsAccess = ac_type;
                                                        na.WindowsActor = s_r;
                                                        na.WindowsRead = perms == 1 || perms == 3;
                                                        na.WindowsWrite = perms == 2 || perms == 3;
                                                        na.Pool = app.ApplicationPoolName;
                                                        // FTP rule entries get TypePath 1, while the
                                                        // anonymous-authentication entries below get 0.
                                                        na.TypePath = 1;
                                                        l_ntfs_info.Add(na);
                                                    }
                                                }
                                            }
                                            // Users follow the same split as roles but are marked
                                            // IIsIsUser true, so one rule can yield both role and
                                            // user entries.
                                            users += ",";
                                            string[] users_arr = users.Split(new char[] { ',' });
                                            if (users_arr.Length >= 1)
                                            {
                                                foreach (string s_r in users_arr)
                                                {
                                                    if (!string.IsNullOrEmpty(s_r))
                                                    {
                                                        NtfsOverIIs na = new NtfsOverIIs();
                                                        na.IIsActor = s_r;
                                                        na.IIsApp = app_name;
                                                        na.IIsIsUser = true;
                                                        na.IIsPremissions = perms;
                                                        na.IIsSite = s_name;
                                                        na.IIsVdir = vdir.Path;
                                                        na.PhysicalPath = vd_phys_path;
                                                        na.IIsAccess = ac_type;
                                                        na.WindowsActor = s_r;
                                                        na.WindowsRead = perms == 1 || perms == 3;
                                                        na.WindowsWrite = perms == 2 || perms == 3;
                                                        na.Pool = app.ApplicationPoolName;
                                                        na.TypePath = 1;
                                                        l_ntfs_info.Add(na);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (migr_sites.Find(x => x.SiteName.Equals(s.Name, StringComparison.OrdinalIgnoreCase)) != null)
                    {
                        foreach (Microsoft.Web.Administration.Application app in s.Applications)
                        {
                            string app_name = app.Path;
                            foreach (VirtualDirectory vdir in app.VirtualDirectories)
                            {
                                // The location is site + application path + vdir path; the root
                                // vdir of the root application uses the bare site name.
                                string vd_path_composed = s.Name + app.Path.TrimEnd('/') + vdir.Path.TrimEnd('/');
                                string tmp_phys_path = vdir.PhysicalPath;
                                // The anonymous section is read at each directory's composed
                                // location, so inherited and overridden user names both show up
                                // per directory.
                                ConfigurationSection section = cfg.GetSection("system.webServer/security/authentication/anonymousAuthentication", vd_path_composed);
                                if (section != null)
                                {
                                    string login = (section.Attributes["userName"].Value != null) ? section.Attributes["userName"].Value.ToString() : "";
                                    NtfsOverIIs na = new NtfsOverIIs();
                                    na.IIsActor = login;
                                    na.IIsApp = app_name;
                                    na.IIsIsUser = true;
                                    na.IIsSite = s.Name;
                                    na.IIsVdir = vdir.Path;
                                    na.PhysicalPath = tmp_phys_path;
                                    na.Pool = app.ApplicationPoolName;
                                    na.WindowsActor = login;
                                    // These entries have fixed values: access 0 and permission 1,
                                    // which gives read only.
                                    na.IIsAccess = 0;
                                    na.IIsPremissions = 1;
                                    na.WindowsRead = true;
                                    na.WindowsWrite = false;
                                    na.TypePath = 0;
                                    l_ntfs_info.Add(na);
                                }
                            }
                        }
                    }
                }
            }
            return l_ntfs_info;
        }

        /// <summary>
        /// Only waits: values below 50 become 100 ms. It always returns true, so the commit it
        /// guards always runs.
        /// </summary>
        public static bool check_appconfig(int timeout = 500) {
            bool res = false;
            // For example, a timeout of 0 or 49 waits 100 ms, 50 waits 50 ms, and the callers'
            // default of 1000 waits one second.
            if (timeout < 50) {
                timeout = 100;
            }
            // Thread.Sleep blocks the calling thread for the whole wait, so each create or update
            // call takes at least this long before it commits.
            Thread.Sleep(timeout);
            res = true;
            return res;
        }
    }
    #endregion
}
