// Stand-in for Microsoft.AspNet.Identity.UserManager<TUser> of Microsoft.AspNet.Identity.Core (not
// served): creates users with a hashed password, finds a user by name and password, and makes the
// claims identity a signed-in user carries.
using System;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity
{
    public class UserManager<TUser> : IDisposable where TUser : class, IUser
    {
        public const string IdentityProviderClaimType = "http://schemas.microsoft.com/accesscontrolservice/2010/07/claims/identityprovider";

        public UserManager( IUserStore<TUser> store )
        {
            if( store == null )
                throw new ArgumentNullException( "store" );
            Store = store;
            PasswordHasher = new PasswordHasher();
        }

        protected internal IUserStore<TUser> Store { get; set; }

        public PasswordHasher PasswordHasher { get; set; }

        IUserPasswordStore<TUser> PasswordStore
        {
            get
            {
                var passwordStore = Store as IUserPasswordStore<TUser>;
                if( passwordStore == null )
                    throw new NotSupportedException( "Store does not implement IUserPasswordStore<TUser>." );
                return passwordStore;
            }
        }

        public virtual async Task<IdentityResult> CreateAsync( TUser user, string password )
        {
            if( user == null )
                throw new ArgumentNullException( "user" );
            // The only checks are a non-blank name, a password of at least one character and a
            // free name. The library's default validators also require an alphanumeric name and at
            // least six characters.
            if( string.IsNullOrWhiteSpace( user.UserName ) )
                return new IdentityResult( "Name cannot be null or empty." );
            if( string.IsNullOrEmpty( password ) )
                return new IdentityResult( "Passwords must be at least 1 characters." );
            if( await Store.FindByNameAsync( user.UserName ).ConfigureAwait( false ) != null )
                return new IdentityResult( "Name " + user.UserName + " is already taken." );
            await PasswordStore.SetPasswordHashAsync( user, PasswordHasher.HashPassword( password ) ).ConfigureAwait( false );
            await Store.CreateAsync( user ).ConfigureAwait( false );
            return IdentityResult.Success;
        }

        public virtual Task<TUser> FindByNameAsync( string userName )
        {
            return Store.FindByNameAsync( userName );
        }

        public virtual async Task<TUser> FindAsync( string userName, string password )
        {
            TUser user = await Store.FindByNameAsync( userName ).ConfigureAwait( false );
            if( user == null )
                return null;
            string hash = await PasswordStore.GetPasswordHashAsync( user ).ConfigureAwait( false );
            return PasswordHasher.VerifyHashedPassword( hash, password ) ? user : null;
        }

        public virtual Task<ClaimsIdentity> CreateIdentityAsync( TUser user, string authenticationType )
        {
            if( user == null )
                throw new ArgumentNullException( "user" );
            // Only the id, name and provider claims are added. The library's factory also adds
            // security-stamp, role and user claims when the store supports them.
            var identity = new ClaimsIdentity( authenticationType, ClaimTypes.Name, ClaimTypes.Role );
            identity.AddClaim( new Claim( ClaimTypes.NameIdentifier, user.Id ) );
            identity.AddClaim( new Claim( ClaimTypes.Name, user.UserName ) );
            identity.AddClaim( new Claim( IdentityProviderClaimType, "ASP.NET Identity" ) );
            return Task.FromResult( identity );
        }

        public void Dispose()
        {
            Store.Dispose();
        }
    }
}
