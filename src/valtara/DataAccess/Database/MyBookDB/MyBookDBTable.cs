/*
 * Maps one row of the "mybooks" table for Dapper.Contrib, with one row per user and book. The
 * two-argument constructor copies a business Book field by field into the snake_case columns and
 * turns its audio chapter list into JSON text. The parameterless constructor leaves every column
 * at its type default. CollectionDBTable's per-collection views join these rows on book_id and
 * read thumbnail_path.
 */
namespace valtara.DataAccess.Database.MyBookDB
{
    using Dapper.Contrib.Extensions;
    using Newtonsoft.Json;
    using System;

    [Table("mybooks")]
    public class MyBookDBTable
    {
        public MyBookDBTable()
        {
        }

        /// <summary>
        /// The book arrives as object and is cast directly, so anything but a Book throws
        /// InvalidCastException, and null throws NullReferenceException at the first read.
        /// enc_book_filename, enc_page_loaded, is_active, is_new and collection_id are not copied
        /// and stay null, false or 0.
        /// </summary>
        public MyBookDBTable(string userName, object book)
        {
            Business.MyBook.Model.Book bookModel = (Business.MyBook.Model.Book)book;
            // The key joins user name and book id with an underscore, so "u1" and "B100" give
            // "u1_B100". The same book held by two users therefore gets two rows.
            this.combined_primary_key = userName + "_" + bookModel.BookID;
            this.user_name = userName;
            this.book_id = bookModel.BookID;
            this.book_edition = bookModel.BookEdition;
            this.book_name = bookModel.BookName;
            this.author = bookModel.BookAuthor;
            this.publisher_id = bookModel.PublisherID;
            this.publisher_name = bookModel.PublisherName;
            this.category_id = bookModel.CategoryID;
            this.category_name = bookModel.CategoryName;
            this.is_sample = bookModel.IsSample;
            this.book_filesize = bookModel.BookFileSize;
            this.sample_filesize = bookModel.SampleFileSize;
            this.buy_date = bookModel.BuyDate;
            this.page_count = bookModel.PageCount;
            this.enc_optkey = bookModel.EncOptkey;
            this.current_page = bookModel.CurrentPage;
            this.has_new_edition = bookModel.HasNewEdition;
            this.download_date = bookModel.DownloadDate;
            this.last_open_date = bookModel.LastOpenDate;
            this.local_buy_date = bookModel.LocalBuyDate;
            this.pack_size = bookModel.PackSize;
            this.has_struct = bookModel.HasStruct;
            this.file_type = bookModel.FileType;
            this.current_chapter = bookModel.CurrentChapter;
            this.pdf_bookmarks = bookModel.PdfBookmarks;
            this.epub_bookmarks = bookModel.EpubBookmarks;
            this.related_book = bookModel.BookRelated;
            this.related_score = bookModel.BookRelatedScore;
            this.book_id_offset = bookModel.BookIDOffset;
            this.subs_id = bookModel.SubsID;
            this.subs_name = bookModel.SubsName;
            this.invert_read_direction = bookModel.InvertReadDirection;
            this.thumbnail_path = bookModel.BookThumbnailPath;
            this.thumbnail_edition = bookModel.ThumbnailEdition;
            this.valid_through_date = bookModel.ValidThroughDate;
            this.valid_through_validation = bookModel.ValidThroughValidation;
            this.expire_type = bookModel.ExpireType;
            this.alter_is_available = bookModel.AlterIsAvailable;
            this.alter_file_type = bookModel.AlterFileType;
            this.alter_book_file_size = bookModel.AlterBookFileSize;
            this.alter_sample_file_size = bookModel.AlterSampleFileSize;
            this.alter_book_edition = bookModel.AlterBookEdition;
            this.alter_pack_size = bookModel.AlterPackSize;
            this.alter_page_count = bookModel.AlterPageCount;
            this.is_use_alter = bookModel.isUseAlter;
            this.last_open_date_alter = bookModel.LastOpenDateAlter;
            this.alter_enc_optkey = bookModel.AlterEncOptkey;
            this.toc = bookModel.toc;
            this.toc_ver = bookModel.TocVer;
            this.series_id = bookModel.SeriesID;
            this.series_name = bookModel.SeriesName;
            this.series_issue_id = bookModel.SeriesIssueID;
            this.epub_chapter_count = bookModel.EpubChapterCount;
            this.content_type = bookModel.ContentType;
            this.current_chapter_audio = bookModel.CurrentChapterAudio;
            this.current_sec_audio = bookModel.CurrentSecAudio;
            // A null chapter list leaves the column null. A serialization failure only writes the
            // message to the console and leaves the column null, so construction still finishes.
            if (bookModel.AudioBookChapterList != null)
            {
                try
                {
                    this.audio_book_chapter_list = JsonConvert.SerializeObject(bookModel.AudioBookChapterList);
                }
                catch (Exception exception)
                {
                    Console.WriteLine((exception.Message ?? string.Empty));
                }
            }
        }

