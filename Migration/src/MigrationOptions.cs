using System.Collections.Generic;
using iemtlib;
using ZALib;

/// <summary>
/// The options that SiteMigrator reads (new SiteMigrator(owner, settings)). Nothing in the
/// repository creates or fills an instance.
/// </summary>
internal sealed class MigrationOptions
{
    /// <summary>Web sites to migrate.</summary>
    public List<IIsConfigSite> WebSites;
    /// <summary>FTP sites to migrate.</summary>
    public List<IIsConfigSite> FtpSites;
    /// <summary>Application pools to migrate.</summary>
    public List<IIsConfigPool> Pools;
    /// <summary>Certificate files.</summary>
    public List<CertItemFile> CertificateFiles;
    /// <summary>Windows users to create.</summary>
    public List<GaPrincipalInfo> Users;
    /// <summary>Windows groups to create.</summary>
    public List<GaPrincipalInfo> Groups;
    /// <summary>Group memberships to add.</summary>
    public List<UsersInGroup> GroupMemberships;
    /// <summary>Excluded user names.</summary>
    public List<string> ExcludedUserNames;
    /// <summary>Migrate web sites (site users, folders, site ACLs).</summary>
    public bool MigrateWebSites;
    /// <summary>Update sites that already exist.</summary>
    public bool UpdateExistingSites;
    /// <summary>Pools: force Enable32BitAppOnWin64 (when PoolCompatibility or UsePoolIdentity).</summary>
    public bool ForcePool32Bit;
    /// <summary>Pools: force the Integrated pipeline (when PoolCompatibility or UsePoolIdentity).</summary>
    public bool ForceIntegratedPipeline;
    /// <summary>Migrate FTP (FTP users, folders, FTP ACLs).</summary>
    public bool MigrateFtp;
    /// <summary>Migrate certificates.</summary>
    public bool MigrateCertificates;
    /// <summary>Also install root certificates.</summary>
    public bool InstallRootCertificates;
    /// <summary>Full rights for site users.</summary>
    public bool FullRightsForSiteUsers;
    /// <summary>Give the fixed extra account Modify on site folders.</summary>
    public bool ModifyForExtraAccount;
    /// <summary>Full rights for FTP users.</summary>
    public bool FullRightsForFtpUsers;
    /// <summary>Always add Modify for pool identities.</summary>
    public bool ModifyForPoolIdentities;
    /// <summary>Pool-identity mode: no site users, anonymous = pool identity, pool ACLs.</summary>
    public bool UsePoolIdentity;
    /// <summary>32-bit pools when UsePoolIdentity.</summary>
    public bool PoolIdentity32Bit;
    /// <summary>Integrated pipeline when UsePoolIdentity.</summary>
    public bool PoolIdentityIntegratedPipeline;
    /// <summary>Enables the pool-compatibility step (with PoolCompatibility32Bit/PoolCompatibilityIntegratedPipeline).</summary>
    public bool PoolCompatibility;
    /// <summary>32-bit pools when PoolCompatibility.</summary>
    public bool PoolCompatibility32Bit;
    /// <summary>Integrated pipeline when PoolCompatibility.</summary>
    public bool PoolCompatibilityIntegratedPipeline;
    /// <summary>Create/update each FTP site.</summary>
    public bool MigrateFtpSites;
    /// <summary>Update FTP sites/folders that already exist.</summary>
    public bool UpdateExistingFtp;
    /// <summary>Update pools that already exist.</summary>
    public bool UpdateExistingPools;
    /// <summary>Update each site's web.config.</summary>
    public bool UpdateWebConfig;
    /// <summary>Create physical folders even without sites/FTP.</summary>
    public bool CreatePhysicalFolders;
    /// <summary>Windows group for site users (ignored if empty or the "none" marker).</summary>
    public string SiteUsersGroup;
    /// <summary>Windows group for FTP users (same rule).</summary>
    public string FtpUsersGroup;
    /// <summary>Target FTP site that receives the folders of all source FTP sites when MigrateFtpSites is off.</summary>
    public string TargetFtpSite;
}
