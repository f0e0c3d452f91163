/*
 * Action filter that signs out blocked accounts. Before each action it wraps, an authenticated
 * user in the "Block" role has their forms-authentication sign-in removed and is redirected to the
 * same URL, so the repeated request arrives anonymous.
 */
using System.Web;
using System.Web.Mvc;
using NewsPress.Domain.Abstract;
using System.Web.Routing;
using System.Web.Security;


namespace NewsPress.Infastr
{
    public class ForcedLogoutAttribute : IActionFilter
    {
        private IAccountRepository AccountRepo;
        public ForcedLogoutAttribute(IAccountRepository accRepo)
        {
            AccountRepo = accRepo;
        }
              
        public void OnActionExecuted(ActionExecutedContext filterContext)
        {
        }

        public void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if(filterContext.HttpContext.User.Identity.IsAuthenticated)
            {
                if(filterContext.HttpContext.User.IsInRole("Block"))
                {
                   FormsAuthentication.SignOut();
                   filterContext.HttpContext.Response.Redirect(filterContext.HttpContext.Request.RawUrl);
                }
            }
        }
    }
}
