using System;

namespace valtara.DataAccess.WebService.MyBookAPI.Response
{
    /// <summary>
    /// The reading place the service keeps for a book: page and when it was read; null when none.
    /// </summary>
    internal class UserOpenBookResponse
    {
        public int? CurrentPagePDF { get; set; }

        public DateTime? ReadingPDFDate { get; set; }
    }
}
