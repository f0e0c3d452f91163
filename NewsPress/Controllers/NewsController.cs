/*
 * Serves the public news list, single article pages with comment posting, and a writer's
 * management of their own articles (list, edit, delete, add), using an injected news repository
 * and account repository. Reader actions hide articles whose Visible flag is false. Writer actions
 * compare the article author's username with the signed-in name before showing or changing
 * anything. Edit and delete come in GET/POST pairs: the GET shows a form or a confirmation, and
 * the POST reloads the article by id and checks ownership again before saving through the
 * repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using NewsPress.Domain.Entity;
using NewsPress.Domain.Abstract;
using NewsPress.ViewModel;
using System.Data;
using System.Web.Security;
using NewsPress.Domain;

namespace NewsPress.Controllers
{
    public class NewsController:Controller
    {
        private INewsRepository newsRepo;
        private IAccountRepository accountRepo;
        public NewsController(INewsRepository newsrepo,IAccountRepository accountrepo)
        {
            newsRepo = newsrepo;
            accountRepo = accountrepo;
        }

        /// <summary>
        /// Renders the category list as a partial view, so it can be embedded in other views.
        /// </summary>
        public PartialViewResult GetCategorys()
        {
            return PartialView(newsRepo.Categorys);
        }
        public ActionResult Index(string category,int? page)
        {
            IEnumerable<News> news;
            // A null or empty category means the unfiltered list. An unknown category makes the
            // repository return null, which becomes a 404 rather than an empty page.
            if (category != null&&category!=String.Empty)
            {
                news = newsRepo.GetNewsByEnCategory(category);
                if (news == null)
                {
                    throw new HttpException(404, "Страница не найдена");
                }
                news = news.Where(f=>f.Visible);
            }
            else
            {
                news = newsRepo.News.Where(f=>f.Visible).ToArray();
            }

            // Pages hold five items, and a missing page number means page 1. CurrentCategory
            // carries the filter on to the view and is null when no filter was given.
            NewsViewModel viewModel = new NewsViewModel()
            {
                Collections = news,
                PageSize = 5,
                PageIndex=page??1,
                CurrentCategory=category
                
            };
            return View(viewModel);
        }

        public ActionResult News(int id)
        {
            // Id 0 is treated as no article and is sent back to the list without a lookup.
            if (id == 0)
                return RedirectToAction("Index");
            News news = newsRepo.News.FirstOrDefault(f=>f.NewsId==id);

            if (news == null)
            {
                return RedirectToAction("Index");    
            }
            // Hidden articles behave as drafts that only their author can see. Anyone else,
            // including anonymous readers, gets the same redirect as for a missing article.
            if(!news.Visible&&news.Author.Username!=User.Identity.Name)
            {
                 return RedirectToAction("Index");       
            }
            NewsPostViewModel newsvm = new NewsPostViewModel()
            {
                News=news
            };
            return View(newsvm);

        }

        [HttpPost]
        [Authorize(Roles = "User")]
        public ActionResult News(NewsPostViewModel newspost,string returnUrl)
        {
            // Only local return URLs are followed, so the redirect after commenting stays on the
            // site. Any other URL falls back to the news list.
            if (String.IsNullOrEmpty(returnUrl) || !Url.IsLocalUrl(returnUrl))
                returnUrl = Url.Action("Index", "News");
            if(ModelState.IsValid)
            {
                // The article is reloaded by the posted id rather than taken from the form, so its
                // current Visible flag decides whether comments are allowed.
                News news = newsRepo.News.FirstOrDefault(f=>f.NewsId==newspost.News.NewsId);
                if(news==null)
                {
                    return RedirectToAction("Index");
                }
                if(!news.Visible)
                {
                    return RedirectToAction("News", new { id = newspost.News.NewsId });
                }
                // First throws if no user row has the signed-in name. The Authorize attribute only
                // guarantees a login in the User role, not a matching row.
                User user = accountRepo.Users.First(f => f.Username == User.Identity.Name);
                // A null, empty or whitespace-only comment is dropped and the user simply returns
                // to returnUrl. When a comment is kept, the untrimmed original text is stored.
                if (newspost.NewCommentText == null)
                    return Redirect(returnUrl);
                if (newspost.NewCommentText.Trim() == string.Empty)
                    return Redirect(returnUrl);
                Comment newcomment = new Comment()
                {
                    CommentDate = DateTime.Now,
                    CommentText = newspost.NewCommentText,
                    Author = user,
                    News = news

                };
                newsRepo.AddComment(newcomment);
                return Redirect(returnUrl);



            }
            return Redirect(returnUrl);
        }

        /// <summary>
        /// Lists only the signed-in writer's own articles, optionally narrowed by category. As in
        /// Index, an unknown category gives a 404.
        /// </summary>
        [Authorize(Roles="Writer")]
        public ViewResult MyNews(string category,int? page, bool draft=true)
        {
            IEnumerable<News> news;
            if (category != null && category != String.Empty)
            {
                news = newsRepo.GetNewsByEnCategory(category);
                if (news == null)
                {
                    throw new HttpException(404, "Страница не найдена");
                }
            }
            else
            {
                news = newsRepo.News.ToArray();
            }

            // With draft true (the default), draft!=false holds for every row, so both hidden and
            // visible articles show. With draft false the test reduces to Visible!=false, so only
            // published ones show. Example: visible A and hidden B give A and B for draft=true,
            // and only A for draft=false.
            NewsViewModel viewModel = new NewsViewModel()
            {
                Collections = news.Where(f=>f.Author.Username==User.Identity.Name 
                                                            &&(f.Visible!=draft||draft!=false)),
                PageSize = 5,
                PageIndex = page ?? 1,
                CurrentCategory = category

            };
            return View(viewModel);
        }

        
        [Authorize(Roles = "Writer")]
        public ViewResult Edit(int id)
        {
            if(id==0)
            {
                throw new HttpException(404,"СТраница не найдена");
            }
            News news = newsRepo.News.FirstOrDefault(f => f.NewsId == id);
            if (news == null)
            {
                throw new HttpException(404, "СТраница не найдена");
            }
            // A missing article is a 404, but an article by another author is a 403.
            if (news.Author.Username != User.Identity.Name)
                throw new HttpException(403,"Действие запрещено");

            // Only the id, title, text and visibility go to the form; category and author cannot
            // be edited here.
            EditNewsViewModel editvm = new EditNewsViewModel()
            {
                
                NewsId=news.NewsId,
                Title=news.Title,
                NewsText=news.NewsText,
                Visible=news.Visible
            };
            return View(editvm);

        }

        [HttpPost]
        [Authorize(Roles = "Writer")]
        public ActionResult Edit(EditNewsViewModel edit)
        {
            if(ModelState.IsValid)
            {
                News news = newsRepo.News.FirstOrDefault(f => f.NewsId == edit.NewsId);
                // Ownership is checked again here because the posted NewsId is whatever the form
                // sent. A missing article and someone else's article both get the same model error
                // and the form back.
                if (news == null||news.Author.Username!=User.Identity.Name)
                {
                    ModelState.AddModelError("", "Запись не существует, либо у вас недостаточно прав для ее редактирования!");
                    return View(edit);
                }
                news.Title = edit.Title;
                news.NewsText = edit.NewsText;
                news.Visible =edit.Visible;
                newsRepo.EditeNews(news);
                return RedirectToAction("News", new { id = edit.NewsId });
            }
            return View(edit);
        }

        /// <summary>
        /// The GET half of deletion: it shows the article for confirmation after the same 404 and
        /// 403 checks as Edit. The article is removed only by the POST Delete below.
        /// </summary>
        [Authorize(Roles = "Writer")]
        public ViewResult ConfirmDelete(int id)
        {
            if (id == 0)
            {
                throw new HttpException(404, "СТраница не найдена");
            }
            News news = newsRepo.News.FirstOrDefault(f => f.NewsId == id);
            if (news == null)
            {
                throw new HttpException(404, "Страница не найдена");
            }
            if (news.Author.Username != User.Identity.Name)
            {
                throw new HttpException(403, "Действие запрещено");
            }
            return View(news);
        }

        [HttpPost]
        [Authorize(Roles = "Writer")]
        public ActionResult Delete(int NewsId)
        {
            if(NewsId==0)
            {
                throw new HttpException(404, "Страница не найдена");
            }
            News news = newsRepo.News.FirstOrDefault(f => f.NewsId == NewsId);
            if (news == null)
            {
                throw new HttpException(404, "Страница не найдена");
            }
            // Unlike ConfirmDelete, a non-owner here is sent back to the article page instead of
            // getting a 403.
            if(news.Author.Username!=User.Identity.Name)
            {
                return RedirectToAction("News", "News", new { id = NewsId });
            }
            newsRepo.DeleteNews(news);
            return RedirectToAction("Index");
        }

        [Authorize(Roles="Writer")]
        public ViewResult AddNews()
        {
            return View();
        }

        [Authorize(Roles = "Writer")]
        [HttpPost]
        public ActionResult AddNews(AddNewsViewModel newsVm)
        {
            if(ModelState.IsValid)
            {
                
                // A nonzero CategoryId selects the category by id; otherwise the RuCategory name
                // from the form is looked up. Example: CategoryId 3 loads category 3 and ignores
                // RuCategory, while a CategoryId of null or 0 looks up RuCategory.
                Category category = newsVm.CategoryId!=null&&newsVm.CategoryId!=0?
                                                        newsRepo.GetCategoryById(newsVm.CategoryId??0)
                                                          :newsRepo.GetCategoryByName(newsVm.RuCategory);
                if(category==null)
                {
                    // When no category matches, the filled-in form is kept in session under
                    // "newsVm", so it survives the redirect to the Category Index action.
                    Session["newsVm"] = newsVm;
                    return RedirectToAction("Index","Category");
                }
                News news = new News()
                {
                    Category=category,
                     Title=newsVm.Title,
                     NewsText=newsVm.NewsText,
                     Visible=newsVm.Visible,
                     Author=accountRepo.GetUserByName(User.Identity.Name)
                };
                newsRepo.AddNews(news);
                return RedirectToAction("Index");
            }
            return View(newsVm);
        }
    }
}
