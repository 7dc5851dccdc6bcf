/*
 * Backs a book review form. The constructor looks up the book by key and reads the current user's
 * display name and anonymity setting. The view binds to the rating, the comments and the localized
 * labels. SubmitReview posts the review and switches to the success view when the post succeeds.
 * Only the setters that raise change notices refresh the view; Rating and Comments raise none, so
 * they only carry values the view writes in.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Windows;
using App.Ui;
using FluentResults;
using valtara.Business.MyBook.Model;
using valtara.DataAccess.WebService.MyBookAPI.Request;

internal sealed class BookReviewViewModel : ObservableObject
{
    /// <summary>
    /// Filled from ServiceLocator2.GetLogger; it supplies the current user and the access token
    /// that is sent with the review.
    /// </summary>
    private IUserProfileService userProfileService;
    private IRequestService requestService;
    private IBookStore bookStore;
    private ReviewHost host;

    private int rating;

    private string comments;

    private Book book;

    private string appId;

    private string displayName;

    private string thumbnail;

    private string anonymousReviewTitle;

    private bool isEnableSendButton;

    private bool isShowSuccessView;

    public bool IsSubmitted;

    /// <summary>
    /// The book is stored before the following change notice is raised, so any property read in
    /// response to it, such as ReviewTitle, finds the book.
    /// </summary>
    public BookReviewViewModel(string bookKey, ReviewHost host)
    {
        this.userProfileService = ServiceLocator2.GetLogger();
        this.requestService = ServiceLocator2.GetDialogService();
        this.bookStore = ServiceLocator2.GetDataService();
        // Sending starts enabled; SubmitReview turns it off while the request is in flight.
        this.isEnableSendButton = true;
        this.host = host;
        this.SetBook(this.bookStore.GetBook(bookKey));
        this.RaisePropertyChanged(StringTable.bti(-2033510315));
        this.InitializeUserInfo();
    }

    public int Rating
    {
        get
        {
            return this.rating;
        }
        set
        {
            this.rating = value;
        }
    }

    public string Comments
    {
        get
        {
            return this.comments;
        }
        set
        {
            this.comments = value;
        }
    }

    private Book GetBook()
    {
        return this.book;
    }

    private void SetBook(Book value)
    {
        this.book = value;
    }

    public string AppID
    {
        get
        {
            return this.appId;
        }
        set
        {
            this.appId = value;
        }
    }

    public string DisplayName
    {
        get
        {
            return this.displayName;
        }
        set
        {
            this.displayName = value;
            this.RaisePropertyChanged(StringTable.bti(-2033510329));
        }
    }

    public string Thumbnail
    {
        get
        {
            return this.thumbnail;
        }
        set
        {
            this.thumbnail = value;
            this.RaisePropertyChanged(StringTable.bti(-2033510223));
        }
    }

    public string AnonymousReviewTitle
    {
        get
        {
            return this.anonymousReviewTitle;
        }
        set
        {
            this.anonymousReviewTitle = value;
            this.RaisePropertyChanged(StringTable.bti(-2033510239));
        }
    }

    public string SendTitle
    {
        get
        {
            return StringExtensions.Localize(StringTable.bti(-2033473231));
        }
    }

    public string ReviewTitle
    {
        get
        {
            // A localized prefix, a fixed separator string and the book's name; this needs a
            // non-null book, or reading BookName throws.
            return StringExtensions.Localize(StringTable.bti(-2033473821)) + StringTable.bti(-2033477744) + this.GetBook().BookName;
        }
    }

    public string SuccessReviewText
    {
        get
        {
            return StringExtensions.Localize(StringTable.bti(-2033472934));
        }
    }

    public string DoneReviewText
    {
        get
        {
            return StringExtensions.Localize(StringTable.bti(-2033474059));
        }
    }

    public string CloseText
    {
        get
        {
            return StringExtensions.Localize(StringTable.bti(-2033468535));
        }
    }

    public bool IsEnableSendButton
    {
        get
        {
            return this.isEnableSendButton;
        }
        set
        {
            this.isEnableSendButton = value;
            this.RaisePropertyChanged(StringTable.bti(-2033510262));
        }
    }

    public bool IsShowSuccessView
    {
        get
        {
            return this.isShowSuccessView;
        }
        set
        {
            this.isShowSuccessView = value;
            this.RaisePropertyChanged(StringTable.bti(-2033510163));
        }
    }

    /// <summary>
    /// Sends the star rating and the comments as the book's review; the send button stays off
    /// while it is sent and after it is kept.
    /// </summary>
    public async Task SubmitReview()
    {
        this.IsEnableSendButton = false;
        // The access token is read from the user profile service at send time and sent with the
        // book's ID and the rating and comments as they stand.
        Result result = await new BookReviewService().AddReviewAsync(new AddBookReviewRequest(this.userProfileService.GetAccessToken(), this.GetBook().BookID, this.Rating, this.Comments));
        // On success the success view is shown and sending stays off; on a failed result the
        // success view is hidden and the button is enabled again so the user can retry.
        this.IsShowSuccessView = result.IsSuccess;
        this.IsEnableSendButton = !result.IsSuccess;
    }

    private void InitializeUserInfo()
    {
        this.DisplayName = this.userProfileService.GetCurrentUser().DisplayName;
        string text = DateHelper.GetUnixTimestampString();
        // Only a value of 1 builds a title: a localized label between two fixed strings. Any other
        // value leaves the title empty.
        if (this.userProfileService.GetCurrentUser().AnonyMousReview == 1)
        {
            this.AnonymousReviewTitle = StringTable.bti(-2033477250) + StringExtensions.Localize(StringTable.bti(-2033468809)) + StringTable.bti(-2033477258);
            return;
        }

        this.AnonymousReviewTitle = string.Empty;
    }
}
