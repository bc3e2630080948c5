// Stand-in for Microsoft.AspNet.Identity.IUser, IUserStore and IUserPasswordStore of
// Microsoft.AspNet.Identity.Core (not served): a user and the store UserManager works on.
using System;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity
{
    public interface IUser
    {
        string Id { get; }

        string UserName { get; set; }
    }

    public interface IUserStore<TUser> : IDisposable where TUser : class, IUser
    {
        Task CreateAsync( TUser user );

        Task<TUser> FindByIdAsync( string userId );

        Task<TUser> FindByNameAsync( string userName );
    }

    public interface IUserPasswordStore<TUser> : IUserStore<TUser> where TUser : class, IUser
    {
        Task SetPasswordHashAsync( TUser user, string passwordHash );

        Task<string> GetPasswordHashAsync( TUser user );
    }
}
