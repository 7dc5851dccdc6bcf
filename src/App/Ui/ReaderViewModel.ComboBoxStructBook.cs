/*
 * Loads the book's structure, meaning chapters and the media items attached to them, either from a
 * cached struc.json in the book folder or from the book store, and turns it into the chapter list
 * shown by the view. It also keeps the bookmarks held in readerState: each add, edit or delete
 * serializes the list into the book's PdfBookmarks, updates the store and rebuilds the view's
 * bookmark menu. Navigate(bool) writes the current page and the open date back to the stored book.
 */
using valtara.Business.MyBook.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ExternalStrings = valtara.DataAccess.WPF.ExternalStrings;
namespace App.Ui
{
    internal sealed partial class ReaderViewModel
    {
        /// <summary>
        /// Runs only up to its first await before returning to Navigate. A missing or empty cache
        /// file is filled from the store, and the directory is created before the write.
        /// </summary>
        private async void load_struct()
        {
            if (bookState.CurrentBook().HasStruct)
            {
                var rootAppPath = bookState.BookFolderPath();
                var root = rootAppPath + "/struc";
                var fileAd = root + "/struc.json";

                var json = FileStamper.ReadText(fileAd);
                if (json == null || json == string.Empty || json.IsEmpty())
                {
                    string r = await bookStore.GetBookStructure(readerState.GetBook().BookID);
                    Directory.CreateDirectory(root);
                    FileStamper.WriteText(r, fileAd);

                    structureData = new ConflictDataParser(r);
                }
                else
                    structureData = new ConflictDataParser(json);
                load_list();
            }
        }

        /// <summary>
        /// Entries whose FirstCount is above totalPages are skipped. Each kept entry adds a chapter
        /// heading and then its items, all numbered with the entry's FirstCount.
        /// </summary>
        private void load_list()
        {
            for (int i = 0; i < structureData.CollectionEntries.Count(); ++i)
            {
                if (structureData.CollectionEntries[i].FirstCount <= totalPages)
                {
                    ErrorInfo chapter = new ErrorInfo();
                    chapter.SetCode(ExternalStrings.lps.struc_chapter);
                    chapter.SetNumber(structureData.CollectionEntries[i].FirstCount);
                    structureItems.Add(chapter);
                    for (int j = 0; j < structureData.CollectionEntries[i].Items.Count(); ++j)
                    {
                        ErrorInfo item = new ErrorInfo();
                        item.SetCode(structureData.CollectionEntries[i].Items[j].Kind);
                        item.SetNumber(structureData.CollectionEntries[i].FirstCount);
                        item.SetDetail(structureData.CollectionEntries[i].Items[j]);
                        structureItems.Add(item);
                    }
                }
            }
            // The sort is stable, so each chapter heading stays ahead of its media items.
            structureItems = structureItems.OrderBy(c => c.GetNumber()).ToList();
            List<string> strs = new List<string>();
            foreach (ErrorInfo item in structureItems)
            {
                strs.Add(item.BuildMessage());
            }

            // The view always receives the list, even when it is empty, but HasStruct is set only
            // when there is at least one line.
            if (!strs.IsEmpty())
                HasStruct = true;
            view.SetChapterList(strs);
        }

        /// <summary>
        /// Converts the slot into a one-based book page: in double-page mode slot 3 becomes 3 * 2 +
        /// 1 = 7, which is capped at 6 when the book has 6 pages. The page goes into both
        /// CurrentPagePdf and CurrentPage, and the open date goes to LastOpenDateAlter for an
        /// available alternate pdf file. The returned value is the local Update result; the upload
        /// started by save is not awaited.
        /// </summary>
        public bool Navigate(bool save)
        {
            if (bookState == null)
                return false;
            Book book = bookStore.GetBook(bookState.CurrentBook().BookID);
            book.HasNewEdition = false;
            int page = currentPage;
            if (IsDoublePageMode)
            {
                page = currentPage * 2;
            }
            page += 1;
            if (page > bookState.TotalPages())
                page = bookState.TotalPages();
            book.CurrentPagePdf = page;
            book.CurrentPage = page;
            string a = AppHelpers.FormatDate(DateTime.Now, ExternalStrings.lps.strdfLYydMdTHHmmssSZ);
            if (book.AlterIsAvailable && book.AlterFileType == Con.pdf)
            {
                book.LastOpenDateAlter = a.ToString();
            }
            else
                book.LastOpenDate = a.ToString();
            bool res = bookStore.Update(book);
            if (save)
                save_res_reading_place(book);

            readerState.SetBook(book);
            bookStore.BooksSaveToDb().Invoke();
            return res;
        }

