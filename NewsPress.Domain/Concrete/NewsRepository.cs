/*
 * Persists news items, their categories and comments through an Entity Framework context passed to
 * the constructor. Each write calls SaveChanges at once, so every call is its own unit of work.
 * News lists come back newest first by NewsDate.
 */
using NewsPress.Domain.Abstract;
using System;
using System.Collections.Generic;
using System.Linq;
using NewsPress.Domain.Entity;

namespace NewsPress.Domain.Concrete
{
    public class NewsRepository : INewsRepository
    {
        /// <summary>
        /// All reads and writes share this context's change tracking.
        /// </summary>
        NewsContext context;
        public NewsRepository(NewsContext ctx)
        {
            context = ctx;
        }
        /// <summary>
        /// Deferred query that runs again each time it is enumerated.
        /// </summary>
        public IEnumerable<News> News { get { return context.News.OrderByDescending(f => f.NewsDate); } }
        
        public void AddNews(News news)
        {
            // Overwrites any caller-set date with local time, so the News ordering follows
            // insertion time.
            news.NewsDate = DateTime.Now;
            context.News.Add(news);
            context.SaveChanges();
        }
        public void EditeNews(News news)
        {
            // Marking the whole entity Modified writes every mapped column, so the object must
            // carry all current values, not only the changed ones.
            context.Entry(news).State = System.Data.Entity.EntityState.Modified;
            context.SaveChanges();
        }
        public void DeleteNews(News news)
        {
            // Load the comments, so that they are kept, detached from the deleted news.
            context.Entry(news).Collection(f => f.Comments).Load();
            context.Entry(news).State = System.Data.Entity.EntityState.Deleted;
            context.SaveChanges();
        }

        public IEnumerable<Category> Categorys
        {
            get
            {
                // ToArray loads every category on each read of the property.
                return context.Category.ToArray();
            }
        }
        public void AddCategory(Category category)
        {
            context.Category.Add(category);
            context.SaveChanges();
        }

        public Category GetCategoryById(int categoryId)
        {
            return context.Category.FirstOrDefault(f => f.CategoryId == categoryId);
        }
        public Category GetCategoryByName(string category)
        {
            // A null argument throws here; spaces are trimmed only from the argument, and case is
            // ignored, so " sport " matches "Sport".
            category = category.Trim().ToUpper();
            return context.Category.FirstOrDefault(f => f.RuCategory.ToUpper() == category.ToUpper());
        }

        public IEnumerable<News> GetNewsByEnCategory(string enCategory)
        {
            var category = context.Category.FirstOrDefault(f => f.EnCategory == enCategory);
            if(category != null)
            {
                return  category.News.OrderByDescending(f => f.NewsDate);
            }
            // Callers get null, not an empty sequence, when no category has this EnCategory.
            return null;
          
        }


        public void AddComment(Comment comment)
        {
            context.Comments.Add(comment);
            context.SaveChanges();
        }
    }
}
