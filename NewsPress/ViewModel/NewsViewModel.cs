/*
 * A paged list of news that also records which category is selected.
 */
using NewsPress.Infastr;
using NewsPress.Domain.Entity;

namespace NewsPress.ViewModel
{
    public class NewsViewModel : Pager<News>
    {
        public string CurrentCategory { get; set; }
    }
}
