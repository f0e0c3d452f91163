/*
 * Starts the MVC application by registering the global filters and the default route and by
 * handing controller creation to a Ninject-based factory. It then has a Ninject kernel inject
 * dependencies into the Membership and Roles providers that already exist. A single static account
 * repository, built over its own NewsContext, serves the forced-logout filter on every request.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Ninject;
using NewsPress.Domain.Concrete;
using NewsPress.Domain.Entity;
using System.Web.Security;
using Ninject.Modules;
using NewsPress.Infastr;
using NewsPress.Domain.Abstract;

namespace NewsPress
{
    // Примечание: Инструкции по включению классического режима IIS6 или IIS7 
    // см. по ссылке http://go.microsoft.com/?LinkId=9394801

    public class MvcApplication : System.Web.HttpApplication
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
            // The filter receives the one static repository declared below, which is initialised
            // before this static method first reads it.
            filters.Add(new ForcedLogoutAttribute(accountRepository));
        }

        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
                    
                     
            // With these defaults, the root URL maps to News/Index and the id may be omitted.
            routes.MapRoute(
                "Default", // Имя маршрута
                "{controller}/{action}/{id}", // Параметры для URL-адреса
                new { controller = "News", action = "Index", id = UrlParameter.Optional } // Параметры по умолчанию
            ); 

            
        }

        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas();

            RegisterGlobalFilters(GlobalFilters.Filters);
            RegisterRoutes(RouteTable.Routes);
            ControllerBuilder.Current.SetControllerFactory(new NinjectControlerFactory());
            IKernel kernel = new StandardKernel(new MembeshipInjection());
            // Inject fills the dependencies of provider instances that ASP.NET has already
            // created, using the bindings in the kernel's module.
            kernel.Inject(Membership.Provider);
            kernel.Inject(Roles.Provider);
        }

        static IAccountRepository accountRepository = new AccountRepository(new NewsContext());
    }
}