        /// <summary>
        /// ExplicitKey means Dapper.Contrib takes the key from this property on insert, get, update
        /// and delete, instead of expecting the database to generate it.
        /// </summary>
        [ExplicitKey]
        public string combined_primary_key { get; set; }
        public string user_name { get; set; }
        /// <summary>
        /// book_id alone repeats across users; it is the column the collection views join on.
        /// </summary>
        public string book_id { get; set; }
        public int book_edition { get; set; }
        public string book_name { get; set; }
        public string author { get; set; }
        public int publisher_id { get; set; }
        public string publisher_name { get; set; }
        public int category_id { get; set; }
        public string category_name { get; set; }
        public bool is_sample { get; set; }
        public string enc_book_filename { get; set; }
        public int book_filesize { get; set; }
        public int sample_filesize { get; set; }
        public string buy_date { get; set; }
        public int page_count { get; set; }
        public string enc_page_loaded { get; set; }
        public string enc_optkey { get; set; }
        public int current_page { get; set; }
        public bool is_active { get; set; }
        public bool has_new_edition { get; set; }
        public bool is_new { get; set; }
        public string download_date { get; set; }
        public string last_open_date { get; set; }
        public string local_buy_date { get; set; }
        public int pack_size { get; set; }
        public bool has_struct { get; set; }
        public string file_type { get; set; }
        public int current_chapter { get; set; }
        public string pdf_bookmarks { get; set; }
        public string epub_bookmarks { get; set; }
        public int collection_id { get; set; }
        public string related_book { get; set; }
        public string related_score { get; set; }
        public int book_id_offset { get; set; }
        public int subs_id { get; set; }
        public string subs_name { get; set; }
        public int invert_read_direction { get; set; }
        /// <summary>
        /// The file that CollectionDBTable.OpenCollectionAssetsDB opens for a collection's first
        /// book.
        /// </summary>
        public string thumbnail_path { get; set; }
        public int thumbnail_edition { get; set; }
        public string valid_through_date { get; set; }
        public string expire_type { get; set; }
        public string valid_through_validation { get; set; }
        public bool alter_is_available { get; set; }
        public string alter_file_type { get; set; }
        public int alter_book_file_size { get; set; }
        public int alter_sample_file_size { get; set; }
        public int alter_book_edition { get; set; }
        public int alter_pack_size { get; set; }
        public int alter_page_count { get; set; }
        public int is_use_alter { get; set; }
        public string last_open_date_alter { get; set; }
        public string alter_enc_optkey { get; set; }
        public string toc { get; set; }
        public int toc_ver { get; set; }
        public int series_id { get; set; }
        public string series_name { get; set; }
        public int series_issue_id { get; set; }
        public int epub_chapter_count { get; set; }
        public string content_type { get; set; }
        public int current_chapter_audio { get; set; }
        public int current_sec_audio { get; set; }
        /// <summary>
        /// JSON text built by the mapping constructor; it is null when the book had no chapter
        /// list.
        /// </summary>
        public string audio_book_chapter_list { get; set; }
    }
}
