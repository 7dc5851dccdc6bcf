/*
 * Lazily creates and caches one instance per service. Each getter builds its concrete type on the
 * first call and returns that same object afterwards. Three fields are private and six are public,
 * so other code can assign or clear the public ones, and the getter then returns whatever is
 * stored.
 */
using valtara.Business.LocalizedString;
using valtara.Business.MyCollection;

internal sealed class ServiceLocator2
{
    private static IUserProfileService userProfileService;
    private static IBookStore bookStore;
    private static ITextFormatter textFormatter;
    /// <summary>
    /// A non-null value assigned here before the first GetLocalStorage call means BookCacheStore is
    /// never created.
    /// </summary>
    public static BookCacheService localStorage;
    public static ICloudSync networkService;
    public static ICollectionStore clipboardService;
    public static IRequestService dialogService;
    public static IUpdateChecker fileService;
    public static IConsentService notificationService;

    /// <summary>
    /// Getter names do not match their return types: this one returns the user profile service,
    /// created as UserAuthClient.
    /// </summary>
    public static IUserProfileService GetLogger()
    {
        if (userProfileService == null)
        {
            userProfileService = new UserAuthClient();
        }
        return userProfileService;
    }

    public static IBookStore GetDataService()
    {
        if (bookStore == null)
        {
            bookStore = new BookManager();
        }
        return bookStore;
    }

    public static ITextFormatter GetLanguageManager()
    {
        if (textFormatter == null)
        {
            textFormatter = new LanguageManager();
        }
        return textFormatter;
    }

    public static BookCacheService GetLocalStorage()
    {
        if (localStorage == null)
        {
            localStorage = new BookCacheStore();
        }
        return localStorage;
    }

    public static ICloudSync GetNetworkService()
    {
        if (networkService == null)
        {
            networkService = new CloudStorageClient();
        }
        return networkService;
    }

    public static ICollectionStore GetClipboardService()
    {
        if (clipboardService == null)
        {
            clipboardService = new MyCollectionService();
        }
        return clipboardService;
    }

    public static IRequestService GetDialogService()
    {
        if (dialogService == null)
        {
            dialogService = new SubmitRequestHandler();
        }
        return dialogService;
    }

    public static IUpdateChecker GetFileService()
    {
        if (fileService == null)
        {
            fileService = new UpdateChecker();
        }
        return fileService;
    }

    /// <summary>
    /// Setting this public field back to null makes the next call build a new ConsentClient2.
    /// </summary>
    public static IConsentService GetNotificationService()
    {
        if (notificationService == null)
        {
            notificationService = new ConsentClient2();
        }
        return notificationService;
    }
}
