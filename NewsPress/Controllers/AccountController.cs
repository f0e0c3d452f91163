/*
 * Handles sign-in, sign-out, self-registration and the viewing or editing of a user profile.
 * Credentials, account creation, role membership and the auth cookie go through the ASP.NET
 * Membership, Roles and FormsAuthentication APIs, while profile data is read and saved through the
 * injected account repository. A successful registration signs the user in and sends them to their
 * profile page. Profile edits are saved only for an administrator or for the profile's owner.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using System.Web.Profile;
using NewsPress.Domain.Abstract;
using NewsPress.ViewModel;
using NewsPress.Domain.Entity;

namespace NewsPress.Controllers
{
    public class AccountController : Controller
    {
        /// <summary>
        /// Set once by the constructor and used only by the two profile actions.
        /// </summary>
        private IAccountRepository AccountRepository { get; set; }
        public AccountController(IAccountRepository accRepo)
        {
            AccountRepository = accRepo;
        }
        public ViewResult Logon()
        {
            return View();
        }
        [HttpPost]
        public ActionResult Logon(LogonViewModel logon, string returnUrl)
        {
            if (ModelState.IsValid)
            {
                if (Membership.ValidateUser(logon.Username, logon.Password))
                {
                    // The Remember flag decides whether the cookie outlives the browser session.
                    FormsAuthentication.SetAuthCookie(logon.Username, logon.Remember);
                    // Only a non-empty local return URL is followed; any other value falls back to
                    // the news index.
                    if (!String.IsNullOrEmpty(returnUrl) && Url.IsLocalUrl(returnUrl))
                        return Redirect(returnUrl);
                    return Redirect(Url.Action("Index","News"));
                }
                else
                {
                    // The error has an empty key, so it shows as a form-level message and the form
                    // re-renders with the posted values.
                    ModelState.AddModelError("", "Не верный логин или пароль");
                }
            }
            return View(logon);
        }
        public ViewResult Registration()
        {
            return View();
        }
        [HttpPost]
        public ActionResult Registration(RegistrateViewModel reg)
        {
            if (ModelState.IsValid)
            {
                // Пытаемся зарегистрировать пользователя.
                MembershipCreateStatus status;
                // E-mail, password question and answer are passed as null, and the account is
                // created already approved; the outcome comes back through status rather than as
                // an exception.
                MembershipUser userEntity = Membership.CreateUser(reg.Username, reg.Password, null, null, null, true, out status);

                // Если пользователь успешно создан, то авторизуем его
                if (status == MembershipCreateStatus.Success)
                {
                    string[] usernames = { userEntity.UserName };
                    // Every self-registered account is put in the User role before the persistent
                    // cookie is issued.
                    Roles.AddUsersToRoles(usernames, new string[] { "User" });
                    FormsAuthentication.SetAuthCookie(userEntity.UserName, true /* createPersistentCookie */);
                    return RedirectToAction("UserProfile", "Account");
                }
                switch (status)
                {
                    case MembershipCreateStatus.DuplicateUserName:
                        // Clearing ModelState drops the posted values, so the view shows the
                        // emptied Username set below instead of the rejected one; the error is
                        // added after the clear so that it remains.
                        ModelState.Clear();
                        ModelState.AddModelError("", string.Format("Пользователь с логином {0} уже существует.", reg.Username));
                        reg.Username = "";
                        break;
                    case MembershipCreateStatus.ProviderError:
                        ModelState.AddModelError("", "Ошибка базы данных, попробуйте зарегистрироваться позднее.");
                        break;
                    default:
                        ModelState.AddModelError("", "Неизвестная ошибка.");
                        break;
                }
                return View(reg);
            }
            return View(reg);
        }

        public RedirectToRouteResult Logout()
        {
            FormsAuthentication.SignOut();
            return RedirectToAction("Index", "News");
        }

        /// <summary>
        /// With no username given, a signed-in visitor sees their own profile; a name that the
        /// repository cannot find leads back to the news index.
        /// </summary>
        public ActionResult UserProfile(string username)
        {
            if ((username == null) && User.Identity.IsAuthenticated)
                username = User.Identity.Name;
            User user = AccountRepository.GetUserByName(username);
            if (user == null)
                return RedirectToAction("Index", "News");
            // A user without a profile gets one created and saved on first view, with LastVisit
            // set to now, so the mapping below can read its fields.
            if (user.UserProfile == null)
            {
                user.UserProfile = new UserProfile { LastVisit = DateTime.Now };
                AccountRepository.SaveUsers(user);
            }
            UserProfileViewModel profileVM = new UserProfileViewModel
                                                 {
                                                     UserId = user.UserId,
                                                     Username = user.Username,
                                                     RegDate = user.RegDate,
                                                     FirstName = user.UserProfile.FirstName,
                                                     LastName = user.UserProfile.LastName,
                                                     BirthDay = user.UserProfile.BirhtDate,
                                                     LastVisit = user.UserProfile.LastVisit
                                                 };
            return View(profileVM);
        }

        [Authorize]
        [HttpPost]
        public ActionResult UserProfile(UserProfileViewModel profile)
        {
            if (ModelState.IsValid)
            {
                // Edits apply only when the caller is an Admin or is editing their own profile;
                // otherwise the posted model is returned unsaved.
                if (User.IsInRole("Admin") || (profile.Username == User.Identity.Name))
                {
                    User user = AccountRepository.GetUserByName(profile.Username);
                    if (user.UserProfile == null)
                        user.UserProfile = new UserProfile { LastVisit = DateTime.Now };
                    // A missing name is stored as an empty string, and a present one is trimmed.
                    user.UserProfile.FirstName = profile.FirstName == null ? String.Empty : profile.FirstName.Trim();
                    user.UserProfile.LastName = profile.LastName == null ? String.Empty : profile.LastName.Trim();
                    user.UserProfile.BirhtDate = profile.BirthDay;
                    if (profile.NewPassword != null)
                    {
                        // An admin changing their own password must still supply the old one,
                        // while an admin editing someone else may leave it empty.
                        if ((profile.OldPassword == null) && User.IsInRole("Admin") && (profile.Username == User.Identity.Name))
                        {
                            ModelState.AddModelError("OldPassword", "*");
                            return View(profile);
                        }
                        // Outside that case, the old password must validate unless the caller is
                        // an admin. A failed check returns before SaveUsers, so the name and birth
                        // date edits above are not saved either.
                        if (Membership.ValidateUser(profile.Username, profile.OldPassword) || User.IsInRole("Admin"))
                        {
                            AccountRepository.ChangePassword(profile.Username, profile.NewPassword);
                        }
                        else
                        {
                            ModelState.AddModelError("OldPassword", "Неверный пароль");
                            return View(profile);
                        }
                    }
                    AccountRepository.SaveUsers(user);
                }
            }
            return View(profile);
        }
    }
}
