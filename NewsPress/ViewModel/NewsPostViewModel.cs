/*
 * Article page model. AllowHtml lets comment text that contains angle brackets pass request
 * validation.
 */
using System.Web;
using NewsPress.Domain.Entity;
using System.Web.Mvc;

namespace NewsPress.ViewModel
{
    public class NewsPostViewModel
    {
        public News News { get; set; }

        [AllowHtml]
        public string NewCommentText { get; set; }
    }
}
