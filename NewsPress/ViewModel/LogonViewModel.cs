/*
 * Binds the sign-in form. Both fields are required and show an asterisk when empty, and Remember
 * selects a persistent cookie.
 */
using System.ComponentModel.DataAnnotations;

namespace NewsPress.ViewModel
{
    public class LogonViewModel
    {
        [Required(ErrorMessage = "*")]
        [Display(Name = "Логин")]
        public string Username { get; set; }
        [Required(ErrorMessage = "*")]
        [DataTypeAttribute(DataType.Password)]
        [Display(Name = "Пароль")]
        public string Password { get; set; }
        [Display(Name = "Запомнить")]
        public bool Remember { get; set; }
    }
}
