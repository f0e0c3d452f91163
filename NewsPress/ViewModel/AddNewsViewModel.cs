/*
 * Carries the fields of a news item being written, including its chosen category and its
 * visibility.
 */
namespace NewsPress.ViewModel
{
    public class AddNewsViewModel
    {
        public string Title { get; set; }
        public int? CategoryId { get; set; }
        public string RuCategory { get; set; }
        public string NewsText { get; set; }
        public bool Visible { get; set; }
    }
}
