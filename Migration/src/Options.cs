using System.Collections.Generic;
using iemtlib;
using ZALib;

/// <summary>
/// The options that SiteMigrator reads (new SiteMigrator(owner, settings)). The field names are
/// the obfuscated ones its code uses; nothing in the repository creates or fills an instance.
/// </summary>
internal sealed class w
{
    /// <summary>Web sites to migrate.</summary>
    public List<IIsConfigSite> yl;
    /// <summary>FTP sites to migrate.</summary>
    public List<IIsConfigSite> ym;
    /// <summary>Application pools to migrate.</summary>
    public List<IIsConfigPool> yn;
    /// <summary>Certificate files.</summary>
    public List<CertItemFile> yo;
    /// <summary>Windows users to create.</summary>
    public List<GaPrincipalInfo> yp;
    /// <summary>Windows groups to create.</summary>
    public List<GaPrincipalInfo> yq;
    /// <summary>Group memberships to add.</summary>
    public List<UsersInGroup> yr;
    /// <summary>Excluded user names.</summary>
    public List<string> ys;
    /// <summary>Migrate web sites (site users, folders, site ACLs).</summary>
    public bool yt;
    /// <summary>Update sites that already exist.</summary>
    public bool yu;
    /// <summary>Pools: force Enable32BitAppOnWin64 (when zz or zi).</summary>
    public bool yw;
    /// <summary>Pools: force the Integrated pipeline (when zz or zi).</summary>
    public bool yx;
    /// <summary>Migrate FTP (FTP users, folders, FTP ACLs).</summary>
    public bool yy;
    /// <summary>Migrate certificates.</summary>
    public bool zb;
    /// <summary>Also install root certificates.</summary>
    public bool zc;
    /// <summary>Full rights for site users.</summary>
    public bool zd;
    /// <summary>Give the fixed extra account Modify on site folders.</summary>
    public bool ze;
    /// <summary>Full rights for FTP users.</summary>
    public bool zf;
    /// <summary>Always add Modify for pool identities.</summary>
    public bool zg;
    /// <summary>Pool-identity mode: no site users, anonymous = pool identity, pool ACLs.</summary>
    public bool zi;
    /// <summary>32-bit pools when zi.</summary>
    public bool zj;
    /// <summary>Integrated pipeline when zi.</summary>
    public bool zk;
    /// <summary>Enables the pool-compatibility step (with aaa/aab).</summary>
    public bool zz;
    /// <summary>32-bit pools when zz.</summary>
    public bool aaa;
    /// <summary>Integrated pipeline when zz.</summary>
    public bool aab;
    /// <summary>Create/update each FTP site.</summary>
    public bool aag;
    /// <summary>Update FTP sites/folders that already exist.</summary>
    public bool aah;
    /// <summary>Update pools that already exist.</summary>
    public bool aai;
    /// <summary>Update each site's web.config.</summary>
    public bool aak;
    /// <summary>Create physical folders even without sites/FTP.</summary>
    public bool aal;
    /// <summary>Windows group for site users (ignored if empty or the "none" marker).</summary>
    public string aae;
    /// <summary>Windows group for FTP users (same rule).</summary>
    public string aaf;
    /// <summary>Target FTP site that receives the folders of all source FTP sites when aag is off.</summary>
    public string aam;
}
