/*
 * Drives the FixPwd main window through its named controls on a per-test copy of
 * applicationHost.config and checks the outcome in three places: the form's controls, the shared
 * fixpwd.log, and the copied XML file. The helpers find controls by name, load a tab-separated
 * password file through the form's private parser, tick type labels and press the filter button.
 * The tests then read the result back from the ListView, TreeView, log or XML. The code fixes
 * these type labels: 0 web-site, 3 virt-dir, 5 pool, 8 AD or Windows user/group and -1 unknown.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using FixPwd;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives FixPwd's main window as a user would, on a copy of the IIS stand-in's sample
    /// applicationHost.config.
    /// </summary>
    [Collection("ui")]
    public class FixPwdTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own uniquely named
        /// temp directory and config copy.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "fixpwd-" + Guid.NewGuid().ToString("N"));
        readonly string config;
        readonly Form1 form = new Form1();

        public FixPwdTests()
        {
            Directory.CreateDirectory(dir);
            config = Path.Combine(dir, "applicationHost.config");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "applicationHost.config"), config);
            // Set before the form is shown, so any configuration the form reads through this
            // variable is the per-test copy, which Attr later reads back.
            Environment.SetEnvironmentVariable("IIS_APPHOST_CONFIG", config);
            form.Show();
        }

        public void Dispose()
        {
            // A test may already have closed the form, and closing a shown modeless form disposes
            // it, so a second Close is skipped.
            if (!form.IsDisposed) form.Close();
            Directory.Delete(dir, true);
        }

        T Get<T>(string name) where T : Control
        {
            // Find searches nested containers too; Single throws when the name matches no control
            // or more than one.
            return (T)form.Controls.Find(name, true).Single();
        }

        void Click(string name)
        {
            Get<Button>(name).PerformClick();
        }

        static string Log()
        {
            // The log sits beside the test binaries and is shared by all tests, so assertions look
            // at its end or its contents rather than its whole text.
            return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fixpwd.log"));
        }

        void LoadFile(params string[] lines)
        {
            string file = Path.Combine(dir, "pwd.txt");
            File.WriteAllLines(file, lines);
            Get<TextBox>("txtPwdFile").Text = file;
            // The private parser takes no arguments and works from txtPwdFile, so the path must be
            // set before the invoke.
            typeof(Form1).GetMethod("open_and_parse_file", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, null);
        }

        /// <summary>
        /// Ticks exactly the given labels and clears all others, then presses btnFilter so the user
        /// list is rebuilt from that selection.
        /// </summary>
        void CheckTypes(params string[] labels)
        {
            var types = Get<CheckedListBox>("chkTypeUsers");
            for (int i = 0; i < types.Items.Count; i++)
                types.SetItemChecked(i, labels.Contains(types.Items[i].ToString()));
            Click("btnFilter");
        }

        string[] Users()
        {
            return Get<ListView>("lstUsers").Items.Cast<ListViewItem>().Select(x => x.Text).ToArray();
        }

        string Attr(string xpath, string name)
        {
            var doc = new XmlDocument();
            doc.Load(config);
            return ((XmlElement)doc.SelectSingleNode(xpath)).GetAttribute(name);
        }

        [Fact]
        public void LoadShowsIisVersionAndClosingEndsTheLog()
        {
            Assert.Equal("Not found", Get<Label>("lblIIS").Text);
            Assert.EndsWith("Begin log." + Environment.NewLine, Log());
            form.Close();
            // With a trailing newline the split ends in an empty element; for "…End log.\nX\n" the
            // reversed parts are "", "X", "End log.", so Skip(2) lands on the second-to-last line.
            Assert.Contains("End log.", Log().Split('\n').Reverse().Skip(2).First());
        }

        [Fact]
        public void PasswordFileListsOneCheckboxPerTypeLabel()
        {
            // Codes 0 and 5 give two labels; the two code-0 rows share one.
            LoadFile("shopanon\tp1\tSuccess\t0", "pooluser\tp2\tSuccess\t5", "other\tp3\tSuccess\t0");
            Assert.Equal(new[] { "pool", "web-site" }, Get<CheckedListBox>("chkTypeUsers").Items.Cast<object>().Select(x => x.ToString()));
            // A second file replaces the first one's rows.
            LoadFile("vdiruser\tp4\tSuccess\t3");
            Assert.Equal(new[] { "virt-dir" }, Get<CheckedListBox>("chkTypeUsers").Items.Cast<object>().Select(x => x.ToString()));
        }

        [Fact]
        public void ParsingSkipsShortLinesAndUnknownCodes()
        {
            // A three-field line and code 9 are dropped, while a fifth field after a valid code -1
            // is tolerated.
            LoadFile("short\tp\t0", "nine\tp\tSuccess\t9", "ok\tp\tSuccess\t-1\textra");
            CheckTypes("unknown");
            Assert.Equal(new[] { "unknown" }, Get<CheckedListBox>("chkTypeUsers").Items.Cast<object>().Select(x => x.ToString()));
            Assert.Equal(new[] { "ok" }, Users());
        }

        [Fact]
        public void TypesAndFilterListUsersAndBuildTheFixList()
        {
            LoadFile("shopanon\tp1\tSuccess\t0", "Shopkeeper\tp2\tSuccess\t0", "pooluser\tp3\tSuccess\t5");
            CheckTypes("web-site");
            Assert.Equal(new[] { "shopanon", "Shopkeeper" }, Users());
            Get<TextBox>("txtFilter").Text = "shop";
            CheckTypes("web-site", "pool");
            // "Shopkeeper" drops out under the "shop" filter, so the filter is expected to match
            // case-sensitively here; "pooluser" fails it as well.
            Assert.Equal(new[] { "shopanon" }, Users());

            Click("btnSelectAll");
            Assert.True(Get<ListView>("lstUsers").Items[0].Checked);
            Click("btnDeselectAll");
            Assert.False(Get<ListView>("lstUsers").Items[0].Checked);

            var tree = Get<TreeView>("tvFixList");
            Assert.False(Get<Button>("btnStart").Enabled);
            Click("btnAddFixList");
            // The second add must not duplicate the type node or its user.
            Click("btnAddFixList");
            Assert.Equal("web-site", tree.Nodes.Cast<TreeNode>().Single().Text);
            Assert.Equal("shopanon", tree.Nodes[0].Nodes.Cast<TreeNode>().Single().Text);
            Assert.True(Get<Button>("btnStart").Enabled);
            Click("btnClearFixList");
            Assert.Empty(tree.Nodes);
            Assert.False(Get<Button>("btnStart").Enabled);
        }

        [Fact]
        public void StartAppliesEachPasswordToIisAndReportsWindowsUsers()
        {
            LoadFile("shopanon\tnew1\tSuccess\t0", "vdiruser\tnew2\tSuccess\t3", "pooluser\tnew3\tSuccess\t5", "winuser\tnew4\tSuccess\t8");
            CheckTypes("web-site", "virt-dir", "pool", "AD or Windows user/group");
            Click("btnAddFixList");

            // START ends in a MessageBox: close it from a timer that runs inside its modal loop.
            var timer = new Timer { Interval = 100 };
            // Click runs synchronously and returns only when the message box closes, so the
            // timer's ticks inside the modal loop are what dismiss every form except the main one.
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                    f.Close();
            };
            timer.Start();
            Click("btnStart");
            timer.Stop();

            Assert.Equal("new1", Attr("/configuration/location[@path='Shop']/system.webServer/security/authentication/anonymousAuthentication", "password"));
            Assert.Equal("new2", Attr("//virtualDirectory[@userName='vdiruser']", "password"));
            Assert.Equal("new3", Attr("//applicationPools/add[@name='ShopPool']/processModel", "password"));
            // The Windows user is expected to be attempted in local server mode with a message
            // other than "OK".
            Assert.Contains("Update password for [winuser]. Mode: local server. Msg: ", Log());
            Assert.DoesNotContain("Update password for [winuser]. Mode: local server. Msg: OK", Log());
        }
    }
}
