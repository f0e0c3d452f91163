/*
 * Serves category data to client scripts as JSON and lets a Writer create a category. Lookups read
 * the news repository's Categorys set. Creating a category also publishes a news draft that an
 * earlier request left in Session under newsVm, and credits it to the current user, looked up
 * through the account repository.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using NewsPress.Domain.Abstract;
using NewsPress.Domain.Entity;
using NewsPress.ViewModel;
using System.Web;

namespace NewsPress.Controllers
{
    public class CategoryController : Controller
    {
        public ViewResult Index()
        {
            return View();
        }

        private INewsRepository newsRepo;
        private IAccountRepository accountRepo;

        public CategoryController(INewsRepository newsrepo, IAccountRepository accountrepo)
        {
            this.newsRepo = newsrepo;
            this.accountRepo = accountrepo;
        }

        [HttpPost]
        public JsonResult CategoryList(string query)
        {
            // Each category is sent with its id, its display name and a link to the news index
            // filtered by its EnCategory.
            var newCats = newsRepo.Categorys.
                Select(f => new
                    {
                        CategoryId = f.CategoryId,
                        RuCategory = f.RuCategory,
                        Link = Url.Action("Index", "News", new { category = f.EnCategory })
                    });
            if (!String.IsNullOrEmpty(query)) // Поиск
                newCats = newCats.Where(f => f.RuCategory.ToUpper().Contains(query.ToUpper()));
            return Json(newCats.Take(6));
        }

        [HttpPost]
        public JsonResult GetCatArray()
        {
            return Json(newsRepo.Categorys.Select(f => f.RuCategory).ToArray());
        }

        [HttpPost]
        [Authorize(Roles = "Writer")]
        public ActionResult AddCategory(CategoryViewModel model)
        {
            if (ModelState.IsValid)
            {
                Category category = new Category { EnCategory = model.EnCategory, RuCategory = model.RuCategory };
                newsRepo.AddCategory(category);
                // A pending draft, if there is one, becomes a news item in the new category and is
                // then removed from Session so it is not added twice.
                if (Session["newsVm"] != null)
                {
                    AddNewsViewModel newsVm = (AddNewsViewModel)Session["newsVm"];
                    News news = new News
                    {
                        Category = category,
                        Title = newsVm.Title,
                        NewsText = newsVm.NewsText,
                        Visible = newsVm.Visible,
                        Author = accountRepo.GetUserByName(User.Identity.Name)
                    };
                    newsRepo.AddNews(news);
                    Session["newsVm"] = null;
                }
            }
            // Valid and invalid posts both redirect to the news index, so validation errors are
            // not shown here.
            return RedirectToAction("Index", "News");
        }
    }
}
