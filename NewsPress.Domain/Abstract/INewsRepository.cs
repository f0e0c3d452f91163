/*
 * The news store contract: news items, categories looked up by id or by name, news filtered by a
 * category's English name, and comments.
 */
using System.Collections.Generic;
using NewsPress.Domain.Entity;

namespace NewsPress.Domain.Abstract
{
    public interface INewsRepository
    {
        IEnumerable<News> News { get; }
        void AddNews(News news);
        void EditeNews(News news);
        void DeleteNews(News news);
        IEnumerable<Category> Categorys { get; }
        void AddCategory(Category category);
        Category GetCategoryById(int categoryId);
        Category GetCategoryByName(string category);
        IEnumerable<News> GetNewsByEnCategory(string enCategory);
        void AddComment(Comment comment);
    }
}
