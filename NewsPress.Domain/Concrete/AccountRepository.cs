using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using NewsPress.Domain.Entity;
using NewsPress.Domain.Abstract;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;

namespace NewsPress.Domain.Concrete
{
    public class AccountRepository : IAccountRepository
    {
        private NewsContext context;

        public AccountRepository(NewsContext ctx)
        {
            context = ctx;
        }  

        public static string getMd5Hash(string input)
        {
            MD5 md5Hash = MD5.Create();
            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hash.ComputeHash(System.Text.Encoding.Default.GetBytes(input));
            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            System.Text.StringBuilder sBuilder = new System.Text.StringBuilder();
            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }
            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        /// <summary>
        /// Salted PBKDF2 hash of a password, stored as "pbkdf2$salt$hash" in Base64.
        /// </summary>
        public static string getPasswordHash(string input)
        {
            byte[] salt = new byte[16];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }
            return "pbkdf2$" + Convert.ToBase64String(salt) + "$" + getPbkdf2Hash(input, salt);
        }

        private static string getPbkdf2Hash(string input, byte[] salt)
        {
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(input, salt, 10000, HashAlgorithmName.SHA256))
            {
                return Convert.ToBase64String(pbkdf2.GetBytes(32));
            }
        }

        private static bool verifyPasswordHash(string input, string hash)
        {
            // Passwords stored before salting are plain MD5; the others are checked with their salt.
            string[] parts = hash.Split('$');
            if (parts.Length == 3 && parts[0] == "pbkdf2")
                return getPbkdf2Hash(input, Convert.FromBase64String(parts[1])) == parts[2];

            // Hash the input.
            string hashOfInput = getMd5Hash(input);

            // Create a StringComparer an compare the hashes.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            if (0 == comparer.Compare(hashOfInput, hash))
                return true;
            else
                return false;
        }

        // ACCOUNT METHODS////////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Return all registered users.
        /// </summary>
        public IEnumerable<User> Users
        {
            get
            {
                return context.Users.ToArray();
            }
        }

        /// <summary>
        /// Hash the password of a new user or mark an existing one modified, save changes.
        /// </summary>
        public void SaveUsers(User user)
        {
            if (user.UserId == 0)
            {
                user.Password = getPasswordHash(user.Password);
                context.Users.Add(user);
            }
            else
            {
                context.Entry(user).State = EntityState.Modified;
            }
            context.SaveChanges();
        }

        /// <summary>
        /// Return true if user registered.
        /// </summary>
        public bool ValidateUser(string username, string password)
        {
            User user = context.Users.FirstOrDefault(f => f.Username == username);

            if (user != null)
            {
                if (user.UserRoles.FirstOrDefault(f => f.RoleName == "Block") == null)
                    return verifyPasswordHash(password, user.Password);
            }

            return false;
        }

        /// <summary>
        /// Delete user by detached object.
        /// </summary>
        public void DeleteUser(User user)
        {
            context.Entry(user).State = EntityState.Deleted;
            context.SaveChanges();
        }

        /// <summary>
        /// Return user by username, null if there is none.
        /// </summary>
        public User GetUserByName(string username)
        {
            return context.Users.FirstOrDefault(f => f.Username.ToUpper() == username.ToUpper());
        }

        /// <summary>
        /// Replace password with new password.
        /// </summary>
        public void ChangePassword(string username, string newpassword)
        {
            User user = GetUserByName(username);
            user.Password = getPasswordHash(newpassword);
            context.Entry(user).State = EntityState.Modified;
            context.SaveChanges();
        }

        //ROLE METHODS/////////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Return all registered roles.
        /// </summary>
        public IEnumerable<UserRole> Roles
        {
            get
            {
                return context.Roles.ToArray();
            }
        }

        /// <summary>
        /// Add the role if its name is unique.
        /// </summary>
        public void CreateRole(string role)
        {
            if (context.Roles.FirstOrDefault(f => f.RoleName.ToUpper() == role.ToUpper()) == null)
            {
                context.Roles.Add(new UserRole { RoleName = role });
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Find role by name and delete.
        /// </summary>
        public bool DeleteRole(string role)
        {
            UserRole userRole = context.Roles.FirstOrDefault(f => f.RoleName.ToUpper() == role.ToUpper());

            if (userRole != null)
            {
                context.Entry(userRole).State = EntityState.Deleted;
                context.SaveChanges();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Selects users by role and username.
        /// </summary>
        public IEnumerable<User> GetUsersInRole(string role, string usernameToMatch)
        {
            if (role == String.Empty)
            {
                throw new Exception("Role shoud't be empty");
            }

            UserRole userRole = context.Roles.FirstOrDefault(f => f.RoleName.ToUpper() == role.ToUpper());

            if (userRole == null)
            {
                throw new Exception(string.Format("Role {0} is no exist.", role));
            }

            return (from user in userRole.Users
                    where user.Username.ToUpper().Contains(usernameToMatch.ToUpper()) || usernameToMatch == String.Empty
                    select user);
        }

        /// <summary>
        /// Return all roles where user is in.
        /// </summary>
        public string[] GetRolesForUser(string username)
        {
            var objCtx = ((System.Data.Entity.Infrastructure.IObjectContextAdapter)context).ObjectContext;
            objCtx.Refresh(RefreshMode.ClientWins, context.Users);

            User user = context.Users.Local.FirstOrDefault(f => f.Username.ToUpper() == username.ToUpper());

            if (user == null)
            {
                throw new Exception("User not exist.");
            }

            return user.UserRoles.Select(f => f.RoleName).ToArray();
        }

        /// <summary>
        /// Remove user from role.
        /// </summary>
        public void RemoveUserFromRole(string username, string role)
        {
            UserRole userRole = context.Roles.FirstOrDefault(f => f.RoleName == role);

            if (userRole == null)
            {
                throw new Exception("Role does not exist.");
            }

            User user = GetUserByName(username);
            userRole.Users.Remove(user);

            context.Entry(userRole).State = EntityState.Modified;
            context.SaveChanges();
        }

        /// <summary>
        /// Fill roles to users
        /// </summary>
        public void AddUserToRole(IEnumerable<User> users, string[] roles)
        {
            foreach (User user in users)
            {
                foreach (string role in roles)
                {
                    UserRole userRole = context.Roles.FirstOrDefault(f => f.RoleName.ToUpper() == role.ToUpper());
                    user.UserRoles.Add(userRole);
                }

                context.Entry(user).State = EntityState.Modified;
            }
            context.SaveChanges();
        }

        /// <summary>
        /// Return true if the role exists.
        /// </summary>
        public bool RoleExists(string roleName)
        {
            if (roleName == String.Empty)
            {
                throw new Exception("Role shoud't be empry.");
            }

            return context.Roles.FirstOrDefault(f => f.RoleName.ToUpper() == roleName.ToUpper()) != null;
        }
    }
}
