/*
 * Ninject module that shares one NewsContext per HTTP context and maps IAccountRepository to
 * AccountRepository; it binds no news repository.
 */
using System.Web;
using Ninject.Modules;
using NewsPress.Domain.Abstract;
using NewsPress.Domain.Concrete;
using NewsPress.Domain.Entity;

namespace NewsPress.Infastr
{
    public class MembeshipInjection:NinjectModule
    {
        public override void Load()
        {
            Bind<NewsContext>().ToSelf().InScope(f => HttpContext.Current);
            Bind<IAccountRepository>().To<AccountRepository>();
        }
    }
}
