using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Fingerprint of this host, appended to the licence key sent to the licence server
/// (LicenseClient.DownloadContent).
/// </summary>
internal sealed class HostFingerprint
{
    /// <summary>The host id (machine name), set by abo().</summary>
    public string abm = string.Empty;

    /// <summary>
    /// Returns a hex SHA-256 of the machine name, OS version and processor count. May throw; the
    /// caller falls back to a placeholder.
    /// </summary>
    public string abo()
    {
        abm = Environment.MachineName;
        string source = abm + "|" + Environment.OSVersion.VersionString + "|" + Environment.ProcessorCount;
        using (SHA256 sha = SHA256.Create())
        {
            byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(source));
            StringBuilder hex = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
                hex.Append(b.ToString("x2"));
            return hex.ToString();
        }
    }
}

internal static class KeyMaterial
{
    /// <summary>
    /// The embedded licence-file key (each byte XOR 0x50 gives RSA key XML) is not in the
    /// repository, so none is returned: no licence file validates.
    /// </summary>
    public static byte[] abg()
    {
        return new byte[0];
    }
}

/// <summary>
/// Named only as the type of MigrationForm.counterClient; no member is used.
/// </summary>
internal sealed class RsaCounterClient
{
}
