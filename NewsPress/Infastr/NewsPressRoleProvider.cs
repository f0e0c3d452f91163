/*
 * Adapts ASP.NET roles to IAccountRepository, resolving a repository from the injected Ninject
 * kernel on each access and forwarding every call by user and role name. Listings come back from
 * the repository as entities and are projected here to arrays of names.
 */
using System.Linq;
using System.Web.Security;
using Ninject;
using NewsPress.Domain.Abstract;

namespace NewsPress.Infastr
{
    public class NewsPressRoleProvider : RoleProvider
    {
        [Inject]
        public IKernel Kernel { get; set; }

        // A repository on the context of the current request.
        private IAccountRepository AccountRepository { get { return Kernel.Get<IAccountRepository>(); } }

        public override string[] GetRolesForUser(string username)
        {
            return AccountRepository.GetRolesForUser(username);
        }

        public override bool IsUserInRole(string username, string roleName)
        {
            // Enumerable.Contains uses the default string comparer, so the role name must match in
            // case exactly.
            return GetRolesForUser(username).Contains(roleName);
        }

        public override void AddUsersToRoles(string[] usernames, string[] roleNames)
        {
            // Names become User objects first; an unknown name becomes a null entry in the array
            // handed to the repository.
            AccountRepository.AddUserToRole(usernames.Select(AccountRepository.GetUserByName).ToArray(), roleNames);
        }

        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
        {
            // One repository call per user and role pair, so two users and three roles make six
            // calls.
            foreach (string username in usernames)
                foreach (string role in roleNames)
                    AccountRepository.RemoveUserFromRole(username, role);
        }

        public override bool RoleExists(string roleName)
        {
            return AccountRepository.RoleExists(roleName);
        }

        public override void CreateRole(string roleName)
        {
            AccountRepository.CreateRole(roleName);
        }

        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole)
        {
            // throwOnPopulatedRole is ignored; the repository's answer is returned as it is.
            return AccountRepository.DeleteRole(roleName);
        }

        public override string[] GetUsersInRole(string roleName)
        {
            return FindUsersInRole(roleName, "");
        }

        public override string[] FindUsersInRole(string roleName, string usernameToMatch)
        {
            return AccountRepository.GetUsersInRole(roleName, usernameToMatch).Select(f => f.Username).ToArray();
        }

        public override string[] GetAllRoles()
        {
            return AccountRepository.Roles.Select(f => f.RoleName).ToArray();
        }

        public override string ApplicationName { get { return "NewsPress"; } set { } }
    }
}
