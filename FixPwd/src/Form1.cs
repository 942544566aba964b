/*
 * Loads a tab-separated password file, lets the user pick entries by type and add them to a fix
 * list, then applies each password to the matching local Windows account or IIS configuration.
 * Parsed rows go into list_parsed, which is grouped by type text into chkTypeUsers. Checking types
 * fills lstUsers, and lstUsers rows are copied into the tvFixList tree as type nodes with user
 * children. btnStart_Click walks that tree and sends each child's password to the updater for its
 * type, through ServerManager for IIS or the WinNT directory provider for accounts. Results and
 * errors are written through log_write, and no exception from the pool, virtual-directory, site or
 * account updaters reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Security.Principal;
using System.DirectoryServices;
using Microsoft.Web.Administration;
using ZALib;

namespace FixPwd
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Every accepted row of the last parsed file; cleared and refilled on each parse, and the
        /// source for add_users_by_type.
        /// </summary>
        List<PwdItem> list_parsed;
        List<PwdItem> list_run;
        /// <summary>
        /// Created in Form1_Load, so it stays null until the form has loaded.
        /// </summary>
        FileLogger log;
        public Form1()
        {
            InitializeComponent();
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Clears the sample rows added by the designer before any real data is shown.
            lstUsers.Items.Clear();
            chkTypeUsers.Items.Clear();
            list_parsed = new List<PwdItem>(); list_run = new List<PwdItem>();
            openFileDialog1.InitialDirectory = System.Windows.Forms.Application.StartupPath;
            // Fills the IIS label at startup, giving either a version string or "Not found".
            lblIIS.Text = iis_version();
            log = new FileLogger("fixpwd");
            log_write("Begin log.");
        }
        void log_write(string line)
        {
            // Writes made before Form1_Load has created the logger are dropped.
            if (log != null)
                log.Write(line);
        }
        string iis_version()
        {
            string res = "Not found";
            // Opens the key read-only; a null key means no IIS install is registered and the
            // method returns "Not found".
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\InetStp", false))
            {
                if (key != null)
                {
                    // A missing value falls back to 0, so a key without version values gives
                    // "0.0"; with MajorVersion 10 and MinorVersion 0 on a 64-bit OS the result is
                    // "10.0 x64".
                    int maj = (int)key.GetValue("MajorVersion", 0);
                    int min = (int)key.GetValue("MinorVersion", 0);
                    res = maj.ToString() + "." + min.ToString() + " " + (Environment.Is64BitOperatingSystem ? "x64" : "x32");
                }
            }
            return res;
        }

        /// <summary>
        /// Shared by both select buttons: the sender decides whether every row is checked (Select
        /// all) or unchecked (Deselect all).
        /// </summary>
        private void btnSelectAll_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in lstUsers.Items)
            {
                item.Checked = sender == btnSelectAll;
            }
        }

        private void btnClearFixList_Click(object sender, EventArgs e)
        {
            // Start is disabled because an empty fix list has nothing to run.
            tvFixList.Nodes.Clear(); btnStart.Enabled = false;
        }

        private void btnPwdFile_Click(object sender, EventArgs e)
        {
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                txtPwdFile.Text = openFileDialog1.FileName;
                open_and_parse_file();
            }

        }

        void open_and_parse_file()
        {
            // Clears the tree, user list and parsed rows before reading, so a new file fully
            // replaces the old data.
            tvFixList.Nodes.Clear(); lstUsers.Items.Clear(); list_parsed.Clear();
            string path = txtPwdFile.Text;
            if (!File.Exists(path))
                return;
            using (StreamReader sr = new StreamReader(path))
            {
                string line = "";
               
                while ((line = sr.ReadLine()) != null)
                {
                    // Each line holds user, password, state and type code, separated by tabs.
                    // Extra columns are ignored, and lines with fewer than four fields or a
                    // type code that is not a number are skipped.
                    string[] splt = line.Trim().Split('\t');
                    if (splt.Length >= 4 && short.TryParse(splt[3].Trim(), out short type_item))
                    {
                        PwdItem it = new PwdItem();
                        it.User = splt[0].Trim();
                        it.Pwd = splt[1].Trim();
                        it.State = splt[2].Trim();
                        it.TypeItem = type_item;
                        it.TypeItemText = convert_type_item(it.TypeItem);
                        // Type codes outside -1..8 convert to an empty string and the row is
                        // dropped; for example "svc\tpw\tok\t5" becomes a "pool" entry, while code
                        // 9 is skipped.
                        if(!string.IsNullOrEmpty(it.TypeItemText))
                            list_parsed.Add(it);
                    }
                }
            }
            // Each distinct type text appears once in chkTypeUsers, which is sorted by the
            // designer setting.
            List<string> list_type_user = list_parsed.Select(x => x.TypeItemText).Distinct().ToList();
            chkTypeUsers.Items.Clear();
            chkTypeUsers.Items.AddRange(list_type_user.ToArray());
        }
        /// <summary>
        /// Maps the numeric type code to the display text that btnStart_Click later switches on, so
        /// these strings must match the case labels there.
        /// </summary>
        string convert_type_item(long t)
        {
            string res = "";
            switch (t)
            {
                case -1:
                    res = "unknown";
                    break;
                case 0:
                    res = "web-site";
                    break;
                case 1:
                    res = "directory";
                    break;
                case 2:
                    res = "file";
                    break;
                case 3:
                    res = "virt-dir";
                    break;
                case 4:
                    res = "application";
                    break;
                case 5:
                    res = "pool";
                    break;
                case 6:
                    res = "ftp-server";
                    break;
                case 7:
                    res = "ftp-user";
                    break;
                case 8:
                    res = "AD or Windows user/group";
                    break;
            }

          
            return res;
        }
        /// <summary>
        /// Rebuilds lstUsers from scratch for every checked type, applying the current filter text.
        /// </summary>
        private void chkTypeUsers_MouseUp(object sender, MouseEventArgs e)
        {
            lstUsers.Items.Clear();
            for (int i = 0; i < chkTypeUsers.Items.Count; i++)
            {
                if (chkTypeUsers.GetItemChecked(i))
                    add_users_by_type(chkTypeUsers.Items[i].ToString(), txtFilter.Text);
            }
        }

        void add_users_by_type(string user_type = "", string filter = "")
        {
            // Type text is compared ordinally ignoring case against the texts produced by
            // convert_type_item.
            var find_list = list_parsed.FindAll(x => x.TypeItemText.Equals(user_type, StringComparison.OrdinalIgnoreCase));
            if (find_list != null)
            {
                foreach (var f in find_list)
                {
             
                    // The filter is a case-sensitive substring test on the user name, so "adm"
                    // matches "sadmin" but not "Admin"; an empty filter lets every user through.
                    if (f.User.IndexOf(filter) >= 0 || string.IsNullOrEmpty(filter))
                    {
                        var item = new ListViewItem(f.User);
                        item.Name = f.User;
                        item.SubItems.Add(f.TypeItemText);
                        // The PwdItem travels in the Tag so the fix list and btnStart_Click can
                        // reach its password.
                        item.Tag = f;
                        lstUsers.Items.Add(item);
                    }

                }
            }
        }

        private void chkTypeUsers_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void btnFilter_Click(object sender, EventArgs e)
        {
            // Reuses the MouseUp rebuild; the handler ignores its arguments, so nulls are passed.
            chkTypeUsers_MouseUp(null, null);
        }

        private void btnAddFixList_Click(object sender, EventArgs e)
        {
            // Takes every row currently in lstUsers; the type text in the second column becomes
            // the top-level node and the user name its child.
            foreach(ListViewItem f in lstUsers.Items)
            {
                var node = tvFixList.Nodes.Find(f.SubItems[1].Text, true);
                if(node.Length>0)
                {
                    var node_child = node[0].Nodes.Find(f.Text, true);
                    // A user already under that type node is not added again, so repeated clicks
                    // do not create duplicates.
                    if (node_child.Length == 0)
                    {
                        var new_node_child = node[0].Nodes.Add(f.Text); new_node_child.Tag = f.Tag;
                        new_node_child.Name = f.Text;
                    }
                        
                }
                else
                {
                    // Name is set to the type text so the Nodes.Find call above can locate this
                    // node on later clicks.
                    var newNode = new TreeNode(f.SubItems[1].Text); newNode.Name = f.SubItems[1].Text;
                    tvFixList.Nodes.Add(newNode);
                    var newNodeChild = newNode.Nodes.Add(f.Text); newNodeChild.Tag = f.Tag;
                    newNodeChild.Name = f.Text;
                }
                  
            }

            // Start becomes available only when the tree holds at least one type node.
            btnStart.Enabled = tvFixList.Nodes.Count > 0;
        }

        private void chkAdUsers_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            foreach(TreeNode n in tvFixList.Nodes)
            {
                foreach (TreeNode nc in n.Nodes)
                {
                    string log_str = "Type user: " + n.Text + ". " + "User: " + nc.Text + ". ";
                    string pwd = (nc.Tag as PwdItem).Pwd;
                    // Only these four type texts lead to an update; other types such as
                    // "directory", "file" or "ftp-user" log just the type and user line with no
                    // change made.
                    switch (n.Text)
                    {
                        case "unknown":
                            log_str += "NOP.";
                            break;
                        case "web-site":
                            update_user_pwd_iis_anonymouse(nc.Text, pwd);
                            break;
                        case "AD or Windows user/group":
                            update_windows_user_pwd(nc.Text, pwd);
                            break;
                        case "virt-dir":
                            update_user_pwd_virtual_dir(nc.Text, pwd);
                            break;
                        case "pool":
                            update_user_pwd_pools(nc.Text, pwd);
                            break;
                    }
                    log_write(log_str);
                }
                    
            }
            MessageBox.Show("Done!");
        }

        void update_user_pwd_pools(string user, string pwd)
        {
            string detail = "";
            try
            {
                using (ServerManager svrMgr = new ServerManager())
                {
                    Configuration config = svrMgr.GetApplicationHostConfiguration();

                    foreach (var pool in svrMgr.ApplicationPools)
                    {
                        detail = "";
                        // Only pools running under a specific user whose name matches
                        // case-insensitively get the new password.
                        if (pool.ProcessModel.IdentityType == ProcessModelIdentityType.SpecificUser && pool.ProcessModel.UserName.Equals(user, StringComparison.OrdinalIgnoreCase))
                        {
                            pool.ProcessModel.Password = pwd;
                            detail += "Pool: " + pool.Name + ". ";
                            log_write("Updated password for pool - user [" + user + "].\r\nDetails: " + detail);
                        }
                    }

                    // All pool changes are written in one commit after the loop; an exception
                    // before this point leaves nothing committed and is logged with the last pool
                    // detail.
                    svrMgr.CommitChanges();
                }
            }
            catch (Exception exx)
            {
                log_write("ERROR! Update password for pool - user [" + user + "].\r\nDetails: " + detail + "\r\nMsg: " + exx.Message);
            }

        }
        void update_user_pwd_virtual_dir(string user, string pwd)
        {
            string detail = "";
            try
            {
                using (ServerManager svrMgr = new ServerManager())
                {
                    Configuration config = svrMgr.GetApplicationHostConfiguration();

                    foreach (var site in svrMgr.Sites)
                    {
                        foreach (var app in site.Applications)
                        {
                            foreach (var vdir in app.VirtualDirectories)
                            {
                                detail = "";
                                // Compares the virtual directory's userName attribute, so only
                                // directories set to connect as that account are changed.
                                if (vdir["userName"].ToString().Equals(user, StringComparison.OrdinalIgnoreCase))
                                {
                                    vdir["password"] = pwd;
                                    detail += site.Name + " app: " + app.Path + " vdir: " + vdir.Path + "(" + vdir.PhysicalPath + "). ";
                                    log_write("Updated password for virtual dir - user [" + user + "].\r\nDetails: " + detail);
                                }
                            }
                        }
                    }

                    // One commit covers every matched virtual directory in all sites and
                    // applications.
                    svrMgr.CommitChanges();
                }
            }
            catch (Exception exx)
            {
                log_write("ERROR! Update password for virtual dir - user [" + user + "].\r\nDetails: " + detail + "\r\nMsg: " + exx.Message);
            }

        }
        void update_user_pwd_iis_anonymouse(string user, string pwd)
        {
            using (ServerManager svrMgr = new ServerManager())//Iis 7, 8, 10
            {
                Configuration config = svrMgr.GetApplicationHostConfiguration();

                foreach (var site in svrMgr.Sites)
                {
                    // Reads the anonymous-authentication section at each site's location path, so
                    // a user set for one site is matched per site.
                    ConfigurationSection authSection = config.GetSection("system.webServer/security/authentication/anonymousAuthentication", site.Name);
                    if (authSection != null)
                    {
                        if (authSection["userName"] != null)
                        {
                            if (authSection["userName"].ToString().Equals(user, StringComparison.OrdinalIgnoreCase))
                            {
                                // Each matching site is updated and committed through a separate
                                // ServerManager in upd_site_anon.
                                upd_site_anon(site.Name, user, pwd);

                            }
                        }
                    }

                }

            }
        }
        /// <summary>
        /// Writes the user name and password into the site's anonymous-authentication section and
        /// commits; any failure is logged instead of thrown.
        /// </summary>
        void upd_site_anon(string site, string user, string pwd)
        {
            try
            {
                using (ServerManager svrMgr = new ServerManager())
                {
                    Configuration config = svrMgr.GetApplicationHostConfiguration();
                    ConfigurationSection section = config.GetSection("system.webServer/security/authentication/anonymousAuthentication", site);
                    section["userName"] = user;
                    section["password"] = pwd;
                    svrMgr.CommitChanges();
                }
                log_write("Updated password for site[" + site + "] and anonymouse user [" + user + "]");
            }
            catch (Exception exx)
            {
                log_write("ERROR! Update password for site[" + site + "] and anonymouse user [" + user + "]. Msg: " + exx.Message);
            }
        }
        /// <summary>
        /// Works only on local accounts through the WinNT provider; a missing user makes Find
        /// throw, and the message is logged.
        /// </summary>
        void update_windows_user_pwd(string user, string pwd)
        {
            // Fixed label that shows up in both the success and the failure log line.
            string mode = "local server";
            try
            {
                using DirectoryEntry localMachine = new DirectoryEntry("WinNT://" + Environment.MachineName + ",Computer");
                using DirectoryEntry userEntry = localMachine.Children.Find(user, "User");
                userEntry.Invoke("SetPassword", new object[] { pwd });
                userEntry.Invoke("Put", new object[] { "UserFlags", (int)userEntry.Properties["UserFlags"].Value | 0x10000 });//PwdNeverExpires
                // SetPassword takes effect immediately, and CommitChanges persists the UserFlags
                // value set by Put: the account's flags plus PwdNeverExpires.
                userEntry.CommitChanges();
                log_write("Update password for [" + user + "]. Mode: " + mode + ". Msg: OK");
            }
            catch (Exception exx)
            {
                log_write("Update password for [" + user + "]. Mode: " + mode + ". Msg: " + exx.Message);
            }
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Marks the end of this session in the log, followed by a separator line.
            log_write("End log.");
            log_write("---");
        }
    }
}
