using valtara.Business.MyBook.Model;

namespace valtara.Business.MyCloud.Model
{
    /// <summary>
    /// One page of the user's cloud library: the titles on it and the total number of books.
    /// </summary>
    public class CloudResult
    {
        public int TotalBookCount { get; set; }
        public TitleList[] TitleList { get; set; }
    }

    /// <summary>
    /// A title of the cloud library: a subscription or a series with its books, or a single book.
    /// </summary>
    public class TitleList
    {
        public int? SubsID { get; set; }
        public string SubsName { get; set; }
        public int? SeriesID { get; set; }
        public string SeriesName { get; set; }
        public string CreateDate { get; set; }
        public Book[] BookList { get; set; }
    }
}
