using System;
using System.Collections.Generic;

namespace NoahDatabaseCoreCloud
{
    /// <summary>
    /// A preference of the tenant: its id and its data.
    /// </summary>
    [Serializable]
    public class Preference
    {
        public int Id { get; set; }
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// The name and software revision the cloud reports about itself.
    /// </summary>
    [Serializable]
    public class CloudVersionInfo
    {
        public string Name { get; set; }
        public string SoftwareRevision { get; set; }
    }

    /// <summary>
    /// The limits of the blobs the cloud takes: the largest size, and how many a month.
    /// </summary>
    [Serializable]
    public class DatabaseBlobs
    {
        public long MaxSize { get; set; }
        public int MaxCountPerMonth { get; set; }
    }

    /// <summary>
    /// A portal of the cloud the user can open.
    /// </summary>
    [Serializable]
    public class PortalInfo
    {
        public string Name { get; set; }
        public string Url { get; set; }
    }

    /// <summary>
    /// The global files the cloud keeps: the Noah JSON and the Noah DTA files.
    /// </summary>
    public enum NoahGlobalFilesType
    {
        NoahJSON,
        NoahDTA
    }

    /// <summary>
    /// A file the cloud keeps for all tenants in its latest version (Noah JSON or Noah DTA).
    /// </summary>
    [Serializable]
    public class NoahGlobalFiles
    {
        public NoahGlobalFilesType FileType { get; set; }
        public int Version { get; set; }
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// The login system of the database: its type and the built-in users it has.
    /// </summary>
    public struct LoginSystemInf
    {
        public enum Noah3LoginType
        {
            None,
            Noah,
            External
        }

        public Noah3LoginType nLoginSystemType;
        public bool bUserRapreg;
        public bool bUserNoah;
        public bool bUserGalsaza;
    }
}
