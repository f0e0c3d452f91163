using System.Web;
using Ninject.Modules;
using NewsPress.Domain.Abstract;
using NewsPress.Domain.Concrete;
using NewsPress.Domain.Entity;

namespace NewsPress.Infastr
{
    public class MembeshipInjection:NinjectModule
    {
        private NewsContext Ctx;
        public MembeshipInjection(NewsContext ctx)
        {
            Ctx = ctx;
        }
        public override void Load()
        {
            Bind<IAccountRepository>().To<AccountRepository>().WithConstructorArgument("ctx", Ctx);
        }
    }
}
