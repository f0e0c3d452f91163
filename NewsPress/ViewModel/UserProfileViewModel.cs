/*
 * Profile form model with no required fields. Its only validation is that ReNewPassword must equal
 * NewPassword, using the System.Web.Mvc Compare attribute. BirthDay is nullable, unlike the other
 * dates.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace NewsPress.ViewModel
{
    public class UserProfileViewModel
    {
        public int UserId { get; set; }
        public string Username { get; set; }
        public DateTime RegDate { get; set; }

        public string OldPassword { get; set; }
        public string NewPassword { get; set; }

       [Compare("NewPassword", ErrorMessage = "Пароли не совпадают")]
        public string ReNewPassword { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime LastVisit { get; set; }

        public DateTime? BirthDay { get; set; }
    }
}
