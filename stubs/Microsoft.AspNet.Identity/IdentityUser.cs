// Stand-in for Microsoft.AspNet.Identity.EntityFramework.IdentityUser and UserStore<TUser> (not
// served): the user record and a store that keeps the users in memory instead of an EF database.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity.EntityFramework
{
    public class IdentityUser : IUser
    {
        public IdentityUser()
        {
            Id = Guid.NewGuid().ToString();
        }

        public IdentityUser( string userName ) : this()
        {
            UserName = userName;
        }

        public virtual string Id { get; set; }

        public virtual string UserName { get; set; }

        public virtual string PasswordHash { get; set; }
    }

    public class UserStore<TUser> : IUserPasswordStore<TUser> where TUser : IdentityUser
    {
        readonly ConcurrentDictionary<string, TUser> users = new ConcurrentDictionary<string, TUser>();

        public Task CreateAsync( TUser user )
        {
            if( !users.TryAdd( user.Id, user ) )
                throw new InvalidOperationException( "A user with id " + user.Id + " exists already." );
            return Task.FromResult( 0 );
        }

        public Task<TUser> FindByIdAsync( string userId )
        {
            TUser user;
            users.TryGetValue( userId, out user );
            return Task.FromResult( user );
        }

        public Task<TUser> FindByNameAsync( string userName )
        {
            return Task.FromResult( users.Values.FirstOrDefault( u => string.Equals( u.UserName, userName, StringComparison.OrdinalIgnoreCase ) ) );
        }

        public Task SetPasswordHashAsync( TUser user, string passwordHash )
        {
            user.PasswordHash = passwordHash;
            return Task.FromResult( 0 );
        }

        public Task<string> GetPasswordHashAsync( TUser user )
        {
            return Task.FromResult( user.PasswordHash );
        }

        /// <summary>
        /// This does nothing, so the store keeps working after disposal, while the library's store
        /// throws ObjectDisposedException once disposed.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