        private async void save_res_reading_place(Book a)
        {
            await bookStore.SaveItemReadingPlace(a.BookID, a.CurrentPage.ToString(), string.Empty, string.Empty);
        }

        /// <summary>
        /// The title is the localized page text followed by the displayed page number, while
        /// pageNumber stores the zero-based slot; nothing is saved if TryAddBookmark refuses the
        /// bookmark.
        /// </summary>
        public void AddBookmark()
        {
            string pageNumbers = ExternalStrings.lps.Page + currentPagesLabel;
            ReaderState.Bookmark key = new ReaderState.Bookmark
            {
                title = pageNumbers,
                pageNumber = currentPage
            };

            if (readerState.TryAddBookmark(key))
            {
                save_bookmark();
                LoadBookmark();
            }
        }

        private void LoadBookmark()
        {
            view.SetBookmarks(readerState.GetBookmarks().ConvertAll<BookmarkMenuItem>(ToMenuItem));
        }

        /// <summary>
        /// Bookmarks are matched by title, so only the first bookmark with that title is changed.
        /// </summary>
        private bool EditBookmark(string aa, string bb)
        {
            var editNote = readerState.GetBookmarks().Find(_ => aa.Equals(_.title));
            if (editNote != null)
            {
                editNote.title = bb;
                save_bookmark();
                LoadBookmark();
                return true;
            }

            return false;
        }

        private bool DeleteBookmark(string aa)
        {
            var editNote = readerState.GetBookmarks().Find(_ => aa.Equals(_.title));
            if (editNote != null)
            {
                readerState.GetBookmarks().Remove(editNote);
                save_bookmark();
                LoadBookmark();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rotation advances 90 degrees at a time, from 0 to 90, 180, 270 and back to 0; 90 and 270
        /// swap the page axes, and all slots are resized and the current one rerendered.
        /// </summary>
        public void ResetLayout()
        {
            SetRotation(GetRotation() + 90);
            if (GetRotation() >= 360)
                SetRotation(0);
            SetRotated(GetRotation() == 90 || GetRotation() == 270);
            Navigate(true, -1, false);
        }

        void save_bookmark()
        {
            readerState.GetBook().PdfBookmarks = JsonConvert.SerializeObject(readerState.GetBookmarks());
            bookStore.Update(readerState.GetBook());
        }

        /// <summary>
        /// Index 0 is never acted on, and chapter headings are ignored. Image and video items are
        /// opened from the structure's Version followed by Source, and link items get a separator
        /// and the profile's language appended to their Url.
        /// </summary>
        public void ToggleOption(int a)
        {
            if (a > 0 && a < structureItems.Count)
            {
                ErrorInfo b = structureItems[a];
                if (b.GetCode() != ExternalStrings.lps.struc_chapter)
                {
                    if (b.GetDetail().Kind == ExternalStrings.lps.Image)
                    {
                        view.OpenWebWindow(structureData.Version + b.GetDetail().Source, b.GetDetail().Source, true);
                    }
                    else if (b.GetDetail().Kind == ExternalStrings.lps.Video)
                    {
                        view.ShowWebContent(structureData.Version + b.GetDetail().Source, b.GetDetail().Source);
                    }
                    else if (b.GetDetail().Kind == ExternalStrings.lps.Link)
                    {
                        string href = b.GetDetail().Url + ExternalStrings.lps._ + profileService.GetLanguageResource();
                        view.OpenWebWindow(href, string.Empty, false);
                    }
                }
            }
        }

        /// <summary>
        /// Maps the chosen bookmark index to the slot it stored and scrolls there.
        /// </summary>
        public void UpdateProgress(int a)
        {
            if (a >= 0 && a < readerState.GetBookmarks().Count)
            {
                int page = readerState.GetBookmarks()[a].pageNumber;
                view.ScrollToPage(page, false);
            }
        }

        /// <summary>
        /// The menu item calls back into DeleteBookmark and EditBookmark, which both find the
        /// bookmark by its title.
        /// </summary>
        private BookmarkMenuItem ToMenuItem(ReaderState.Bookmark t)
        {
            return new BookmarkMenuItem(t.title, true, DeleteBookmark, EditBookmark);
        }
    }
}
