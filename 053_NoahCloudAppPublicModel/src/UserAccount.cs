/*
 * User accounts of a tenant and the bodies for creating and changing them, plus user roles and
 * per-user context/name/value metadata. UpdateUserAccountRequest leaves out UserName and Email;
 * the email has its own ChangeEmailRequest, and a password reset is requested by email and
 * answered with a Sent flag. Accounts and roles both carry a NoahRoleId from the shared enum.
 */
using System;
using Noah.Cloud.Common.Public.Model;

namespace Noah.Cloud.App.Public.Model
{
    /// <summary>
    /// A user of the tenant; LegacyId is the Noah 4 user id.
    /// </summary>
    public class UserAccount
    {
        public Guid Guid { get; set; }
        public int LegacyId { get; set; }
        public Guid TenantId { get; set; }
        public string UserName { get; set; }
        public string Initials { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Starts true on a new instance; no request type in this file carries it.
        /// </summary>
        public bool Active { get; set; } = true;
        /// <summary>
        /// Defaults to User, the enum's zero value, when not set.
        /// </summary>
        public NoahRoleId NoahRoleId { get; set; }
    }

    public class CreateUserAccountRequest
    {
        public string UserName { get; set; }
        public string Initials { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public NoahRoleId NoahRoleId { get; set; }
    }

    public class UpdateUserAccountRequest
    {
        public string Initials { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public NoahRoleId NoahRoleId { get; set; }
    }

    public class ChangeEmailRequest
    {
        public string Email { get; set; }
    }

    public class PasswordResetRequest
    {
        public string Email { get; set; }
    }

    public class PasswordResetResponse
    {
        public bool Sent { get; set; }
    }

    public class PagedCollectionOfUserAccount : PagedCollection<UserAccount>
    {
    }

    /// <summary>
    /// Pairs the cloud Guid with an integer LegacyId and maps the role to a NoahRoleId.
    /// </summary>
    public class UserRole
    {
        public Guid Guid { get; set; }
        public int LegacyId { get; set; }
        public string Name { get; set; }
        public NoahRoleId NoahRoleId { get; set; }
    }

    public class UserMetadata
    {
        public Guid Id { get; set; }
        public Guid UserGuid { get; set; }
        public string Context { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class CreateUserMetadataRequest
    {
        public string Context { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Only Value is sent; the entry's Context and Name are not part of the body.
    /// </summary>
    public class UpdateUserMetadataRequest
    {
        public string Value { get; set; }
    }
}
