using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Management;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;

namespace ZALib
{
    /// <summary>
    /// Account store of the target host.
    /// </summary>
    public static class CtxHost
    {
        /// <summary>
        /// A new context for the target, as MainLib builds its own: the domain when AD, else the
        /// machine, named by Dom. An empty Dom is passed as null (the current domain / this
        /// machine). The caller disposes it.
        /// </summary>
        public static PrincipalContext GetPrincipalContext(ConnectToUserInfo ctui)
        {
            return new PrincipalContext(ctui.AD ? ContextType.Domain : ContextType.Machine,
                string.IsNullOrEmpty(ctui.Dom) ? null : ctui.Dom);
        }
    }

    public static class UsrTools
    {
        /// <summary>
        /// Checks the credentials against the store: Success when valid, Failure when not (Result
        /// null) or when the check throws (Result = the exception).
        /// </summary>
        public static StateResultObject IsValidDomainUserPassword(string userName, string password, string domain, ContextType contextType)
        {
            StateResultObject sro = new StateResultObject(StateResultConst.Failure, "", null, SysAppInfo.GetMethodName());
            string who = (string.IsNullOrEmpty(domain) ? "" : domain + "\\") + userName;
            try
            {
                using (PrincipalContext pc = new PrincipalContext(contextType, domain))
                {
                    if (pc.ValidateCredentials(userName, password))
                    {
                        sro.State = StateResultConst.Success;
                        sro.Message = "Valid credentials: " + who;
                    }
                    else
                    {
                        sro.Message = "Invalid user name or password: " + who;
                    }
                }
            }
            catch (Exception ex)
            {
                sro.Message = "Credential check failed for " + who + ": " + ex.Message;
                sro.Result = ex;
                sro.TypeResult = ex.GetType();
            }
            return sro;
        }
    }

    /// <summary>
    /// System.Management session on a host (empty server = this machine). Every call returns
    /// SRC_SUCCESS or SRC_ERROR_EXEC with the exception as Result.
    /// </summary>
    public class WMI
    {
        private readonly string server;
        private readonly string user;
        private readonly string password;
        private ManagementScope scope;

        public WMI(string server, string user, string password)
        {
            this.server = server;
            this.user = user;
            this.password = password;
        }

        private bool IsLocal
        {
            get
            {
                return string.IsNullOrEmpty(server) || server == "." ||
                    server.Equals("localhost", StringComparison.OrdinalIgnoreCase) ||
                    server.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase);
            }
        }

        private static StateResultObject Error(string what, Exception ex, string method)
        {
            return new StateResultObject(StateResultConst.SRC_ERROR_EXEC, what + ": " + ex.Message, ex, method);
        }

        /// <summary>
        /// Connects to \\server\nameSpace; "" is root\cimv2. Credentials are used only for a remote
        /// server (WMI refuses them locally).
        /// </summary>
        public StateResultObject Connect(string nameSpace)
        {
            string me = SysAppInfo.GetMethodName();
            string ns = string.IsNullOrEmpty(nameSpace) ? "\\root\\cimv2" : nameSpace;
            if (!ns.StartsWith("\\"))
                ns = "\\" + ns;
            string path = "\\\\" + (IsLocal ? "." : server) + ns;
            try
            {
                ConnectionOptions options = new ConnectionOptions();
                // root\WebAdministration accepts only encrypted connections.
                options.Authentication = AuthenticationLevel.PacketPrivacy;
                if (!IsLocal && !string.IsNullOrEmpty(user))
                {
                    options.Username = user;
                    options.Password = password;
                }
                ManagementScope s = new ManagementScope(path, options);
                s.Connect();
                scope = s;
                return new StateResultObject(StateResultConst.SRC_SUCCESS, "Connected: " + path, null, me);
            }
            catch (Exception ex)
            {
                return Error("WMI connect " + path, ex, me);
            }
        }

