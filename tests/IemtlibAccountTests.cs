/*
 * Tests the Windows account jobs of iemtlib's MainLib against the in-memory account store,
 * checking the result states each job reports. The store lasts for the whole process and refuses
 * reused names, so every test builds fresh names with Fresh. The tests create users and groups,
 * probe for them, add members and copy principal properties. They run against the local machine,
 * an AD domain or Server Core settings. Results come back with two families of state names:
 * NotExist/Success/FoundHere/Info and the SRC_ constants.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using iemtlib;
using ZALib;
using Xunit;

namespace Tests
{
    /// <summary>iemtlib's Windows account jobs on the account store, which lives as long as the process: fresh names.</summary>
    public class IemtlibAccountTests
    {
        /// <summary>
        /// Default connection settings, used throughout as the local machine.
        /// </summary>
        static readonly ConnectToUserInfo Local = new ConnectToUserInfo();

        /// <summary>
        /// Prefix plus the first 10 hex digits of a GUID, e.g. "u" becomes an 11-character name
        /// like "u3f9a0c1b2e".
        /// </summary>
        static string Fresh(string kind) => kind + Guid.NewGuid().ToString("N").Substring(0, 10);

        [Fact]
        public void CreateUserOnHost_and_UserExist_results_read_under_SiteMigrator_names()
        {
            string user = Fresh("u");
            Assert.Equal(StateResultConst.NotExist, MainLib.UserExist(user, Local).State);
            Assert.Equal(StateResultConst.Success, MainLib.CreateUserOnHost(user, "Pw1!", Local, "site user").State);
            Assert.Equal(StateResultConst.FoundHere, MainLib.UserExist(user, Local).State);
            // FindPool reads the sample applicationHost.config copied beside the binaries.
            Environment.SetEnvironmentVariable("IIS_APPHOST_CONFIG",
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "applicationHost.config"));
            Assert.Equal(StateResultConst.Info, IIsMan.FindPool("DefaultAppPool", Local).State);
            // A user item has no result until a step sets one.
            Assert.False(Enum.IsDefined(typeof(StateResultConst), new MigrateUserItem().State));
        }

        [Fact]
        public void CreateGroupOnHost_creates_a_group_that_GroupExist_finds_and_GetListGroupsOnHost_lists()
        {
            string group = Fresh("g");
            Assert.Equal(StateResultConst.SRC_NOT_FOUND, MainLib.GroupExist(group, Local).State);
            Assert.Equal(StateResultConst.SRC_SUCCESS, MainLib.CreateGroupOnHost(group, "web users", Local).State);
            Assert.Equal(StateResultConst.SRC_EXIST, MainLib.GroupExist(group, Local).State);
            // Without connection settings the list is of this machine.
            StateResultObject list = MainLib.GetListGroupsOnHost();
            Assert.Equal(StateResultConst.SRC_SUCCESS, list.State);
            // Result holds the group names as a List<string>.
            Assert.Contains(group, (List<string>)list.Result);
        }

        [Fact]
        public void Users_and_groups_names_are_not_taken_twice()
        {
            string user = Fresh("u"), group = Fresh("g");
            MainLib.CreateUserOnHost(user, "Pw1!", Local);
            MainLib.CreateGroupOnHost(group, "", Local);
            // The store's Save refuses a name already held by any user or group, and the repeated
            // creation is expected to report SRC_ERROR_EXEC.
            Assert.Equal(StateResultConst.SRC_ERROR_EXEC, MainLib.CreateUserOnHost(user, "Other1!", Local).State);
            Assert.Equal(StateResultConst.SRC_ERROR_EXEC, MainLib.CreateGroupOnHost(group, "", Local).State);
        }

        [Fact]
        public void AddUserToGroup_makes_a_member_that_UserExistInGroup_finds()
        {
            // The same membership steps run under AD settings, with a domain name no other test
            // uses.
            var domain = new ConnectToUserInfo { AD = true, Dom = Fresh("corp") };
            string user = Fresh("u"), group = Fresh("g");
            MainLib.CreateUserOnHost(user, "Pw1!", domain);
            MainLib.CreateGroupOnHost(group, "", domain);
            Assert.Equal(StateResultConst.SRC_NOT_FOUND, MainLib.UserExistInGroup(user, group, domain).State);
            Assert.Equal(StateResultConst.SRC_SUCCESS, MainLib.AddUserToGroup(user, group, domain).State);
            Assert.Equal(StateResultConst.SRC_EXIST, MainLib.UserExistInGroup(user, group, domain).State);
        }

        [Fact]
        public void AddUserToGroup_reports_an_existing_member_and_an_unknown_group()
        {
            string user = Fresh("u"), group = Fresh("g"), nowhere = Fresh("g");
            MainLib.CreateUserOnHost(user, "Pw1!", Local);
            MainLib.CreateGroupOnHost(group, "", Local);
            MainLib.AddUserToGroup(user, group, Local);
            // A second add of the same member throws in PrincipalCollection.Add, which is expected
            // to surface as SRC_ERROR_EXEC.
            Assert.Equal(StateResultConst.SRC_ERROR_EXEC, MainLib.AddUserToGroup(user, group, Local).State);
            // Nothing is sent to a group that is not there.
            Assert.Equal(StateResultConst.SRC_ERROR_NOT_SEND, MainLib.AddUserToGroup(user, nowhere, Local).State);
            Assert.Equal(StateResultConst.SRC_NOT_FOUND, MainLib.UserExistInGroup(user, nowhere, Local).State);
        }

        [Fact]
        public void CreateUserOnHost_copies_the_source_properties_MakeValidPrincipalProperties_allows()
        {
            // ValidPrincipalProperties is static and shared, so it is saved here and restored in
            // finally for the other tests.
            var kept = MainLib.ValidPrincipalProperties;
            try
            {
                var source = new GaPrincipalInfo
                {
                    AccountExpirationDate = "2031-01-02", DisplayName = "Shop", Enabled = "True", PermittedLogonTimes = "1\t2\t255"
                };
                MainLib.ValidPrincipalProperties = null;
                // With no allowed-property list, no source property is copied and no child result
                // is produced.
                Assert.Empty(MainLib.CreateUserOnHost(Fresh("u"), "Pw1!", Local, "", source).ChildSRO);
                // The store hands back no directory object, so this list is what decides which
                // properties are copied.
                MainLib.ValidPrincipalProperties = MainLib.MakeValidPrincipalProperties();
                string user = Fresh("u");
                StateResultObject r = MainLib.CreateUserOnHost(user, "Pw1!", Local, "", source);
                Assert.Equal(StateResultConst.SRC_SUCCESS, r.State);
                // A filter name with no '*' matches only exactly, ignoring case, so this finds the
                // one user just made.
                var made = (UserPrincipal)new PrincipalSearcher(
                    new UserPrincipal(new PrincipalContext(ContextType.Machine)) { Name = user }).FindOne();
                Assert.Equal(new DateTime(2031, 1, 2), made.AccountExpirationDate);
                Assert.Equal("Shop", made.DisplayName);
                // The tab-separated text "1\t2\t255" is expected to become the bytes 1, 2 and 255.
                Assert.Equal(new byte[] { 1, 2, 255 }, made.PermittedLogonTimes);
                source.AccountExpirationDate = "None";
                // "None" is expected to leave the expiration date alone, with no child result for
                // it.
                Assert.DoesNotContain(MainLib.CreateUserOnHost(Fresh("u"), "Pw1!", Local, "", source).ChildSRO,
                    c => c.Message.StartsWith("AccountExpirationDate"));
                source.AccountExpirationDate = "someday";
                // An unparsable date is expected to fail the whole creation.
                Assert.Equal(StateResultConst.SRC_ERROR_EXEC, MainLib.CreateUserOnHost(Fresh("u"), "Pw1!", Local, "", source).State);
            }
            finally
            {
                MainLib.ValidPrincipalProperties = kept;
            }
        }

        [Fact]
        public void On_Server_Core_the_checks_go_through_WMI_whose_failure_reads_as_an_error()
        {
            var core = new ConnectToUserInfo { IsServerCore = true };
            string user = Fresh("u"), group = Fresh("g");
            MainLib.CreateUserOnHost(user, "Pw1!", core);
            MainLib.CreateGroupOnHost(group, "", core);
            MainLib.AddUserToGroup(user, group, core);
            var results = new[] { MainLib.UserExist(user, core), MainLib.GroupExist(group, core), MainLib.UserExistInGroup(user, group, core) };
            // ItemDescription shows that each check took its WMI path.
            Assert.Equal(new[] { "UserExistByWMI", "GroupExistByWMI", "UserExistInGroupByWMI" }, results.Select(r => r.ItemDescription));
            // WMI cannot connect here, so no "not found" is claimed, though the account store holds both.
            Assert.All(results, r => Assert.Equal(StateResultConst.SRC_ERROR_EXEC, r.State));
        }
    }
}
