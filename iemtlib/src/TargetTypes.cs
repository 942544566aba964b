/*
 * Holds the plain data records and integer code sets a migration library passes around. Per-user
 * and per-path migration entries each carry a type code, a result state and a message. The other
 * records are certificate files with a root flag, resource counters, and lists pairing an
 * application with its virtual directories. Apart from list setup, counter summing and formatting,
 * these types hold no logic, so callers fill and read the fields directly.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using ZASource;
using ZALib;

namespace iemtlib
{
    public class CertItemFile
    {
        public string FileName = "";
        public X509Certificate2 Cert;
        public bool IsRoot;
    }

    public class MigrateUserItem
    {
        public string Username = "";
        public string Password = "";
        /// <summary>
        /// Holds a MigrationUserType code and stays UNKNOWN (-1) until a caller sets it.
        /// </summary>
        public int TypeMigr = MigrationUserType.UNKNOWN;
        /// <summary>
        /// Starts at NO_RESULT, an extended-constant value cast into StateResultConst.
        /// </summary>
        public StateResultConst State = (StateResultConst)StateResultConstEx.NO_RESULT;
        public String Message = "";
    }

    public class MigratePhysDirItem
    {
        public string Path = "";
        /// <summary>
        /// Uses MigratePhysDirType codes, not MigrationUserType, and the two sets number the same
        /// kinds differently: DIR is 1 here but 2 there.
        /// </summary>
        public int TypeMigr = MigratePhysDirType.UNKNOWN;
        public StateResultConst State = (StateResultConst)StateResultConstEx.NO_RESULT;
        public String Message = "";
    }

    public class CounterResource
    {
        /// <summary>
        /// These id fields carry fixed default numbers kept apart from the counts below, and no
        /// member of this class reads them.
        /// </summary>
        public Int64 idSites = 3;
        public Int64 idApps = 26;
        public Int64 idVdirs = 25;
        public Int64 idFtpLogins = 31;
        public Int64 idSSLCerts = 32;
        public Int64 idWinGroups = 35;
        public Int64 idWinUsers = 34;

        public Int64 Sites;
        public Int64 Apps;
        public Int64 Vdirs;
        public Int64 FtpLogins;
        public Int64 SSLCerts;
        public Int64 WinGroups;
        public Int64 WinUsers;

        /// <summary>
        /// Total and Format leave out the Status fields.
        /// </summary>
        public Int64 StatusSites;
        public Int64 StatusApps;
        public Int64 StatusVdirs;
        public Int64 StatusFtpLogins;
        public Int64 StatusSSLCerts;
        public Int64 StatusWinGroups;
        public Int64 StatusWinUsers;

        public Int64 Total()
        {
            // Sums only the seven counts. For example, Sites 2 and Apps 5 with the rest 0 gives 7.
            return Sites + Apps + Vdirs + FtpLogins + SSLCerts + WinGroups + WinUsers;
        }

        public string Format()
        {
            // With Sites 2, Apps 5 and the rest 0, this yields "S 2: A 5: V 0: F 0: C 0: G 0: U
            // 0".
            return string.Format("S {0}: A {1}: V {2}: F {3}: C {4}: G {5}: U {6}", Sites, Apps, Vdirs, FtpLogins, SSLCerts, WinGroups, WinUsers);
        }
    }

    public class SelectedAppVdir
    {
        public List<OneAppVdir> Apps;

        public SelectedAppVdir()
        {
            // Creating the list here lets callers add entries without a null check.
            Apps = new List<OneAppVdir>();
        }
    }

    public class OneAppVdir
    {
        /// <summary>
        /// The constructor does not set AppOne, so it stays null until assigned, while VDirs starts
        /// as an empty list.
        /// </summary>
        public IIsSiteApplication AppOne;
        public List<IIsSiteVirtualDirectory> VDirs;

        public OneAppVdir()
        {
            VDirs = new List<IIsSiteVirtualDirectory>();
        }
    }

    //-----------------------------------------------------------------------
    //             CONSTANTS
    //-----------------------------------------------------------------------

    public static class MigrMsg
    {
        public const string USER_SITE_DESCR = "IEMT: Migration anon. or site user.";
        public const string USER_POOL_DESCR = "IEMT: Migration user for pool";
        public const string USER_FTP_DESCR = "IEMT: Migration user for FTP";
        public const string GROUP_WIN_DESCR = "IEMT: Migration group for Windows";
        public const string USER_WIN_DESCR = "IEMT: Migration user for Windows";
    }

    public static class MigratePhysDirType
    {
        public const int UNKNOWN = -1;
        public const int SITE = 0;
        public const int DIR = 1;
        public const int FILE = 2;
        public const int VDIR = 3;
        public const int APP = 4;
        public const int POOL = 5;
        public const int FTP_SERVER = 6;
        public const int FTP_USER = 7;
        public const int AD = 8;
    }

    public static class MigrationUserType
    {
        /// <summary>
        /// Values do not follow declaration order: the CONNECT_AS kinds use 10 to 12, after AD at
        /// 9.
        /// </summary>
        public const int UNKNOWN = -1;
        public const int SITE = 0;
        public const int SITE_CONNECT_AS = 11;
        public const int SITEDIR = 1;
        public const int DIR = 2;
        public const int FILE = 3;
        public const int VDIR = 4;
        public const int VDIR_CONNECT_AS = 12;
        public const int APP = 5;
        public const int POOL = 6;
        public const int FTP = 7;
        public const int FTP_CONNECT_AS = 10;
        public const int WINDOWS = 8;
        public const int AD = 9;
    }
}
