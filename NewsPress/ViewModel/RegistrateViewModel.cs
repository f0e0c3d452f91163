/*
 * Registration form model. The username may contain only word characters, because the regular
 * expression attribute must match the whole value. The repeated password must equal Password,
 * checked by the MVC Compare attribute aliased above.
 */
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using CompareAttribute = System.Web.Mvc.CompareAttribute;

namespace NewsPress.ViewModel
{
    public class RegistrateViewModel
    {
        [Required(ErrorMessage="*")]
        [RegularExpression(@"\w+")]
        [Display(Name="Логин")]
        public string Username { get; set; }

       
        [Required(ErrorMessage="*")]
        [Display(Name="Пароль")]
        public string Password { get; set; }


        [Display(Name = "Повторите пароль")]
        [Required(ErrorMessage = "*")]
        [Compare("Password",ErrorMessage="Пароли не совпадают")]
        public string RePassword { get; set; }
    }
}
