/*
 * MVC controller factory that creates controllers through a Ninject kernel, which is built once
 * per factory, so controller constructors receive the news and account repositories. NewsContext
 * is scoped to HttpContext.Current, so everything resolved during one request shares a single
 * instance.
 */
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
        public NinjectControlerFactory()
        {
            ninjectKernel = new StandardKernel();
            AddBinding();
        }
        private void AddBinding()
        {
            ninjectKernel.Bind<NewsContext>().ToSelf().InScope(f => HttpContext.Current);
            ninjectKernel.Bind<INewsRepository>().To<NewsRepository>();
            ninjectKernel.Bind<IAccountRepository>().To<AccountRepository>();

        }
        protected override IController GetControllerInstance(System.Web.Routing.RequestContext requestContext, Type controllerType)
        {
            return controllerType == null? null : (IController)ninjectKernel.Get(controllerType);
        }

    }
}
