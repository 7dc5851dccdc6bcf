/*
 * Fetches the table of contents when the book has one and no toc is already set, deserializes it
 * into tocEntries and sends the titles to the view; DefaultChapter then scrolls to the page of the
 * entry chosen by index, so that index must fall within the loaded entries.
 */
using valtara.DataAccess.WebService.MyBookAPI.Response;
using Newtonsoft.Json;
using System.Collections.Generic;
namespace App.Ui
{
    internal sealed partial class ReaderViewModel
    {
        private PdfToc[] tocEntries = new PdfToc[] { };
        private async void load_toc()
        {
            if (bookState.CurrentBook().hasToc() && bookState.CurrentBook().toc == null)
            {
                string r = await bookStore.GetAllTableOfContentsPedia(readerState.GetBook().BookID);
                if (r != null)
                {
                    tocEntries = JsonConvert.DeserializeObject<PdfToc[]>(r);
                    List<string> titles = new List<string>();
                    foreach (PdfToc item in tocEntries)
                    {
                        titles.Add(item.Title);
                    }
                    HasToc = true;
                    view.SetChapterTitles(titles);
                }
            }
        }
        public void DefaultChapter(int a)
        {
            PdfToc model = tocEntries[a];
            view.ScrollToPage(model.PageNumber, false);
        }
    }
}
