/*
 * Pairs one user with a set of roles for a single view.
 */
using System.Collections.Generic;
using System.Web;
using NewsPress.Domain.Entity;
namespace NewsPress.ViewModel.Admin
{
    public class UserViewModel
    {
        public User User { get; set; }
        public IEnumerable<UserRole> Roles { get; set; }
    }
}
