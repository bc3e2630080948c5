using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace CoreUtil
{
  /// <summary>
  /// Login and password policy settings, with defaults taken from the field initialisers. Login is
  /// off, an account locks after 5 bad attempts, and passwords never expire. PasswordExpiresAfter
  /// is 30 days and only matters while PasswordNeverExpires is false. The role names default to
  /// Administrator, L1User and L2User. The OpenID strings default to empty. The parameter
  /// constructor has an empty body, so every argument it is given is ignored and each field keeps
  /// its default. To change a field, set it directly after construction. All fields are public and
  /// mutable, and none is checked, so a negative count or an empty role name is accepted as it
  /// stands.
  /// </summary>
  public class LoginSystemInf
  { 
    /// <summary>
    /// LoginSystemEnabled determines if the login system will be used.
    /// </summary>
    public bool LoginSystemEnabled = false;

    /// <summary>
    /// LockAccountAfterBadAtempts will provide the number of invalid password attempts that a user
    /// may try before their account will be locked.
    /// </summary>
    public int LockAccountAfterBadAtempts = 5;

    /// <summary>
    /// PasswordNeverExpires is a boolean to determine if the user's password will ever expire.
    /// </summary>
    public bool PasswordNeverExpires = true;

    /// <summary>
    /// PasswordExpiresAfter is the number of days that a password may be valid before it
    /// should be changed.
    /// </summary>
    public int PasswordExpiresAfter = 30;

    /// <summary>
    /// ForcePasswordChange is a boolean that will force a user to change their password
    /// when it expires.
    /// </summary>
    public bool ForcePasswordChange = false;

    /// <summary>
    /// PasswordReminder is a boolean that will determine if the user will receive a message
    /// prior to the expiration date of the password indicating that it must be changed soon.
    /// </summary>
    public bool PasswordReminder = false;

    /// <summary>
    /// ForceStrongPassword is a boolean that will determine if the user will have to create
    /// a password that has certain minimum requirements in order to prevent easy to guess passwords.
    /// </summary>
    public bool ForceStrongPassword = false;

    /// <summary>
    /// UseNoahLogin will determine if the internal Noah login system should be used to
    /// create users and passwords.
    /// </summary>
    public bool UseNoahLogin = false;

    /// <summary>
    /// UseActiveDirectory will determine if the Active Directory service should be used for
    /// determining a user's membership within a group.
    /// </summary>
    public bool UseActiveDirectory = false;
    
    /// <summary>
    /// UseOpenID will determine if the OpenID service should be used for determining a 
    /// user's membership within a group.
    /// </summary>
    public bool UseOpenID = false;   

    /// <summary>
    /// OpenIDClientId is the client identifier for OpenID.  Only used when useOpenIdOauth is true
    /// </summary>
    public string OpenIDClientId = string.Empty;
    
    /// <summary>
    /// OpenIDResource is the ressource scope for OpenID.  Only used when useOpenIdOauth is true
    /// </summary>
    public string OpenIDResource = string.Empty;
    
    /// <summary>
    /// OpenIDAuthority is the authority server for OpenID.  Only used when useOpenIdOauth is true
    /// </summary>
    public string OpenIDAuthority = string.Empty;

    /// <summary>
    /// OpenIDRedirectUrl is the ressource URL for OpenID.  Only used when useOpenIdOauth is true
    /// </summary>
    public string OpenIDRedirectUrl = string.Empty;

    /// <summary>
    /// RoleOrGroupAdministrator is the name for the administrator role/group.
    /// </summary>
    public string RoleOrGroupAdministrator = "Administrator";

    /// <summary>
    /// RoleOrGroupLevel1User is the name for the level 1 user role/group.
    /// </summary>
    public string RoleOrGroupLevel1User = "L1User";

    /// <summary>
    /// RoleOrGroupLevel2User is the name for the level 2 user role/group.
    /// </summary>
    public string RoleOrGroupLevel2User = "L2User";

    /// <summary>
    /// AllowCreateUserAtLogon is a boolean that will allow a new user to be created
    /// directly from the console log on window.
    /// </summary>
    public bool AllowCreateUserAtLogon = false;

    /// <summary>
    /// RequireExportPassword is a boolean that will require the user to enter the password
    /// when exporting files with Windows computer.
    /// </summary>
    public bool RequireExportPassword = false;

    /// <summary>
    /// RequireExportNote is a boolean that will require the user to enter a note
    /// when exporting files with Windows computer.
    /// </summary>
    public bool RequireExportNote = false;

    /// <summary>
    /// default constructor
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public LoginSystemInf()
    {
    }

    /// <summary>
    /// parameter constructor
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public LoginSystemInf(bool loginSystemEnabled,
                          int lockAccountAfterBadAtempts,
                          bool passwordNeverExpires,
                          int passwordExpiresAfter,
                          bool forcePasswordChange,
                          bool passwordReminder,
                          bool forceStrongPassword,
                          bool useNoahLogin,
                          bool useActiveDirectory,
                          bool useOpenID,
                          string openIDClientId,
                          string openIDResource,
                          string openIDAuthority,
                          string openIDRedirectUrl,
                          string roleOrGroupAdministrator,
                          string roleOrGroupLevel1User,
                          string roleOrGroupLevel2User,
                          bool allowCreateUserAtLogon,
                          bool requireExportPassword,
                          bool requireExportNote)
    {
    }

    /// <summary>
    /// Writes the settings as XML to the file, replacing it.
    /// </summary>
    public void SaveAsXml(string fileName)
    {
      using (var stream = new FileStream(fileName, FileMode.Create))
        new XmlSerializer(typeof(LoginSystemInf)).Serialize(stream, this);
    }

    /// <summary>
    /// Reads the file written by SaveAsXml. A missing file gives the default settings; a file
    /// that does not hold LoginSystemInf throws.
    /// </summary>
    public static object GetXmlSettingsAsObject(string fileName)
    {
      if (!File.Exists(fileName))
        return new LoginSystemInf();
      using (var stream = File.OpenRead(fileName))
      using (XmlReader reader = XmlReader.Create(stream))
        return CoreUtility._Deserialize(typeof(LoginSystemInf), reader);
    }
  }
}
