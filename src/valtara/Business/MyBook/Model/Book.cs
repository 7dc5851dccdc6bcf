/*
 * Holds one library book's listing data, reading position and download progress as plain settable
 * properties, with a parallel set of Alter-prefixed properties for an alternative file of the same
 * book. Nothing is checked on set; the read-only members Tag, IsInvertReadDirection,
 * IsVerticalReadDirection and hasToc compute their answers from BookID, InvertReadDirection and
 * TocVer on every call.
 */
using System.Collections.Generic;
using App.Ui;

namespace valtara.Business.MyBook.Model
{
    /// <summary>
    /// A book of the user's library as the service lists it; MyBookDBTable stores one per user.
    /// </summary>
    public class Book
    {
        public string BookID { get; set; }
        public int BookEdition { get; set; }
        public string BookName { get; set; }
        public string BookAuthor { get; set; }
        public int PublisherID { get; set; }
        public string PublisherName { get; set; }
        public int CategoryID { get; set; }
        public string CategoryName { get; set; }
        public bool IsSample { get; set; }
        public int BookFileSize { get; set; }
        public int SampleFileSize { get; set; }
        public string BuyDate { get; set; }
        public int PageCount { get; set; }
        /// <summary>
        /// RequestSigner.ComputeBookKey returns this key unless isUseAlter is exactly 1, so -1 (not
        /// chosen yet) also uses this one.
        /// </summary>
        public string EncOptkey { get; set; }
        public int CurrentPage { get; set; }
        public int CurrentPagePdf { get; set; }
        public bool HasNewEdition { get; set; }
        public bool IsNew { get; set; }
        public string DownloadDate { get; set; }
        public string LastOpenDate { get; set; }
        public string LocalBuyDate { get; set; }
        public int PackSize { get; set; }
        public bool HasStruct { get; set; }
        public string FileType { get; set; }
        public int CurrentChapter { get; set; }
        public string PdfBookmarks { get; set; }
        public string EpubBookmarks { get; set; }
        public string BookRelated { get; set; }
        public string BookRelatedScore { get; set; }
        public int BookIDOffset { get; set; }
        public int SubsID { get; set; }
        public string SubsName { get; set; }
        /// <summary>
        /// 0 reads left to right, 1 right to left, 2 top to bottom.
        /// </summary>
        public int InvertReadDirection { get; set; }
        public string BookThumbnailPath { get; set; }
        public string ThumbPath { get; set; }
        public int ThumbnailEdition { get; set; }
        public string ValidThroughDate { get; set; }
        public string ValidThroughValidation { get; set; }
        public string ExpireType { get; set; }
        public bool AlterIsAvailable { get; set; }
        public string AlterFileType { get; set; }
        public int AlterBookFileSize { get; set; }
        public int AlterSampleFileSize { get; set; }
        public int AlterBookEdition { get; set; }
        public int AlterPackSize { get; set; }
        public int AlterPageCount { get; set; }
        /// <summary>
        /// -1 not chosen yet, 0 the main file, 1 the alternative file.
        /// </summary>
        public int isUseAlter { get; set; }
        public string LastOpenDateAlter { get; set; }
        /// <summary>
        /// Returned by RequestSigner.ComputeBookKey only when isUseAlter is exactly 1.
        /// </summary>
        public string AlterEncOptkey { get; set; }
        public string toc { get; set; }
        public int TocVer { get; set; }
        public int SeriesID { get; set; }
        public string SeriesName { get; set; }
        public int SeriesIssueID { get; set; }
        public int EpubChapterCount { get; set; }
        public string ContentType { get; set; }
        public int CurrentChapterAudio { get; set; }
        public int CurrentSecAudio { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null until a caller assigns a list.
        /// </summary>
        public List<AudioChapter> AudioBookChapterList { get; set; }
        public DownloadState DownloadState { get; set; }
        public double DownloadPercent { get; set; }

        /// <summary>
        /// The shelf and the collections tell books apart by their id.
        /// </summary>
        public string Tag
        {
            // Reads through to BookID on each get, so a later change of BookID changes the tag
            // too, and a null BookID gives a null tag.
            get { return BookID; }
        }

        public bool IsInvertReadDirection
        {
            // Only the value 1 counts as inverted; 0 and 2 both give false here, and 2 is reported
            // by IsVerticalReadDirection instead, so the two flags are never true together.
            get { return InvertReadDirection == 1; }
        }

        public bool IsVerticalReadDirection
        {
            // Values other than 0, 1 or 2 make both direction flags false.
            get { return InvertReadDirection == 2; }
        }

        /// <summary>
        /// A book has a table of contents on the service once it has a version of one.
        /// </summary>
        public bool hasToc()
        {
            // Only TocVer decides: zero or negative means no table of contents, whatever the toc
            // string holds.
            return TocVer > 0;
        }
    }
}
