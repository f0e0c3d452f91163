/*
 * The account store contract that both ASP.NET providers delegate to: user records, credential
 * checks, password changes and role membership, all addressed by username or role name.
 */
using System.Collections.Generic;
using NewsPress.Domain.Entity;

namespace NewsPress.Domain.Abstract
{
    public interface IAccountRepository
    {
        IEnumerable<User> Users { get; }
        void SaveUsers(User user);
        bool ValidateUser(string username, string password);
        void DeleteUser(User user);
        User GetUserByName(string username);
        void ChangePassword(string username, string newpassword);
        IEnumerable<UserRole> Roles { get; }
        void CreateRole(string role);
        bool DeleteRole(string role);
        IEnumerable<User> GetUsersInRole(string role, string usernameToMatch);
        string[] GetRolesForUser(string username);
        void RemoveUserFromRole(string username, string role);
        /// <summary>
        /// Takes User objects rather than names; the role provider resolves each name with
        /// GetUserByName before calling this.
        /// </summary>
        void AddUserToRole(IEnumerable<User> users, string[] roles);
        bool RoleExists(string roleName);
    }
}
