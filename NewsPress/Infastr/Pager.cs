/*
 * Pages any sequence. Enumerating a Pager yields only the items on PageIndex, counted from 1, and
 * StartPage and EndPage give the range of page links around that page.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NewsPress.Infastr
{
    public class Pager<T> : IEnumerable<T>
    {
        public int PageIndex { get; set; }
        public IEnumerable<T> Collections { get; set; }
        public int TotalPages
        {
            // Rounds up, so 12 items at 5 per page make 3 pages, and every read counts Collections
            // again.
            get { return (int)Math.Ceiling((decimal)Collections.Count() / PageSize); }
        }
        public int PageSize { get; set; }
        public int? Minus { get; set; }
        public int? Plus { get; set; }

        public int StartPage
        {
            get 
            {
                // Minus defaults to 1 and Plus to 2, so on page 3 of 3 the link range runs from 2
                // to 3.
                if(PageIndex <= (Minus??1))
                    return 1;
                return PageIndex - (Minus??1);
            }
        }
        public int EndPage
        {
            get 
            {
                if (PageIndex + (Plus??2) <= TotalPages)
                    return PageIndex + (Plus ?? 2);
                return TotalPages;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Page 2 at 5 per page skips 5 items and takes the next 5.
            return Collections.Skip((PageIndex - 1) * PageSize).Take(PageSize).GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
