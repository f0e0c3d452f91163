using System;
using System.Web;
using System.Web.Mvc;
using Ninject;
using NewsPress.Domain.Abstract;
using NewsPress.Domain.Concrete;
using NewsPress;

namespace NewsPress.Infastr
{
    public class NinjectControlerFactory:DefaultControllerFactory
    {
        private IKernel ninjectKernel;
        private NewsContext Ctx;
        public NinjectControlerFactory(NewsContext ctx)
        {
            Ctx = ctx;
            ninjectKernel = new StandardKernel();
            AddBinding();
        }
        private void AddBinding()
        {
            ninjectKernel.Bind<INewsRepository>().To<NewsRepository>().WithConstructorArgument("ctx",Ctx);
            ninjectKernel.Bind<IAccountRepository>().To<AccountRepository>().WithConstructorArgument("ctx",Ctx);

        }
        protected override IController GetControllerInstance(System.Web.Routing.RequestContext requestContext, Type controllerType)
        {
            return controllerType == null? null : (IController)ninjectKernel.Get(controllerType);
        }

    }
}