        /// <summary>
        /// Runs a WQL query on the connected scope; Result is the ManagementObjectCollection.
        /// </summary>
        public StateResultObject GetCollection(string query)
        {
            string me = SysAppInfo.GetMethodName();
            try
            {
                if (scope == null)
                    throw new InvalidOperationException("not connected");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, new ObjectQuery(query));
                ManagementObjectCollection moc = searcher.Get();
                return new StateResultObject(StateResultConst.SRC_SUCCESS, query, moc, me);
            }
            catch (Exception ex)
            {
                return Error("WMI query " + query, ex, me);
            }
        }

        /// <summary>
        /// Sets every attribute of the node as a property of the object at managementPath (e.g.
        /// AnonymousAuthenticationSection.Path='MACHINE/WEBROOT/APPHOST',Location='Site/vdir') and
        /// saves it.
        /// </summary>
        public StateResultObject SetAttrByLocation(string managementPath, IIsConfigNodeData data)
        {
            string me = SysAppInfo.GetMethodName();
            try
            {
                if (scope == null)
                    throw new InvalidOperationException("not connected");
                if (string.IsNullOrEmpty(managementPath))
                    throw new ArgumentException("empty management path");
                using (ManagementObject mo = new ManagementObject(scope, new ManagementPath(managementPath), null))
                {
                    mo.Get();
                    foreach (IIsConfigAttribute a in data.Attributes)
                        mo[a.Name] = a.Value;
                    mo.Put();
                }
                return new StateResultObject(StateResultConst.SRC_SUCCESS,
                    "WMI set " + data.Attributes.Count + " attribute(s) on " + managementPath, null, me);
            }
            catch (Exception ex)
            {
                return Error("WMI set " + managementPath, ex, me);
            }
        }
    }

    public static class RemoteIO
    {
        /// <summary>
        /// A drive path of the server (C:\inetpub\x) as its administrative share
        /// (\\server\C$\inetpub\x). Paths without a drive letter, or an empty server, are returned
        /// unchanged.
        /// </summary>
        public static string ReplaceWindowsDisk(string path, string server)
        {
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(server) || path.Length < 2 ||
                path[1] != ':' || !char.IsLetter(path[0]))
                return path;
            return "\\\\" + server + "\\" + path[0] + "$" + path.Substring(2);
        }
    }

    /// <summary>
    /// Folder ACL grants. Exceptions go to the caller.
    /// </summary>
    public static class NtfsLib
    {
        /// <summary>
        /// Adds an Allow rule for the account on the folder; inherit → sub-folders and files too.
        /// </summary>
        public static void LocalAddDirectorySecurity(string path, string account, bool inherit, FileSystemRights rights)
        {
            InheritanceFlags flags = inherit ? InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit : InheritanceFlags.None;
            DirectorySecurity ds = Directory.GetAccessControl(path);
            ds.AddAccessRule(new FileSystemAccessRule(account, rights, flags, PropagationFlags.None, AccessControlType.Allow));
            Directory.SetAccessControl(path, ds);
        }

        /// <summary>
        /// The same on the target's folder, reached through its administrative share.
        /// </summary>
        public static void RemoteAddDirectorySecurity(ConnectToUserInfo ctui, string path, string account, bool inherit, FileSystemRights rights)
        {
            LocalAddDirectorySecurity(RemoteIO.ReplaceWindowsDisk(path, ctui.Srv), account, inherit, rights);
        }
    }

    /// <summary>
    /// Certificate installation on the target; SRO logs every Add.
    /// </summary>
    public class SSL
    {
        public List<StateResultObject> SRO = new List<StateResultObject>();

        /// <summary>
        /// Adds the certificate to the LocalMachine Root (isRoot) or My store, of \\Srv when the
        /// target is remote.
        /// </summary>
        public StateResultObject Add(X509Certificate2 cert, ConnectToUserInfo ctui, bool isRoot, string fileName)
        {
            StoreName name = isRoot ? StoreName.Root : StoreName.My;
            bool remote = ctui != null && ctui.IsRemote && !string.IsNullOrEmpty(ctui.Srv);
            string storePath = (remote ? "\\\\" + ctui.Srv + "\\" : "") + name;
            string what = fileName + " (" + (cert == null ? "" : cert.Subject) + ") -> LocalMachine\\" + storePath;
            StateResultObject sro = new StateResultObject(StateResultConst.Failure, "", null, SysAppInfo.GetMethodName());
            try
            {
                using (X509Store store = remote ? new X509Store(storePath, StoreLocation.LocalMachine)
                                                : new X509Store(name, StoreLocation.LocalMachine))
                {
                    store.Open(OpenFlags.ReadWrite);
                    store.Add(cert);
                }
                sro.State = StateResultConst.Success;
                sro.Message = "Certificate added: " + what;
            }
            catch (Exception ex)
            {
                sro.Message = "Certificate not added: " + what + ": " + ex.Message;
                sro.Result = ex;
                sro.TypeResult = ex.GetType();
            }
            SRO.Add(sro);
            return sro;
        }
    }
}
