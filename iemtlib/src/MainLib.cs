/*
 * Manages Windows accounts and IIS configuration data for a migration tool. It creates and looks
 * up local or domain users and groups through System.DirectoryServices.AccountManagement, and
 * switches to WMI queries when the connection settings mark the host as Server Core. Each account
 * operation returns a StateResultObject that starts in an error or not-found state and is raised
 * on success; exceptions go into its Message instead of propagating. A second group of methods
 * deep-copies IIS site, pool, application and virtual-directory models and searches their
 * configuration nodes for user names, passwords and physical paths, removing duplicates
 * case-insensitively. The remaining helpers find machine.config through the registry, list its
 * configuration sections, pick free file names and test regular expressions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices;
using System.IO;
using System.Management;
using System.Linq;
using System.Text.RegularExpressions;
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;
using System.DirectoryServices.ActiveDirectory;
using Microsoft.Web.Administration;
using Microsoft.Win32;
using ZALib;
using System.Xml;
using System.Reflection;
using System.Configuration;

namespace iemtlib
{
    /// <summary>
    /// Stateless helper class apart from the public static ValidPrincipalProperties list, which
    /// every caller in the process shares. Nothing in this class assigns that list. While it is
    /// null, IsValidPrincipalProperties depends only on the property names the directory entry
    /// reports.
    /// </summary>
    public static class MainLib
    {
        public const string IIS_GROUP_NONE = "--- NONE ---";
        // доступные (существующие) переменные user в хосте
        public static List<string> ValidPrincipalProperties;

        // Доступные свойства пользователя в хосте
        public static List<string> MakeValidPrincipalProperties(ContextType ctx_type = ContextType.Machine, ConnectToUserInfo ctui = null)
        {
            // Collects the names of UserPrincipal properties that this store accepts, in a fixed
            // probe order. Each property is assigned a throwaway value on a principal that is
            // never saved, so nothing is written to the host. Any name whose assignment throws is
            // left out of the list. The result is meant to fill ValidPrincipalProperties for later
            // checks in CreateUserOnHost.
            List<string> ret = new List<string>();

            PrincipalContext ctx = null;

            // With connection settings, the AD flag chooses Domain or Machine and Dom is passed as
            // the context name, here without the empty-to-null mapping that CreateGroupOnHost
            // applies. Without settings, ctx_type alone decides and no name is given, so the
            // context targets the default store of that type.
            if (ctui != null)
            {
                ctx = new PrincipalContext((ctui.AD == true) ? ContextType.Domain : ContextType.Machine, ctui.Dom);
            }
            else
            {
                ctx = new PrincipalContext(ctx_type);
            }

            // dc and ctx are the same object, so this using disposes the context the principal was
            // built on when probing ends.
            using (PrincipalContext dc = ctx)
            {
                // The principal exists only in memory. No Save is called on it, so the test values
                // below never reach the store, and disposing it at the end of the block discards
                // them.
                using (UserPrincipal u = new UserPrincipal(ctx))
                {
                    // Each property has its own try block, so one rejected assignment does not
                    // stop the probes after it. An empty catch only means that name is missing
                    // from the result.
                    try
                    {
                        u.AccountExpirationDate = DateTime.Now;
                        ret.Add("AccountExpirationDate");
                    }
                    catch
                    {

                    }

                    try
                    {
                        u.DelegationPermitted = true;
                        ret.Add("DelegationPermitted");
                    }
                    catch
                    {

                    }

                    try
                    {
                        u.DisplayName = "TEST";
                        ret.Add("DisplayName");
                    }
                    catch
                    {

                    }

                    try
                    {
                        u.EmailAddress = "a@a.com";
                        ret.Add("EmailAddress");
                    }
                    catch
                    {

                    }

                    try
                    {
                        u.EmployeeId = "111";
                        ret.Add("EmployeeId");
                    }
                    catch
                    {

                    }

                    try
                    {
                        u.Enabled = true;
                        ret.Add("Enabled");
                    }
                    catch
                    {

                    }

                    try
                    {
                        u.GivenName = "given";
                        ret.Add("GivenName");
                    }
                    catch
                    {

                    }

                    try
                    {
                        u.HomeDirectory = @"c:\temp";
                        ret.Add("HomeDirectory");
                    }
                    catch
                    {

                    }

                    try
                    {
                        u.HomeDrive = @"c:\";
                        ret.Add("HomeDrive");
                    }
                    catch
                    {

                    }

                    try
                    {
                        u.MiddleName = "middle";
                        ret.Add("MiddleName");
                    }
                    catch
                    {

                    }

                    try
                    {
                        u.PasswordNeverExpires = true;
                        ret.Add("PasswordNeverExpires");
                    }
                    catch
                    {

                    }

                    try
                    {
                        u.PasswordNotRequired = true;
                        ret.Add("PasswordNotRequired");
                    }
                    catch
                    {

                    }

                    try
                    {
                        u.SamAccountName = "sam";
                        ret.Add("SamAccountName");
                    }
                    catch
                    {

                    }

                    try
                    {
                        u.ScriptPath = @"c:\temp\";
                        ret.Add("ScriptPath");
                    }
                    catch
                    {

                    }

                    try
                    {
                        u.SmartcardLogonRequired = false;
                        ret.Add("SmartcardLogonRequired");
                    }
                    catch
                    {

                    }

                    try
                    {
                        u.Surname = "surname";
                        ret.Add("Surname");
                    }
                    catch
                    {

                    }

                    try
                    {
                        u.UserCannotChangePassword = true;
                        ret.Add("UserCannotChangePassword");
                    }
                    catch
                    {

                    }

                    try
                    {
                        u.UserPrincipalName = "user";
                        ret.Add("UserPrincipalName");
                    }
                    catch
                    {

                    }

                    try
                    {
                        u.VoiceTelephoneNumber = "111";
                        ret.Add("VoiceTelephoneNumber");
                    }
                    catch
                    {

                    }

                    try
                    {
                        // Only whether the store accepts a byte array for this property matters
                        // here. The three bytes are a probe and are never saved.
                        u.PermittedLogonTimes = new byte[] { 0x0A, 0x0B, 0x0C };
                        ret.Add("PermittedLogonTimes");
                    }
                    catch
                    {

                    }

                    try
                    {
                        // PermittedWorkstations is a collection, so the probe adds one entry
                        // instead of assigning a value. If Add throws, the name is excluded like
                        // any other failed probe.
                        u.PermittedWorkstations.Add("test");
                        ret.Add("PermittedWorkstations");
                    }
                    catch
                    {

                    }
                }
            }
            // Returns names in the order they were probed. The list is empty if every assignment
            // threw. It is never null.
            return ret;
        }

        /// <summary>
        /// Create user group on host 
        /// </summary>
        /// <param name="group_name">Name of the group</param>
        /// <param name="group_description">Group description</param>
        /// <param name="ctui">Connection to host</param>
        /// <returns></returns>
        public static StateResultObject CreateGroupOnHost(string group_name, string group_description, ConnectToUserInfo ctui)
        {
            // The result starts as SRC_ERROR_EXEC with an operation prefix. Only reaching the end
            // of the try block changes it to success, so any exception leaves the error state in
            // place.
            StateResultObject resu = new StateResultObject(StateResultConst.SRC_ERROR_EXEC, "Create - windows.group.create : ", null, SysAppInfo.GetMethodName());

            string ret = "Done.";

            try
            {
                PrincipalContext ctx = null;

                if (ctui == null)
                {
                    ctx = new PrincipalContext(ContextType.Machine);
                }
                else
                {
                    // An empty or null Dom becomes null, so the context binds to the default
                    // machine or domain instead of a server named by an empty string.
                    ctx = new PrincipalContext((ctui.AD == true) ? ContextType.Domain : ContextType.Machine,
                        (string.IsNullOrEmpty(ctui.Dom)) ? null : ctui.Dom);
                }


                using (PrincipalContext dc = ctx)
                {
                    // A new GroupPrincipal on this context followed by Save creates the group. A
                    // name that already exists, or a description the store rejects, makes Save
                    // throw, and the catch appends the exception text to Message.
                    using (GroupPrincipal g = new GroupPrincipal(ctx))
                    {
                        g.Name = group_name;
                        g.Description = group_description;
                        g.Save();
                    }
                }

                resu.State = StateResultConst.SRC_SUCCESS;
                // On success the group name is appended to the prefix. Result holds the literal
                // "Done." and TypeResult is string.
                resu.Message = resu.Message + group_name;
                resu.Result = ret;
                resu.TypeResult = ret.GetType();
            }
            catch (Exception ex)
            {
                // ToString includes the exception type, message and stack trace. State is left at
                // SRC_ERROR_EXEC from the constructor.
                resu.Message = resu.Message + ex.ToString();
            }

            return resu;
        }

        /// <summary>
        /// returning the list of groups on the remote host
        /// </summary>
        /// <param name="ctui">host access settings</param>
        /// <returns></returns>
        public static StateResultObject GetListGroupsOnHost(ConnectToUserInfo ctui = null)
        {
            // Follows the same result pattern as CreateGroupOnHost, but Result is a List<string>
            // of group names and Message ends with their count.
            StateResultObject resu = new StateResultObject(StateResultConst.SRC_ERROR_EXEC, "Get - windows.groups.list : ", null, SysAppInfo.GetMethodName());

            List<string> ret = new List<string>();

            try
            {
                PrincipalContext ctx = null;

                if (ctui == null)
                {
                    ctx = new PrincipalContext(ContextType.Machine);
                }
                else
                {
                    ctx = new PrincipalContext((ctui.AD == true) ? ContextType.Domain : ContextType.Machine,
                        (string.IsNullOrEmpty(ctui.Dom)) ? null : ctui.Dom);
                }


                using (PrincipalContext dc = ctx)
                {
                    using (GroupPrincipal g = new GroupPrincipal(ctx))
                    {
                        // In a query-by-example filter, "*" as Name matches every name, so the
                        // searcher returns all groups in the context.
                        g.Name = "*";

                        using (PrincipalSearcher query = new PrincipalSearcher(g))
                        {
                            if (query != null)
                            {
                                // Only Name is read from each principal, so the list holds plain
                                // group names with no domain qualifier. The order is whatever the
                                // store returns.
                                foreach (Principal group in query.FindAll())
                                {
                                    ret.Add(group.Name);
                                }
                            }
                        }
                    }
                }

                resu.State = StateResultConst.SRC_SUCCESS;
                // The count appended to Message matches ret.Count. For example, a host with 14
                // groups gives "Get - windows.groups.list : 14".
                resu.Message = resu.Message + ret.Count;
                resu.Result = ret;
                resu.TypeResult = ret.GetType();
            }
            catch (Exception ex)
            {
                resu.Message = resu.Message + ex.ToString();
            }

            return resu;
        }

        /// <summary>
        /// returning the list of ftp servers on the remove host
        /// </summary>
        /// <param name="ctui">host access settings</param>
        /// <returns></returns>
        public static StateResultObject GetListFTPServersOnHost(ConnectToUserInfo ctui)
        {
            // Scans every IIS site on the target and returns one BindingHeaderBySite for each FTP
            // binding, so a site with two FTP bindings gives two entries.
            StateResultObject resu = new StateResultObject(StateResultConst.SRC_ERROR_EXEC, "Get - ftp.servers.list : ", null, SysAppInfo.GetMethodName());

            List<BindingHeaderBySite> ret = new List<BindingHeaderBySite>();

            try
            {
                using (ServerManager m = IIsMan.get_valid_server_manager(ctui))
                {
                    foreach (Site s in m.Sites)
                    {
                        BindingCollection l = s.Bindings;

                        if (l != null)
                        {
                            foreach (Binding mb in l)
                            {
                                // The protocol comparison ignores case, so "FTP" and "ftp" both
                                // pass. Sites that have only http or https bindings add nothing.
                                if (mb.Protocol != null
                                    && mb.Protocol.Equals("ftp", StringComparison.OrdinalIgnoreCase)
                                    && mb.BindingInformation != null)
                                {
                                    // Binding information has the form address:port:host. For
                                    // example, "*:21:" splits into "*", "21" and "", giving IP
                                    // "*", Port "21" and Header "".
                                    var li = mb.BindingInformation.ToString().Split(':');

                                    BindingHeaderBySite bhs = new BindingHeaderBySite();

                                    bhs.Site = s.Name;
                                    bhs.Protocol = mb.Protocol;
                                    // Each length check puts "" in place of a missing part, so a
                                    // binding string without colons still produces an entry, with
                                    // Port and Header empty.
                                    bhs.IP = (li.Length >= 1) ? li[0] : "";
                                    bhs.Port = (li.Length >= 2) ? li[1] : "";
                                    bhs.Header = (li.Length >= 3) ? li[2] : "";

                                    ret.Add(bhs);

                                }
                            }

                        }
                    }
                }

                resu.State = StateResultConst.SRC_SUCCESS;
                resu.Message = resu.Message + ret.Count;
                resu.Result = ret;
                resu.TypeResult = ret.GetType();
            }
            catch (Exception ex)
            {
                resu.Message = resu.Message + ex.ToString();
            }

            return resu;
        }

        /// <summary>
        /// Decides whether CreateUserOnHost may set a property. It first looks for a
        /// case-insensitive match among the property names the directory entry currently reports.
        /// If none is found, it falls back to the shared ValidPrincipalProperties list. A null
        /// entry skips the first step, and a null list gives false for any name the entry does not
        /// report.
        /// </summary>
        private static bool IsValidPrincipalProperties(DirectoryEntry principal, string prop_name)
        {
            bool ret;

            ret = false;

            if (principal != null)
            {
                foreach (string name in principal.Properties.PropertyNames)
                {
                    if (name.Equals(prop_name, StringComparison.OrdinalIgnoreCase))
                    {
                        ret = true;
                        break;
                    }
                }
            }

            if (!ret)
            {
                if (ValidPrincipalProperties != null)
                {
                    // Find returns null when no name matches, so comparing with null turns the
                    // lookup into a bool. The comparison ignores case, so "displayname" matches
                    // "DisplayName".
                    ret = ValidPrincipalProperties.Find(x => x.Equals(prop_name, StringComparison.OrdinalIgnoreCase)) != null;
                }


            }

            return ret;
        }

        /// <summary>
        /// creating a user on the remote host
        /// </summary>
        /// <param name="user_name">name of the user</param>
        /// <param name="pwd">password of the user</param>
        /// <param name="ctui">host access settings</param>
        /// <param name="user_description">description of the user</param>
        /// <param name="ga_user">additional task parameters for user</param>
        /// <param name="flag_pwd_not_change">set user's UserCannotChangePassword  and PasswordNeverExpires properties as true or false for new user</param>
        /// <returns>success of operation</returns>
        public static StateResultObject CreateUserOnHost(string user_name, string pwd, ConnectToUserInfo ctui, string user_description = "", GaPrincipalInfo ga_user = null, bool flag_pwd_not_change = true)
        {
            // The method runs in two stages. It creates the account with its name, description,
            // password and the two password flags, then optionally applies the extra properties
            // from ga_user and saves again. Each extra property applied adds a child success entry
            // to ChildSRO.
            StateResultObject ret = new StateResultObject(StateResultConst.SRC_ERROR_EXEC, "Create - windows.user.create : ", null, SysAppInfo.GetMethodName());

            string send_ret = "Done.";

            try
            {
                using (PrincipalContext pc = CtxHost.GetPrincipalContext(ctui))
                {
                    using (UserPrincipal u = new UserPrincipal(pc))
                    {
                        u.Name = user_name;
                        u.Description = user_description;
                        // The password is set on the unsaved principal and takes effect when the
                        // account is created at the first Save. A password the host's policy
                        // refuses causes an exception, which ends in the catch with nothing
                        // created.
                        u.SetPassword(pwd);

                        // Both flags take the same value, true by default. Later ga_user values
                        // for PasswordNeverExpires and UserCannotChangePassword replace them when
                        // those names pass the property check.
                        u.PasswordNeverExpires = flag_pwd_not_change;
                        u.UserCannotChangePassword = flag_pwd_not_change;

                        // The first Save creates the account, so GetUnderlyingObject returns a
                        // stored entry whose property names can be inspected. If any later step
                        // throws, the account stays created while the result reports
                        // SRC_ERROR_EXEC.
                        u.Save();

                        if (ga_user != null)
                        {
                            // set underly params
                            DirectoryEntry de = (DirectoryEntry)u.GetUnderlyingObject();

                            // The expiration date is skipped when it is empty or "none" in any
                            // letter case. Any other text goes through DateTime.Parse with the
                            // current culture, and text that does not parse throws after the
                            // account already exists.
                            if (!string.IsNullOrEmpty(ga_user.AccountExpirationDate) &&
                                !ga_user.AccountExpirationDate.Equals("none", StringComparison.OrdinalIgnoreCase)
                                && IsValidPrincipalProperties(de, "AccountExpirationDate"))
                            {
                                u.AccountExpirationDate = System.DateTime.Parse(ga_user.AccountExpirationDate);
                                ret.ChildSRO.Add(new StateResultObject(StateResultConst.SRC_SUCCESS, "AccountExpirationDate: " + ga_user.AccountExpirationDate, null, "user-prop"));
                            }
                            // From here on, each property that passes the check is copied as it is
                            // from ga_user, including empty or null strings, and one SRC_SUCCESS
                            // child entry tagged "user-prop" records its name and value.
                            if (IsValidPrincipalProperties(de, "DelegationPermitted"))
                            {
                                u.DelegationPermitted = ga_user.DelegationPermitted;
                                ret.ChildSRO.Add(new StateResultObject(StateResultConst.SRC_SUCCESS, "DelegationPermitted: " + ga_user.DelegationPermitted, null, "user-prop"));
                            }
                            if (IsValidPrincipalProperties(de, "DisplayName"))
                            {
                                u.DisplayName = ga_user.DisplayName;
                                ret.ChildSRO.Add(new StateResultObject(StateResultConst.SRC_SUCCESS, "DisplayName: " + ga_user.DisplayName, null, "user-prop"));
                            }
                            if (IsValidPrincipalProperties(de, "EmailAddress"))
                            {
                                u.EmailAddress = ga_user.EmailAddress;
                                ret.ChildSRO.Add(new StateResultObject(StateResultConst.SRC_SUCCESS, "EmailAddress: " + ga_user.EmailAddress, null, "user-prop"));
                            }
                            if (IsValidPrincipalProperties(de, "EmployeeId"))
                            {
                                u.EmployeeId = ga_user.EmployeeId;
                                ret.ChildSRO.Add(new StateResultObject(StateResultConst.SRC_SUCCESS, "EmployeeId: " + ga_user.EmployeeId, null, "user-prop"));
                            }
                            if (IsValidPrincipalProperties(de, "Enabled"))
                            {
                                // Enabled goes through Convert.ToBoolean, so its value must
                                // convert to a bool. For example, "true" or "False" converts,
                                // while other text throws and leaves the later properties unset.
                                u.Enabled = Convert.ToBoolean(ga_user.Enabled);
                                ret.ChildSRO.Add(new StateResultObject(StateResultConst.SRC_SUCCESS, "Enabled: " + ga_user.Enabled, null, "user-prop"));
                            }
                            if (IsValidPrincipalProperties(de, "GivenName"))
                            {
                                u.GivenName = ga_user.GivenName;
                                ret.ChildSRO.Add(new StateResultObject(StateResultConst.SRC_SUCCESS, "GivenName: " + ga_user.GivenName, null, "user-prop"));
                            }
                            if (IsValidPrincipalProperties(de, "HomeDirectory"))
                            {
                                u.HomeDirectory = ga_user.HomeDirectory;
                                ret.ChildSRO.Add(new StateResultObject(StateResultConst.SRC_SUCCESS, "HomeDirectory: " + ga_user.HomeDirectory, null, "user-prop"));
                            }
                            if (IsValidPrincipalProperties(de, "HomeDrive"))
                            {
                                u.HomeDrive = ga_user.HomeDrive;
                                ret.ChildSRO.Add(new StateResultObject(StateResultConst.SRC_SUCCESS, "HomeDrive: " + ga_user.HomeDrive, null, "user-prop"));
                            }
                            if (IsValidPrincipalProperties(de, "MiddleName"))
                            {
                                u.MiddleName = ga_user.MiddleName;
                                ret.ChildSRO.Add(new StateResultObject(StateResultConst.SRC_SUCCESS, "MiddleName: " + ga_user.MiddleName, null, "user-prop"));
                            }
                            if (IsValidPrincipalProperties(de, "PasswordNeverExpires"))
                            {
                                // When this check passes, the ga_user value replaces the
                                // flag_pwd_not_change value set before the first Save. It is
                                // written at the second Save.
                                u.PasswordNeverExpires = ga_user.PasswordNeverExpires;
                                ret.ChildSRO.Add(new StateResultObject(StateResultConst.SRC_SUCCESS, "PasswordNeverExpires: " + ga_user.PasswordNeverExpires, null, "user-prop"));
                            }
                            if (IsValidPrincipalProperties(de, "PasswordNotRequired"))
                            {
                                u.PasswordNotRequired = ga_user.PasswordNotRequired;
                                ret.ChildSRO.Add(new StateResultObject(StateResultConst.SRC_SUCCESS, "PasswordNotRequired: " + ga_user.PasswordNotRequired, null, "user-prop"));
                            }
                            if (IsValidPrincipalProperties(de, "SamAccountName"))
                            {
                                u.SamAccountName = ga_user.SamAccountName;
                                ret.ChildSRO.Add(new StateResultObject(StateResultConst.SRC_SUCCESS, "SamAccountName: " + ga_user.SamAccountName, null, "user-prop"));
                            }
                            if (IsValidPrincipalProperties(de, "ScriptPath"))
                            {
                                u.ScriptPath = ga_user.ScriptPath;
                                ret.ChildSRO.Add(new StateResultObject(StateResultConst.SRC_SUCCESS, "ScriptPath: " + ga_user.ScriptPath, null, "user-prop"));
                            }
                            if (IsValidPrincipalProperties(de, "SmartcardLogonRequired"))
                            {
                                u.SmartcardLogonRequired = ga_user.SmartcardLogonRequired;
                                ret.ChildSRO.Add(new StateResultObject(StateResultConst.SRC_SUCCESS, "SmartcardLogonRequired: " + ga_user.SmartcardLogonRequired, null, "user-prop"));
                            }
                            if (IsValidPrincipalProperties(de, "Surname"))
                            {
                                u.Surname = ga_user.Surname;
                                ret.ChildSRO.Add(new StateResultObject(StateResultConst.SRC_SUCCESS, "Surname: " + ga_user.Surname, null, "user-prop"));
                            }
                            if (IsValidPrincipalProperties(de, "UserCannotChangePassword"))
                            {
                                // As with PasswordNeverExpires, a passing check lets ga_user
                                // replace the earlier flag_pwd_not_change value.
                                u.UserCannotChangePassword = ga_user.UserCannotChangePassword;
                                ret.ChildSRO.Add(new StateResultObject(StateResultConst.SRC_SUCCESS, "UserCannotChangePassword: " + ga_user.UserCannotChangePassword, null, "user-prop"));
                            }
                            if (IsValidPrincipalProperties(de, "UserPrincipalName"))
                            {
                                u.UserPrincipalName = ga_user.UserPrincipalName;
                                ret.ChildSRO.Add(new StateResultObject(StateResultConst.SRC_SUCCESS, "UserPrincipalName: " + ga_user.UserPrincipalName, null, "user-prop"));
                            }
                            if (IsValidPrincipalProperties(de, "VoiceTelephoneNumber"))
                            {
                                u.VoiceTelephoneNumber = ga_user.VoiceTelephoneNumber;
                                ret.ChildSRO.Add(new StateResultObject(StateResultConst.SRC_SUCCESS, "VoiceTelephoneNumber: " + ga_user.VoiceTelephoneNumber, null, "user-prop"));
                            }
                            if (IsValidPrincipalProperties(de, "PermittedLogonTimes"))
                            {
                                // The logon times arrive as tab-separated decimal byte values. For
                                // example, "0\t255\t128" becomes the bytes 0, 255 and 128. A null
                                // field makes Split throw.
                                string[] logonTimes = ga_user.PermittedLogonTimes.Split('\t');

                                // Split always returns at least one element, so the real guard is
                                // the empty first element that an empty field produces. An empty
                                // field leaves the property unset and adds no child entry.
                                if (logonTimes.Length > 0 && logonTimes[0] != "")
                                {
                                    // The array has one byte per tab-separated item. An item
                                    // outside 0 to 255, or an empty item in the middle such as in
                                    // "1\t\t2", makes Convert.ToByte throw.
                                    byte[] logonBytes = new byte[logonTimes.Length];

                                    for (int i = 0; i < logonTimes.Length; i++)
                                    {
                                        logonBytes[i] = Convert.ToByte(logonTimes[i]);
                                    }

                                    u.PermittedLogonTimes = logonBytes;
                                    ret.ChildSRO.Add(new StateResultObject(StateResultConst.SRC_SUCCESS, "PermittedLogonTimes: " + ga_user.PermittedLogonTimes, null, "user-prop"));

                                }
                            }
                            if (IsValidPrincipalProperties(de, "PermittedWorkstations"))
                            {
                                // Теперь необходимо записать пользователю все адреса, где он может регистрироваться
                                string[] workstations = ga_user.PermittedWorkstations.Split('\t');

                                // Uses the same guard as the logon times: an empty field adds no
                                // workstation and no child entry.
                                if (workstations.Length > 0 && workstations[0] != "")
                                {
                                    foreach (string workstation in workstations)
                                    {
                                        // Each entry is trimmed before it is added. Each added
                                        // workstation also adds its own child entry, whose message
                                        // shows the whole tab-separated field.
                                        u.PermittedWorkstations.Add(workstation.Trim());
                                        ret.ChildSRO.Add(new StateResultObject(StateResultConst.SRC_SUCCESS, "PermittedWorkstations: " + ga_user.PermittedWorkstations, null, "user-prop"));
                                    }
                                }
                            }
                        }

                        // The second Save writes every property set since the first Save. A value
                        // the store rejects throws here and is reported through the catch.
                        u.Save();
                    }
                }

                ret.State = StateResultConst.SRC_SUCCESS;
                ret.Message = ret.Message + user_name;
                ret.Result = send_ret;
                ret.TypeResult = send_ret.GetType();
            }
            catch (Exception ex)
            {
                // Message is rebuilt with the user name in front. Child entries added before the
                // failure stay in ChildSRO, so the caller can see which properties were applied.
                ret.Message = "User: " + user_name + ". " + ret.Message + ex.ToString();
                ret.State = StateResultConst.SRC_ERROR_EXEC;
            }

            return ret;
        }

        /// <summary>
        /// checking the existence of the group on the host
        /// </summary>
        /// <param name="group_name">name of the group</param>
        /// <param name="ctui">host access settings</param>
        /// <returns></returns>
        public static StateResultObject GroupExist(string group_name, ConnectToUserInfo ctui)
        {
            // The result starts as SRC_NOT_FOUND with a "Not found" message. It changes to
            // SRC_EXIST only when the search returns a principal, and to SRC_ERROR_EXEC on any
            // exception.
            StateResultObject ret = new StateResultObject(StateResultConst.SRC_ERROR_EXEC, "", null, "");
            ret.State = StateResultConst.SRC_NOT_FOUND;
            ret.ItemDescription = SysAppInfo.GetMethodName();
            ret.Message = "Not found group : " + group_name;
            try
            {
                // A null ctui throws here, inside the try, so it comes back as an error result
                // rather than an exception.
                if (ctui.IsServerCore)
                {
                    // The WMI result replaces ret completely, including its message,
                    // ItemDescription and state.
                    ret = GroupExistByWMI(group_name, ctui);
                }
                else
                {
                    using (PrincipalContext pc = CtxHost.GetPrincipalContext(ctui))
                    {
                        using GroupPrincipal gp = new GroupPrincipal(pc);
                        // Setting only Name makes the searcher look for a group with exactly that
                        // name. FindOne returns the first match or null.
                        gp.Name = group_name;

                        using PrincipalSearcher ps = new PrincipalSearcher() { QueryFilter = gp };
                        using Principal pu = ps.FindOne();

                        // A null search result keeps the SRC_NOT_FOUND state and message set at
                        // the start.
                        if (pu != null)
                        {
                            ret.State = StateResultConst.SRC_EXIST;
                            ret.Message = "Found group : " + group_name;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Result holds the exception object itself, and TypeResult holds its runtime type,
                // so callers can inspect it.
                ret.State = StateResultConst.SRC_ERROR_EXEC;
                ret.Message = "ERROR - found group on host: " + group_name + ", " + ex.ToString();
                ret.Result = ex;
                ret.TypeResult = ex.GetType();
            }

            return ret;
        }

        /// <summary>
        /// Prepares a value for a single-quoted WQL string literal by doubling backslashes and
        /// putting a backslash before each apostrophe. For example, O'Neil becomes O\'Neil and a\b
        /// becomes a\\b. Backslashes must be handled first, or the backslash added before an
        /// apostrophe would be doubled as well. A null or empty value comes back unchanged.
        /// </summary>
        private static string EscapeWql(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// checking the existence of the group on the host for Server Core
        /// </summary>
        /// <param name="group"></param>
        /// <param name="ctui"></param>
        /// <returns></returns>
        public static StateResultObject GroupExistByWMI(string group, ConnectToUserInfo ctui)
        {
            // Gives the same three outcomes as GroupExist, found, not found or error, but by
            // querying Win32_Group over WMI with the credentials from ctui.
            StateResultObject ret = new StateResultObject(StateResultConst.SRC_ERROR_EXEC, "", null, "");
            ret.State = StateResultConst.SRC_NOT_FOUND;
            ret.ItemDescription = SysAppInfo.GetMethodName();
            ret.Message = "Not find group : " + group;
            try
            {
                WMI wm = new WMI(ctui.Srv, ctui.Usr, ctui.Pwd);

                // Only SRC_ERROR_EXEC counts as failure at each step. Any other state lets the
                // method go on to the query.
                StateResultObject sr1 = wm.Connect("");
                if (sr1.State != StateResultConst.SRC_ERROR_EXEC)
                {
                    // The group name is escaped because it sits inside quotes in the WHERE clause.
                    // Only sid is selected, which is enough to test existence.
                    sr1 = wm.GetCollection("SELECT sid FROM Win32_Group WHERE Name='" + EscapeWql(group) + "'");
                    if (sr1.State != StateResultConst.SRC_ERROR_EXEC)
                    {
                        var mgc1 = (ManagementObjectCollection)sr1.Result;

                        foreach (ManagementObject mo in mgc1)
                        {
                            // The first returned instance with a non-null sid marks the group as
                            // found and stops the loop. An empty collection keeps SRC_NOT_FOUND.
                            if (mo["sid"] != null)
                            {
                                ret.State = StateResultConst.SRC_EXIST;
                                ret.Message = "Find group [" + group + "]. OK";
                                break;
                            }
                        }


                    }
                }
                // A failed WMI connection or query is an error, not a missing account.
                if (sr1.State == StateResultConst.SRC_ERROR_EXEC)
                {
                    // sr1 holds the last step that ran, so its Message explains whether the
                    // connection or the query failed.
                    ret.State = StateResultConst.SRC_ERROR_EXEC;
                    ret.Message = "ERROR WMI - found group on host: " + group + ", " + sr1.Message;
                }
            }
            catch (Exception ex)
            {
                ret.State = StateResultConst.SRC_ERROR_EXEC;
                ret.Message = "ERROR WMI - found group on host: " + group + ", " + ex.ToString();
                ret.Result = ex;
                ret.TypeResult = ex.GetType();
            }

            return ret;
        }

        /// <summary>
        /// Returns the text after the first separator that follows the first case-insensitive match
        /// of name, with every backslash and double quote removed. For example, with data
        /// Win32_Group.Domain="PC",Name="Admins", the match on Name is followed by =, and the tail
        /// "Admins" loses its quotes to give Admins. It returns "" when either search fails.
        /// </summary>
        public static string ExtractValueByName(string name, string separator, string data)
        {
            string ret = "";

            // A match at position 0 is treated as not found, since the test below needs pos > 0;
            // the WMI paths checked here always begin with the class name, so this is not hit
            // there. data must not be null.
            var pos = data.IndexOf(name, StringComparison.OrdinalIgnoreCase);

            if (pos > 0)
            {

                // The separator search starts at the name match, so a separator before it is
                // ignored. Everything after the separator is kept, including any text that follows
                // the value.
                pos = data.IndexOf(separator, pos);

                if (pos > 0)
                {
                    ret = data.Substring(pos + 1);
                    // Removing characters only cleans WMI path quoting. Any backslash or quote
                    // that belongs to the value itself is lost as well.
                    ret = ret.Replace(@"\", "");
                    ret = ret.Replace("\"", "");
                }
            }

            return ret;
        }

        /// <summary>
        /// Find user in group on server Core
        /// </summary>
        /// <param name="user"></param>
        /// <param name="group"></param>
        /// <param name="ctui"></param>
        /// <returns></returns>
        public static StateResultObject UserExistInGroupByWMI(string user, string group, ConnectToUserInfo ctui)
        {
            // Reads every group-membership association over WMI and compares names on the client,
            // returning the same found, not found or error outcomes as the other WMI checks.
            StateResultObject ret = new StateResultObject(StateResultConst.SRC_ERROR_EXEC, "", null, "");
            ret.State = StateResultConst.SRC_NOT_FOUND;
            ret.ItemDescription = SysAppInfo.GetMethodName();
            ret.Message = "Not found user [" + user + "] in group [" + group + "]";
            try
            {
                WMI wm = new WMI(ctui.Srv, ctui.Usr, ctui.Pwd);

                StateResultObject sr1 = wm.Connect("");
                if (sr1.State != StateResultConst.SRC_ERROR_EXEC)
                {
                    // Win32_GroupUser is read with no WHERE clause, so every membership on the
                    // host is fetched and filtered in the loop below. The work grows with the
                    // total number of memberships.
                    sr1 = wm.GetCollection("SELECT GroupComponent,PartComponent FROM Win32_GroupUser");

                    if (sr1.State != StateResultConst.SRC_ERROR_EXEC)
                    {
                        foreach (ManagementObject mo in (ManagementObjectCollection)sr1.Result)
                        {
                            if (mo["PartComponent"] != null && mo["GroupComponent"] != null)
                            {
                                // Only the value after name= is compared. The Domain part of each
                                // path is not checked, and membership is checked directly with no
                                // nesting.
                                var user_from_wmi = ExtractValueByName("name", "=", (string)mo["PartComponent"]);
                                var group_from_wmi = ExtractValueByName("name", "=", (string)mo["GroupComponent"]);

                                // Both names must match, ignoring case. The first matching pair
                                // marks the result as SRC_EXIST and ends the scan.
                                if (user_from_wmi.Equals(user, StringComparison.OrdinalIgnoreCase) &&
                                    group_from_wmi.Equals(group, StringComparison.OrdinalIgnoreCase))
                                {
                                    ret.State = StateResultConst.SRC_EXIST;
                                    ret.Message = "Found user [" + user + "] in group [" + group + "]";
                                    break;
                                }

                            }
                        }
                    }


                }
                // A failed WMI connection or query is an error, not a missing account.
                if (sr1.State == StateResultConst.SRC_ERROR_EXEC)
                {
                    ret.State = StateResultConst.SRC_ERROR_EXEC;
                    // sr1 holds the last step that ran, so its Message explains whether the
                    // connection or the query failed.
                    ret.Message = "ERROR WMI - found user " + user + " in group " + group + ", " + sr1.Message;
                }
            }
            catch (Exception ex)
            {
                ret.State = StateResultConst.SRC_ERROR_EXEC;
                ret.Message = "ERROR WMI - found user " + user + " in group " + group + ", " + ex.ToString();
                ret.Result = ex;
                ret.TypeResult = ex.GetType();
            }

            return ret;
        }

        /// <summary>
        /// checking the existence of a user in groups on the remote host
        /// </summary>
        /// <param name="user_name">name of the user</param>
        /// <param name="group_name">name of the group</param>
        /// <param name="ctui">host access settings</param>
        /// <returns></returns>
        public static StateResultObject UserExistInGroup(string user_name, string group_name, ConnectToUserInfo ctui)
        {
            // Same result pattern as GroupExist: the result starts as not found, changes to
            // SRC_EXIST on a member match, and reports SRC_ERROR_EXEC on exceptions.
            StateResultObject ret = new StateResultObject(StateResultConst.SRC_ERROR_EXEC, "", null, "");
            ret.State = StateResultConst.SRC_NOT_FOUND;
            ret.ItemDescription = SysAppInfo.GetMethodName();
            ret.Message = "Not found user [" + user_name + "] in group [" + group_name + "]";
            try
            {
                if (ctui.IsServerCore)
                {
                    // For Server Core the WMI path replaces ret and checks direct memberships
                    // only, while the branch below also includes nested groups.
                    ret = UserExistInGroupByWMI(user_name, group_name, ctui);
                }
                else
                {

                    using (PrincipalContext pc = CtxHost.GetPrincipalContext(ctui))
                    {
                        using GroupPrincipal gp = new GroupPrincipal(pc);
                        gp.Name = group_name;

                        // FindOne with a filter that sets only Name finds the first principal of
                        // that type with that name.
                        using PrincipalSearcher ps = new PrincipalSearcher() { QueryFilter = gp };
                        GroupPrincipal pu = ps.FindOne() as GroupPrincipal;

                        if (pu != null)
                        {
                            // The using disposes the found group after its members have been
                            // listed.
                            using (GroupPrincipal dp = pu)
                            {
                                // GetMembers(true) expands nested groups, so a user who belongs
                                // through an inner group also counts. The match is on Name only
                                // and ignores case.
                                foreach (Principal p in dp.GetMembers(true))
                                {
                                    if (p.Name.Equals(user_name, StringComparison.OrdinalIgnoreCase))
                                    {
                                        ret.State = StateResultConst.SRC_EXIST;
                                        ret.Message = "Found user [" + user_name + "] in group [" + group_name + "]";
                                        break;
                                    }
                                }

                            }

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ret.State = StateResultConst.SRC_ERROR_EXEC;
                ret.Message = "ERROR - found user " + user_name + " in group " + group_name + ", " + ex.ToString();
                ret.Result = ex;
                ret.TypeResult = ex.GetType();
            }

            return ret;
        }

        // Support ServerCore
        public static StateResultObject UserExistByWMI(string user_name, ConnectToUserInfo ctui)
        {
            // The result starts with the message "Find user : name". When a user is found, ". OK"
            // is appended and the state becomes SRC_EXIST. When not, the same text stays with
            // SRC_NOT_FOUND.
            StateResultObject ret = new StateResultObject(StateResultConst.SRC_ERROR_EXEC, "", null, "");
            ret.State = StateResultConst.SRC_NOT_FOUND;
            ret.ItemDescription = SysAppInfo.GetMethodName();
            ret.Message = "Find user : " + user_name;
            try
            {
                WMI wm = new WMI(ctui.Srv, ctui.Usr, ctui.Pwd);

                StateResultObject sr1 = wm.Connect("");
                if (sr1.State != StateResultConst.SRC_ERROR_EXEC)
                {
                    // The escaped user name is placed inside the quoted literal. Only sid is
                    // selected, which is enough to test existence.
                    sr1 = wm.GetCollection("SELECT sid FROM Win32_UserAccount WHERE Name='" + EscapeWql(user_name) + "'");
                    if (sr1.State != StateResultConst.SRC_ERROR_EXEC)
                    {
                        var mgc1 = (ManagementObjectCollection)sr1.Result;

                        // The first returned account with a non-null sid counts as found. No
                        // returned rows keeps SRC_NOT_FOUND.
                        foreach (ManagementObject mo in mgc1)
                        {
                            if (mo["sid"] != null)
                            {
                                ret.State = StateResultConst.SRC_EXIST;
                                ret.Message += ". OK";
                                break;
                            }
                        }


                    }
                }


                // A failed WMI connection or query is an error, not a missing account.
                if (sr1.State == StateResultConst.SRC_ERROR_EXEC)
                {
                    // sr1 holds the last step that ran, so its Message explains whether the
                    // connection or the query failed.
                    ret.State = StateResultConst.SRC_ERROR_EXEC;
                    ret.Message = "ERROR WMI - found user on host: " + user_name + ", " + sr1.Message;
                }
            }
            catch (Exception ex)
            {
                ret.State = StateResultConst.SRC_ERROR_EXEC;
                ret.Message = "ERROR WMI - found user on host: " + user_name + ", " + ex.ToString();
                ret.Result = ex;
                ret.TypeResult = ex.GetType();
            }

            return ret;
        }

        /// <summary>
        /// checking the existence of the user on the host
        /// </summary>
        /// <param name="user_name">name of the user</param>
        /// <param name="ctui">host access settings</param>
        /// <returns></returns>
        public static StateResultObject UserExist(string user_name, ConnectToUserInfo ctui)
        {
            // Same result pattern as UserExistByWMI, so both paths give matching message text: ".
            // OK" is appended on success.
            StateResultObject ret = new StateResultObject(StateResultConst.SRC_ERROR_EXEC, "", null, "");
            ret.State = StateResultConst.SRC_NOT_FOUND;
            ret.ItemDescription = SysAppInfo.GetMethodName();
            ret.Message = "Find user : " + user_name;
            try
            {
                if (ctui.IsServerCore)
                {
                    // The WMI result replaces ret in full. The message prefix set above is then
                    // lost, but the WMI method builds the same prefix.
                    ret = UserExistByWMI(user_name, ctui);
                }
                else
                {
                    using (PrincipalContext pc = CtxHost.GetPrincipalContext(ctui))
                    {
                        using UserPrincipal up = new UserPrincipal(pc);
                        // Поиск
                        up.Name = user_name;

                        using PrincipalSearcher ps = new PrincipalSearcher() { QueryFilter = up };
                        using Principal pu = ps.FindOne();

                        // A null search result leaves SRC_NOT_FOUND and the original message.
                        if (pu != null)
                        {
                            ret.State = StateResultConst.SRC_EXIST;
                            ret.Message += ". OK";
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ret.State = StateResultConst.SRC_ERROR_EXEC;
                ret.Message = "ERROR - found user on host: " + user_name + ", " + ex.ToString();
                ret.Result = ex;
                ret.TypeResult = ex.GetType();
            }

            return ret;
        }

        /// <summary>
        /// adding a user to the group on the remote host
        /// </summary>
        /// <param name="user_name">name of the user</param>
        /// <param name="group_name">name of the group</param>
        /// <param name="ctui">host access settings</param>
        /// <returns></returns>
        public static StateResultObject AddUserToGroup(string user_name, string group_name, ConnectToUserInfo ctui)
        {
            // The result starts as SRC_ERROR_NOT_SEND, and that state stays when the group is not
            // found. A missing group therefore reports SRC_ERROR_NOT_SEND with the message "User :
            // name", not SRC_NOT_FOUND.
            StateResultObject ret = new StateResultObject(StateResultConst.SRC_ERROR_EXEC, "", null, "");
            ret.State = StateResultConst.SRC_ERROR_NOT_SEND;
            ret.ItemDescription = SysAppInfo.GetMethodName();
            ret.Message = "User : " + user_name;
            try
            {
                using (PrincipalContext pc = CtxHost.GetPrincipalContext(ctui))
                {
                    using GroupPrincipal gp = new GroupPrincipal(pc);
                    // The filter sets only the group name. FindOne returns the first group with
                    // that name, or null.
                    gp.Name = group_name;

                    using PrincipalSearcher ps = new PrincipalSearcher() { QueryFilter = gp };
                    using GroupPrincipal pu = ps.FindOne() as GroupPrincipal;

                    if (pu != null)
                    {
                        // здесь можно указывать тип учетной записи
                        pu.Members.Add(pc, IdentityType.SamAccountName, user_name);
                        // Only this Save writes the membership change to the store. Without it the
                        // added member would be discarded when the group is disposed.
                        pu.Save();
                        ret.State = StateResultConst.SRC_SUCCESS;
                        ret.Message = "Added.";
                    }
                }
            }
            catch (Exception ex)
            {
                // The message names both the user and the group, so a failed call can be traced
                // without the input parameters.
                ret.State = StateResultConst.SRC_ERROR_EXEC;
                ret.Message = "ERROR - add user to group: " + user_name + "," + group_name + ", " + ex.ToString();
                ret.Result = ex;
                ret.TypeResult = ex.GetType();
            }
            return ret;
        }

        /// <summary>
        /// getting user from pools
        /// </summary>
        /// <param name="pools"></param>
        /// <returns></returns>
        public static List<MigrateUserItem> GetUsersFromPools(List<IIsConfigPool> pools)
        {
            // Collects pool identity user names. For each pool, nodes whose schema path contains
            // "processModel" give their userName attributes. Each non-empty value becomes a POOL
            // entry, and duplicates are removed at the end.
            List<MigrateUserItem> ret = new List<MigrateUserItem>();

            foreach (IIsConfigPool pl in pools)
            {
                var userNames = GetAttrsBySchemaPath("processModel", "userName", pl.ConfigData);

                if (userNames.Count > 0)
                {
                    foreach (IIsConfigAttribute userName in userNames)
                    {
                        // Empty or null values are skipped, so a pool with no userName value gives
                        // no entry.
                        if (!string.IsNullOrEmpty(userName.Value))
                        {
                            MigrateUserItem mu = new MigrateUserItem();
                            mu.Username = userName.Value;
                            mu.TypeMigr = MigrationUserType.POOL; // application pool user

                            ret.Add(mu);
                        }
                    }
                }
            }

            // Duplicate removal ignores case and keeps the first occurrence, so "svc" from one
            // pool and "SVC" from a later pool give one entry.
            ret = RemoveDublicateMUI(ret);

            return ret;
        }

        /// <summary>
        /// copy of the list
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static List<IIsConfigSite> CopyListSiteObject(List<IIsConfigSite> s)
        {
            // Builds a new list of deep copies in the same order. A null source list throws in
            // foreach, so callers must pass a list.
            List<IIsConfigSite> ret = new List<IIsConfigSite>();

            foreach (var c in s)
            {
                ret.Add(CopySiteObject(c));
            }


            return ret;
        }

        /// <summary>
        /// copy of the list
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static List<IIsConfigPool> CopyListPoolObject(List<IIsConfigPool> s)
        {
            // Same deep copy as CopyListSiteObject, using CopyPoolObject for each element.
            List<IIsConfigPool> ret = new List<IIsConfigPool>();

            foreach (var c in s)
            {
                ret.Add(CopyPoolObject(c));
            }

            return ret;
        }

        /// <summary>
        /// copy of the IIsConfigPool
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static IIsConfigPool CopyPoolObject(IIsConfigPool source)
        {
            // Only ConfigData gets new node and attribute objects. The other members are assigned
            // directly from the source.
            IIsConfigPool ret = new IIsConfigPool();

            ret.ConfigData = CopyListConfigNodeDataObject(source.ConfigData);
            ret.Identity = source.Identity;
            ret.ManagedPipeline = source.ManagedPipeline;
            ret.PoolName = source.PoolName;
            ret.Status = source.Status;
            ret.VerAspNet = source.VerAspNet;

            return ret;
        }

        /// <summary>
        /// copy of the IIsConfigSite
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static IIsConfigSite CopySiteObject(IIsConfigSite source)
        {
            // Applications, ConfigData, Headers and Locations are rebuilt as new collections, so
            // changing the copy's lists leaves the source lists unchanged. Scalar and string
            // members are assigned directly. Every source collection must be non-null.
            IIsConfigSite ret = new IIsConfigSite();

            ret.Applications = CopyListSiteApplictionObject(source.Applications);

            ret.ConfigData = CopyListConfigNodeDataObject(source.ConfigData);

            ret.Headers = new List<BindingHeader>();
            // Each binding header is copied field by field into a new BindingHeader, so changing a
            // copied header does not change the source header.
            foreach (var bh in source.Headers)
            {
                BindingHeader bhdr = new BindingHeader();
                bhdr.CertHash = bh.CertHash;
                bhdr.Header = bh.Header;
                bhdr.IP = bh.IP;
                bhdr.Port = bh.Port;
                bhdr.Protocol = bh.Protocol;
                bhdr.SSLFlags = bh.SSLFlags;

                ret.Headers.Add(bhdr);
            }

            ret.ID = source.ID;
            ret.IsProcessed = source.IsProcessed;
            ret.Locations = CopyLocationObject(source.Locations);
            ret.Pool = source.Pool;
            ret.PoolFromApplicationDefaults = source.PoolFromApplicationDefaults;
            ret.SiteName = source.SiteName;
            ret.State = source.State;
            ret.UsePoolFromApplicationDefaults = source.UsePoolFromApplicationDefaults;
            ret.UseSSL = source.UseSSL;
            ret.VerAspNet = source.VerAspNet;

            ret.Tag = source.Tag;

            return ret;
        }

        /// <summary>
        /// copy of the list
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static List<IIsSiteApplication> CopyListSiteApplictionObject(List<IIsSiteApplication> s)
        {
            // Builds a new list with one CopySiteApplictionObject result for each application, in
            // the same order.
            List<IIsSiteApplication> ret = new List<IIsSiteApplication>();

            foreach (var c in s)
            {
                ret.Add(CopySiteApplictionObject(c));
            }


            return ret;
        }

        /// <summary>
        /// copy of the IIsSiteApplication
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static IIsSiteApplication CopySiteApplictionObject(IIsSiteApplication s)
        {
            // Config data, locations and virtual directories are copied recursively. Name, paths
            // and Pool are assigned directly.
            return new IIsSiteApplication()
            {
                ConfigData = CopyListConfigNodeDataObject(s.ConfigData),
                Locations = CopyLocationObject(s.Locations),
                Name = s.Name,
                Path = s.Path,
                PhysicalPath = s.PhysicalPath,
                Pool = s.Pool,
                VirtualDir = CopyListVirtualDirObject(s.VirtualDir)
            };
        }

        /// <summary>
        /// copy of the list
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static List<IIsSiteVirtualDirectory> CopyListVirtualDirObject(List<IIsSiteVirtualDirectory> s)
        {
            // Builds a new list with one CopyVirtualDirObject result for each virtual directory,
            // in the same order.
            List<IIsSiteVirtualDirectory> ret = new List<IIsSiteVirtualDirectory>();

            foreach (var c in s)
            {
                ret.Add(CopyVirtualDirObject(c));
            }


            return ret;
        }

        /// <summary>
        /// copy of the IIsSiteVirtualDirectory
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static IIsSiteVirtualDirectory CopyVirtualDirObject(IIsSiteVirtualDirectory s)
        {
            // Config data and locations are copied recursively. Name, paths and Tag are assigned
            // directly.
            return new IIsSiteVirtualDirectory()
            {
                ConfigData = CopyListConfigNodeDataObject(s.ConfigData),
                Locations = CopyLocationObject(s.Locations),
                Name = s.Name,
                Path = s.Path,
                PhysicalPath = s.PhysicalPath,
                Tag = s.Tag
            };
        }

        /// <summary>
        /// copy of the locations list
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static SortedList<string, List<IIsConfigNodeData>> CopyLocationObject(SortedList<string, List<IIsConfigNodeData>> s)
        {
            // Builds a new sorted list with the same keys, each mapped to a new copy of its node
            // list. Keys are already unique in the source, so Add never finds a duplicate.
            SortedList<string, List<IIsConfigNodeData>> ret = new SortedList<string, List<IIsConfigNodeData>>();

            foreach (string k in s.Keys)
            {
                ret.Add(k, CopyListConfigNodeDataObject(s[k]));
            }

            return ret;
        }

        /// <summary>
        /// copy of the list
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static List<IIsConfigNodeData> CopyListConfigNodeDataObject(List<IIsConfigNodeData> s)
        {
            // Builds a new list with one CopyConfigNodeDataObject result for each node, in the
            // same order.
            List<IIsConfigNodeData> ret = new List<IIsConfigNodeData>();

            foreach (var c in s)
            {
                ret.Add(CopyConfigNodeDataObject(c));
            }


            return ret;
        }

        /// <summary>
        /// copy of the IIsConfigNodeData
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static IIsConfigNodeData CopyConfigNodeDataObject(IIsConfigNodeData s)
        {
            // Every copy is built with IIsConfigNodeData.NODE_CFG_LOCAL, whatever the source node
            // was built with. Only Attributes, ConfigType and IisSchemaPath are carried over.
            return new IIsConfigNodeData(IIsConfigNodeData.NODE_CFG_LOCAL)
            {
                Attributes = CopyListConfigAttributeObject(s.Attributes),
                ConfigType = s.ConfigType,
                IisSchemaPath = s.IisSchemaPath
            };
        }

        /// <summary>
        /// copy of the list
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static List<IIsConfigAttribute> CopyListConfigAttributeObject(List<IIsConfigAttribute> s)
        {
            // Builds a new list with one CopyConfigAttributeObject result for each attribute, in
            // the same order.
            List<IIsConfigAttribute> ret = new List<IIsConfigAttribute>();

            foreach (var c in s)
            {
                ret.Add(CopyConfigAttributeObject(c));
            }


            return ret;
        }

        /// <summary>
        /// copy of the IIsConfigAttribute
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static IIsConfigAttribute CopyConfigAttributeObject(IIsConfigAttribute s)
        {
            // Only Name and Value are copied into the new attribute.
            return new IIsConfigAttribute()
            {
                 Name=s.Name,
                 Value=s.Value
            };
        }

        /// <summary>
        /// getting the list of users from the FTP server
        /// </summary>
        /// <param name="ftp"></param>
        /// <returns></returns>
        public static List<MigrateUserItem> GetUsersFromFTP(List<IIsConfigSite> ftp)
        {
            // Every virtual directory of every FTP site application adds an FTP entry named after
            // the directory. Each non-empty userName attribute on nodes whose schema path contains
            // "virtualDirectory" adds an FTP_CONNECT_AS entry. Duplicates are removed at the end.
            List<MigrateUserItem> ret = new List<MigrateUserItem>();

            foreach (var f in ftp)
            {
                foreach (IIsSiteApplication app in f.Applications)
                {
                    foreach (var vdir in app.VirtualDir)
                    {
                        // Логин пользователя FTP соответствует имени vdir.Name
                        MigrateUserItem mu = new MigrateUserItem();
                        mu.Username = vdir.Name;
                        mu.TypeMigr = MigrationUserType.FTP; // FTP user

                        // The directory-name entry is added before its connect-as entries. If a
                        // connect-as name equals a directory name, the FTP entry is the one kept
                        // by duplicate removal.
                        ret.Add(mu);

                        // Можно получить имя пользователя в Авторизации по userName

                        var la = GetAttrsBySchemaPath("virtualDirectory", "userName", vdir.ConfigData);

                        if (la.Count > 0)
                        {
                            foreach (var l in la)
                            {
                                if (!string.IsNullOrEmpty(l.Value))
                                {
                                    MigrateUserItem mu1 = new MigrateUserItem();
                                    mu1.Username = l.Value;
                                    mu1.TypeMigr = MigrationUserType.FTP_CONNECT_AS; // anonymous FTP user

                                    ret.Add(mu1);
                                }
                            }
                        }


                    }
                }
            }

            ret = RemoveDublicateMUI(ret);

            return ret;
        }

        /// <summary>
        /// deleting duplicated users in the list
        /// </summary>
        /// <param name="inp"></param>
        /// <returns></returns>
        public static List<MigrateUserItem> RemoveDublicateMUI(List<MigrateUserItem> inp)
        {
            // Keeps the first entry for each Username, ignoring case, and preserves input order.
            // For example, Bob(POOL), alice(SITE) and bob(SITE) give Bob(POOL) and alice(SITE).
            // Each check scans the kept list, so the cost is quadratic in the input size.
            List<MigrateUserItem> ls = new List<MigrateUserItem>();

            foreach (MigrateUserItem p in inp)
            {
                if (!ls.Exists(x => x.Username.Equals(p.Username, StringComparison.OrdinalIgnoreCase)))
                {
                    ls.Add(p);
                }
            }

            return ls;
        }

        /// <summary>
        /// deleting duplicated phys. dirs in the list
        /// </summary>
        /// <param name="inp"></param>
        /// <returns></returns>
        public static List<MigratePhysDirItem> RemoveDublicatePhysDirs(List<MigratePhysDirItem> inp)
        {
            // Same first-occurrence rule as RemoveDublicateMUI, keyed on Path and ignoring case.
            // "C:\Site" and "c:\site" count as one directory.
            List<MigratePhysDirItem> ls = new List<MigratePhysDirItem>();

            foreach (MigratePhysDirItem p in inp)
            {
                if (!ls.Exists(x => x.Path.Equals(p.Path, StringComparison.OrdinalIgnoreCase)))
                {
                    ls.Add(p);
                }
            }

            return ls;
        }

        /// <summary>
        /// Gathers password attributes from four places: site locations, application locations and
        /// virtual-directory locations under paths containing "security/authentication/", plus the
        /// first password attribute of each virtual-directory config node, whatever its path. The
        /// result is not deduplicated and keeps that traversal order.
        /// </summary>
        public static List<IIsConfigAttribute> GetPwdFromConfigSite(List<IIsConfigSite> sites)
        {
            List<IIsConfigAttribute> ret1 = new List<IIsConfigAttribute>();

            foreach (IIsConfigSite s in sites)
            {
                // locations

                foreach (string locKey in s.Locations.Keys)
                {
                    ret1.AddRange(GetAttrsBySchemaPath("security/authentication/", "password", s.Locations[locKey]));
                }

                // эта конструкция для разных версий IIS
                foreach (IIsSiteApplication sa in s.Applications)
                {
                    // locations
                    foreach (string locKeyApp in sa.Locations.Keys)
                    {
                        ret1.AddRange(GetAttrsBySchemaPath("security/authentication/", "password", sa.Locations[locKeyApp]));
                    }

                    foreach (IIsSiteVirtualDirectory vdir in sa.VirtualDir)
                    {
                        // locations
                        foreach (string loc_vir_dir in vdir.Locations.Keys)
                        {
                            ret1.AddRange(GetAttrsBySchemaPath("security/authentication/", "password", vdir.Locations[loc_vir_dir]));
                        }

                        foreach (IIsConfigNodeData nd in vdir.ConfigData)
                        {
                            // On this pass the schema path is not checked, and only the first
                            // password attribute in each node is taken.
                            var pwdAttr = nd.Attributes.Find(fa => fa.Name.Equals("password", StringComparison.OrdinalIgnoreCase));

                            if (pwdAttr != null)
                            {
                                ret1.Add(pwdAttr);
                            }
                        }
                    }
                }
            }

            return ret1;
        }

        /// <summary>
        /// getting a list of users from sites with the type of actions
        /// </summary>
        /// <param name="sites"></param>
        /// <returns></returns>
        public static List<MigrateUserItem> GetUsersFromSites(List<IIsConfigSite> sites)
        {
            // For each site, the VDIR entries from virtual-directory config nodes are added to ret
            // first. The SITE entries from authentication settings in all location levels are
            // appended afterwards.
            List<MigrateUserItem> ret = new List<MigrateUserItem>();

            foreach (IIsConfigSite s in sites)
            {
                List<IIsConfigAttribute> siteUserAttrs = new List<IIsConfigAttribute>();

                // locations
                foreach (string locKey in s.Locations.Keys)
                {
                    siteUserAttrs.AddRange(GetAttrsBySchemaPath("security/authentication/", "userName", s.Locations[locKey]));
                }

                // эта конструкция для разных версий IIS
                foreach (IIsSiteApplication sa in s.Applications)
                {
                    // locations
                    foreach (string locKeyApp in sa.Locations.Keys)
                    {
                        siteUserAttrs.AddRange(GetAttrsBySchemaPath("security/authentication/", "userName", sa.Locations[locKeyApp]));
                    }

                    foreach (IIsSiteVirtualDirectory vdir in sa.VirtualDir)
                    {
                        // locations
                        foreach (string loc_vir_dir in vdir.Locations.Keys)
                        {
                            siteUserAttrs.AddRange(GetAttrsBySchemaPath("security/authentication/", "userName", vdir.Locations[loc_vir_dir]));
                        }

                        foreach (IIsConfigNodeData nd in vdir.ConfigData)
                        {
                            // Any config node of a virtual directory is searched, whatever its
                            // schema path, and only its first userName attribute is used.
                            var userAttr = nd.Attributes.Find(fa => fa.Name.Equals("userName", StringComparison.OrdinalIgnoreCase));

                            if (userAttr != null)
                            {
                                var mu = new MigrateUserItem();
                                mu.Username = userAttr.Value;
                                mu.TypeMigr = MigrationUserType.VDIR; // virtual directory user
                                ret.Add(mu);
                            }
                        }
                    }
                }

                // The location-level user names are added as SITE only after all VDIR entries of
                // this site. A name found at both levels is therefore kept as VDIR by duplicate
                // removal.
                foreach (var siteUserAttr in siteUserAttrs)
                {
                    var mu = new MigrateUserItem();
                    mu.Username = siteUserAttr.Value;
                    mu.TypeMigr = MigrationUserType.SITE; // site user
                    ret.Add(mu);
                }
            }


            // Duplicate removal runs over all sites together, so a user who appears in several
            // sites is listed once, with the type of its first occurrence.
            ret = RemoveDublicateMUI(ret);

            return ret;
        }

        /// <summary>
        /// getting a list of configuration attributes by attribute name from the list of nodes for site, for specified path
        /// </summary>
        /// <param name="xmlpath">path whitin the file ApplicationHost.config</param>
        /// <param name="attr_name">attribute name</param>
        /// <param name="cfg_list">list of configuration attributes</param>
        /// <returns></returns>
        public static List<IIsConfigAttribute> GetAttrsBySchemaPath(string xmlpath, string attr_name, List<IIsConfigNodeData> cfg_list)
        {
            // Returns every attribute named attr_name, ignoring case, from every node whose schema
            // path contains xmlpath. The path test is a case-sensitive substring match. For
            // example, "security/authentication/" matches
            // "system.webServer/security/authentication/anonymousAuthentication". The order is
            // node order, then attribute order.
            List<IIsConfigAttribute> ret = new List<IIsConfigAttribute>();

            List<IIsConfigAttribute> list=null;

            foreach (IIsConfigNodeData d in cfg_list)
            {
                if (d.IisSchemaPath.IndexOf(xmlpath) >= 0)
                {
                    list = d.Attributes.FindAll(a => a.Name.Equals(attr_name, StringComparison.OrdinalIgnoreCase));

                    if (list != null && list.Count > 0)
                    {
                        ret.AddRange(list);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the first attribute of the node whose name matches attr, ignoring case, or null
        /// when there is none.
        /// </summary>
        public static IIsConfigAttribute GetAttrFromNode(string attr, IIsConfigNodeData node)
        {
            IIsConfigAttribute ret = null;

            ret = node.Attributes.Find(x => x.Name.Equals(attr, StringComparison.OrdinalIgnoreCase));

            return ret;
        }

        /// <summary>
        /// Takes at most one attribute per node, the first match, and skips nodes without one. The
        /// result order follows the nodes.
        /// </summary>
        public static List<IIsConfigAttribute> GetAttrsFromNodes(string attr, List<IIsConfigNodeData> nodes)
        {
            List<IIsConfigAttribute> ret = new List<IIsConfigAttribute>();
            IIsConfigAttribute found = null;

            foreach (var n in nodes)
            {
               found= n.Attributes.Find(x => x.Name.Equals(attr, StringComparison.OrdinalIgnoreCase));

               if (found !=null)
               {
                   ret.Add(found);
               }
            }


            return ret;
        }

        /// <summary>
        /// Getting a list of configuration nodes for the specified path within the ApplicationHost.config
        /// </summary>
        /// <param name="attr_name"></param>
        /// <param name="attr_val"></param>
        /// <param name="node_filter"></param>
        /// <param name="cfg_list"></param>
        /// <returns></returns>
        public static List<IIsConfigNodeData> GetConfigNodeByNameAttrValue(
            string attr_name,
            string attr_val = "",
            string node_filter = "",
            List<IIsConfigNodeData> cfg_list = null)
        {
            // Returns the nodes themselves, not their attributes. A node is kept when its schema
            // path contains node_filter and it has an attribute named attr_name whose value equals
            // attr_val, both compared ignoring case. An empty attr_val accepts any value, and an
            // empty node_filter accepts every node. cfg_list defaults to null and must be
            // supplied, or foreach throws.
            List<IIsConfigNodeData> ret = new List<IIsConfigNodeData>();

            List<IIsConfigAttribute> list = null;

            foreach (IIsConfigNodeData d in cfg_list)
            {
                if (d.IisSchemaPath.IndexOf(node_filter) >= 0 || string.IsNullOrEmpty(node_filter))
                {
                    list = d.Attributes.FindAll(a => (a.Name.Equals(attr_name, StringComparison.OrdinalIgnoreCase))
                        && (string.IsNullOrEmpty(attr_val) || a.Value.Equals(attr_val, StringComparison.OrdinalIgnoreCase)));

                    if (list != null && list.Count > 0)
                    {
                        ret.Add(d);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Getting a list of physical directories of sites in the migration format
        /// </summary>
        /// <param name="items">List of sites</param>
        /// <param name="type_path">user type. By default, use 0</param>
        /// <returns></returns>
        public static List<MigratePhysDirItem> GetPhysDirsFromMeta(List<IIsConfigSite> items, int type_path)
        {
            List<MigratePhysDirItem> ret = new List<MigratePhysDirItem>();


            // Only SITE and FTP_SERVER choose types. SITE gives SITE for application paths and
            // VDIR for directory paths. FTP_SERVER gives FTP_SERVER and FTP_USER. Any other
            // type_path leaves both types at 0.
            int appType = 0;
            int vdirType = 0;

            switch (type_path)
            {
                case MigratePhysDirType.SITE:
                    appType = MigratePhysDirType.SITE;
                    vdirType = MigratePhysDirType.VDIR;
                    break;

                case MigratePhysDirType.FTP_SERVER:
                    appType = MigratePhysDirType.FTP_SERVER;
                    vdirType = MigratePhysDirType.FTP_USER;
                    break;
            }

            foreach (IIsConfigSite s in items)
            {
                foreach (IIsSiteApplication app in s.Applications)
                {
                    MigratePhysDirItem mph1 = new MigratePhysDirItem();
                    // Environment variables are expanded with this process's environment. For
                    // example, %SystemDrive%\inetpub\wwwroot becomes C:\inetpub\wwwroot when
                    // SystemDrive is C: here.
                    mph1.Path = Environment.ExpandEnvironmentVariables(app.PhysicalPath);
                    mph1.TypeMigr = appType;
                    ret.Add(mph1);

                    // Each application's own path is added before the paths of its virtual
                    // directories. When the same path is shared, duplicate removal keeps the
                    // application type.
                    foreach (IIsSiteVirtualDirectory vd in app.VirtualDir)
                    {
                        MigratePhysDirItem mph2 = new MigratePhysDirItem();
                        mph2.Path = Environment.ExpandEnvironmentVariables(vd.PhysicalPath);
                        mph2.TypeMigr = vdirType;
                        ret.Add(mph2);
                    }
                }

            }

            ret = RemoveDublicatePhysDirs(ret);

            return ret;
        }

        public static string PasswordMake(int len = 10)
        {
            // The second argument is the minimum number of non-alphanumeric characters, so 0 still
            // allows punctuation in the result. The length must be between 1 and 128, or
            // GeneratePassword throws.
            return System.Web.Security.Membership.GeneratePassword(len, 0);
        }

        public static string NewFileName(string path, string prefix, string ext)
        {
            string ret = "";

            // Tries prefix0 to prefix9999 in order and returns the first path with no existing
            // file. For example, path C:\out, prefix log and ext txt give C:\out\log0.txt if that
            // file is absent. It returns "" when all 10000 names exist. No file is created.
            for (int i = 0; i < 10000; i++)
            {
                string nm = path + "\\" + prefix + i + "." + ext;
                if (!File.Exists(nm))
                {
                    ret = nm;
                    break;
                }
            }


            return ret;
        }

        public static bool IsValidRegex(string pattern)
        {

            // Null or empty patterns are rejected before compiling.
            if (string.IsNullOrEmpty(pattern)) return false;

            try
            {
                // Running a match on an empty input forces the pattern to compile. Bad syntax
                // throws ArgumentException and gives false. The pattern is tested as written,
                // without the backslash doubling that RegExpSuccess applies.
                Regex.Match("", pattern);
            }
            catch
            {
                return false;
            }

            return true;
        }

        public static bool RegExpSuccess(string pattern, string value)
        {
            bool ret = false;

            // Every backslash in the pattern is doubled before compiling, so each one matches a
            // literal backslash. For example, C:\temp becomes C:\\temp, which matches text
            // containing C:\temp, and \d becomes \\d, which matches a backslash followed by d.
            // Matching ignores case. A null pattern or value throws.
            Regex r = new Regex(@pattern.Replace("\\", "\\\\"), RegexOptions.IgnoreCase);
            Match m = r.Match(value);

            ret = m.Success;

            return ret;
        }

        public static string MigratePhysDirTypeToString(int t)
        {
            // Maps the MigratePhysDirType codes to display text. Any other number gives "none".
            string ret = "none";

            switch (t)
            {
                case MigratePhysDirType.UNKNOWN: ret = "Unknown"; break;
                case MigratePhysDirType.SITE: ret = "WebSite"; break;
                case MigratePhysDirType.DIR: ret = "Directory"; break;
                case MigratePhysDirType.FILE: ret = "File"; break;
                case MigratePhysDirType.VDIR: ret = "Virtual diretory"; break;
                case MigratePhysDirType.APP: ret = "Application"; break;
                case MigratePhysDirType.POOL: ret = "Pool"; break;
                case MigratePhysDirType.FTP_SERVER: ret = "FTP server"; break;
                case MigratePhysDirType.FTP_USER: ret = "FTP login"; break;
                case MigratePhysDirType.AD: ret = "ActiveDirectory"; break;
            }

            return ret;
        }

        /// <summary>
        /// Removing additional characters from the site name
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public static string GetSiteNameWithOutBracket(string n)
        {
            string ret = n;

            // Cuts the name at the first '[' or '<' and trims the rest. For example, "Default Web
            // Site [1]" becomes "Default Web Site". A name that starts with a bracket, or has
            // none, is returned unchanged and untrimmed.
            int bracketPos = n.IndexOfAny(new char[] { '[', '<' });

            if (bracketPos > 0)
            {
                ret = n.Substring(0, bracketPos).Trim();
            }

            return ret;
        }

        public static string PathToMachineConfig()
        {
            string ret = "";

            // The version text is used as a regular expression, so its '.' matches any character.
            // "4.0" therefore matches subkey names such as "4.0.30319.0".
            string version = "4.0";
            string path = "";

            try
            {
                using RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\ASP.NET");

                // If the ASP.NET key is missing, OpenSubKey returns null, GetSubKeyNames throws,
                // and the catch leaves path empty. The loop does not stop at a match, so the Path
                // value of the last matching subkey is used.
                foreach (string key_name in key.GetSubKeyNames())
                {
                    if (Regex.IsMatch(key_name, version))
                    {
                        RegistryKey rk = key.OpenSubKey(key_name);

                        using (rk)
                        {
                            path = (string)rk.GetValue("Path");
                        }
                    }
                }

            }
            catch
            {
                path = "";
            }

            // если по реестру не найден
            {
                // An empty path gives the relative name config\machine.config. That name is tested
                // against the current directory before the fallback below runs.
                string machineConfig = Path.Combine(path, @"config\machine.config");

                ret = System.IO.File.Exists(machineConfig) ? machineConfig : "";

                if (string.IsNullOrEmpty(ret))
                {
                    // When the registry route finds no existing file, the path comes from the
                    // machine configuration of the runtime running this process.
                    System.Configuration.Configuration conf = ConfigurationManager.OpenMachineConfiguration();
                    ret = conf.FilePath;
                }
            }


            return ret;
        }

        /// <summary>
        /// Receiving the list of sections from machine.config
        /// </summary>
        /// <returns></returns>
        public static List<string> GetSectionsMachineConfig()
        {
            List<string> ret = new List<string>();
            XmlDocument xd = new XmlDocument();
            // With no resolver, Load does not fetch DTDs or other external resources named in the
            // file.
            xd.XmlResolver = null;
            try
            {
                // Any failure to find or parse machine.config gives an empty list instead of an
                // exception.
                xd.Load(PathToMachineConfig());
            }
            catch
            {
                return ret;
            }
            
            // Only the first configSections element is read. Its direct children are the top-level
            // sections and section groups.
            XmlNodeList lcs = xd.GetElementsByTagName("configSections")[0].ChildNodes;

            for (int i = 0; i < lcs.Count; i++)
            {
                XmlNode section = lcs[i];
                // Top-level entries are recorded by bare name, and the recursive helper then adds
                // their descendants with full paths. For example, a sectionGroup "system.web"
                // containing section "pages" gives "system.web" and then "system.web/pages".
                ret.Add(section.Attributes["name"].Value);

                section = get_child_node_xml(section, ret);
            }

            return ret;
        }

        /// <summary>
        /// Walks the subtree depth-first and records one path for each descendant, in document
        /// order, with each parent before its children.
        /// </summary>
        private static XmlNode get_child_node_xml(XmlNode n, List<string> v)
        {
            XmlNode ret = null;

            if (n.HasChildNodes)
            {
                foreach (XmlNode c in n.ChildNodes)
                {
                    // The path names every enclosing group: a section two groups deep is recorded
                    // as "outerGroup/innerGroup/section". Every child is assumed to have a name
                    // attribute, so comment or whitespace nodes would throw.
                    string s = n.Attributes["name"].Value + "/" + c.Attributes["name"].Value;
                    // The walk starts at n's parent because s already contains n's name. For a
                    // direct child of configSections the loop body does not run, and each further
                    // group level adds one more prefix.
                    for (XmlNode p = n.ParentNode; p.Name != "configSections"; p = p.ParentNode)
                    {
                        s = p.Attributes["name"].Value + "/" + s;
                    }
                    v.Add(s);

                    // Recursing into every child reaches sections nested at any depth.
                    ret = get_child_node_xml(c, v);
                }
            }

            return ret;
        }
    }
}
