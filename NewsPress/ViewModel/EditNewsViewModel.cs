/*
 * Holds the editable fields of an existing news item, which is identified by NewsId.
 */
namespace NewsPress.ViewModel
{
    public class EditNewsViewModel
    {
        public int NewsId { get; set; }
        public string Title { get; set; }
        public string NewsText { get; set; }
        public bool Visible { get; set; }
    }
}
