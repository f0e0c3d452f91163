/*
 * Form model for a category: the Russian and English names are both required, and the id has no
 * validation.
 */
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace NewsPress.ViewModel
{
    public class CategoryViewModel
    {
        public int CategoryId { get; set; }
        [Required]
        public string RuCategory { get; set; }
        [Required]
        public string EnCategory { get; set; }
    }
}
