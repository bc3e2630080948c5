/*
 * Keeps the users in memory as one list, loaded from the JSON file at construction, and rewrites
 * the whole file on each create. Finding by id or by name searches that list. The password hash is
 * set and read on the user object itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using Newtonsoft.Json;

namespace Privevex.Noah.Api.Web.Models
{
    /// <summary>
    /// The app's own users (name and password hash), kept in a file (App_Data/Users.json) so that
    /// they last beyond the application's restarts. Users come in through api/Account/Register.
    /// </summary>
    public class ApplicationUserStore : IUserPasswordStore<ApplicationUser>
    {
        /// <summary>
        /// Serializes adding and searching, because one store serves all requests through the
        /// singleton user manager.
        /// </summary>
        private readonly object _lock = new object();
        private readonly string _file;
        private readonly List<ApplicationUser> _users;

        public ApplicationUserStore(string file)
        {
            _file = file;
            // With no file yet the store starts with an empty list, and the file is written at the
            // first create.
            _users = File.Exists(file) ? JsonConvert.DeserializeObject<List<ApplicationUser>>(File.ReadAllText(file)) : new List<ApplicationUser>();
        }

        public Task CreateAsync(ApplicationUser user)
        {
            lock (_lock)
            {
                _users.Add(user);
                File.WriteAllText(_file, JsonConvert.SerializeObject(_users));
            }
            return Task.FromResult(0);
        }

        public Task<ApplicationUser> FindByIdAsync(string userId)
        {
            lock (_lock)
                return Task.FromResult(_users.FirstOrDefault(u => u.Id == userId));
        }

        public Task<ApplicationUser> FindByNameAsync(string userName)
        {
            // Names compare ordinally without regard to case, so "Ann@x" finds a user stored as
            // "ann@x", and the first match in the list is returned.
            lock (_lock)
                return Task.FromResult(_users.FirstOrDefault(u => string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase)));
        }

        public Task SetPasswordHashAsync(ApplicationUser user, string passwordHash)
        {
            user.PasswordHash = passwordHash;
            return Task.FromResult(0);
        }

        public Task<string> GetPasswordHashAsync(ApplicationUser user)
        {
            return Task.FromResult(user.PasswordHash);
        }

        public void Dispose()
        {
        }
    }
}
