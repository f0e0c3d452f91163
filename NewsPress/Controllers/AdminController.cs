/*
 * Gives administrators a paged user list, a per-user detail page and actions that add a role to a
 * user or remove one. The class-level Authorize attribute limits every action to the Admin role.
 * User data comes from the injected account repository, while role changes go straight through the
 * Roles API.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using NewsPress.Domain.Abstract;
using NewsPress.ViewModel.Admin;
using NewsPress.Domain.Entity;
using NewsPress.Infastr;

namespace NewsPress.Controllers
{
    [Authorize(Roles="Admin")]
    public class AdminController : Controller
    {
        private IAccountRepository accountRepo;

        public AdminController(IAccountRepository accRepo)
        {
            accountRepo = accRepo;
        }

        //
        // GET: /Admin/

        public ActionResult Index()
        {
            return View();
        }

        //
        // GET: /Admin/Users
        public ViewResult Users(int? page)
        {
            // Shows five users per page, and a missing page number means the first page.
            Pager<User> userPager = new Pager<User> {
                Collections = accountRepo.Users,
                PageSize = 5,
                PageIndex = page ?? 1,
            };
            return View(userPager);
        }

        public ViewResult UserDetail(int id)
        {
            User user = accountRepo.Users.FirstOrDefault(f => f.UserId == id);
            // An unknown id becomes a 404 rather than an empty view.
            if (user == null)
                throw new HttpException(404, "Страница не найдена");
            UserViewModel userModel = new UserViewModel {
                User = user,
                Roles = accountRepo.Roles
            };
            return View(userModel);
        }

        [HttpPost]
        public JsonResult RemoveUserFromRole(string username, string rolename)
        {
            Roles.RemoveUserFromRole(username, rolename);
            // Returns a bare JSON 0 to the calling script.
            return Json(0);
        }

        [HttpPost]
        public ActionResult AddUserToRole(string username, string roles)
        {
            // The roles argument is passed on as one role name.
            Roles.AddUserToRole(username, roles);
            return RedirectToAction("Users");
        }
    }
}
