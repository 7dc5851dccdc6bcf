/*
 * Forwards each public operation of a book store to a service object obtained from
 * ServiceBootstrap, under a fixed key string, with this manager as the first argument, and casts
 * whatever comes back to the declared return type. The constructor fills its five dependency
 * fields the same way: it hands them over in an array and reads them back. Nested
 * IAsyncStateMachine structs carry the fields of the asynchronous operations. Each one's MoveNext
 * is dispatched with the struct boxed in an array and is copied back afterwards, and small static
 * helpers start the structs and register awaiters on their builders. BooksSaveToDb is the one
 * routine written out in full: it returns an action that turns the held books into table rows for
 * the current user and saves them in one call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using FluentResults;
using valtara.Business.Bundle.Model;
using valtara.Business.MyBook.Model;
using valtara.Business.MyCollection.Model;
using valtara.Business.User.Model;
using valtara.DataAccess.Database.MyBookDB;
using valtara.DataAccess.WebService.MyBookAPI.Response;

/// <summary>
/// The five dependency fields stay null until the constructor's InitializeFields call has written
/// them back, so no member can rely on them before construction finishes.
/// </summary>
internal sealed class BookManager : IBookStore
{
    /// <summary>
    /// Read by the action from BooksSaveToDb each time it runs, to stamp every row with the current
    /// user's name. Unlike myBookDataAccess it is not readonly.
    /// </summary>
    private IUserProfileService userProfileService;

    private ICollectionStore collectionStore;

    private BookCacheService bookCacheService;

    /// <summary>
    /// Because it is readonly, this field can be passed by ref only from the constructor. That is
    /// what lets the static InitializeFields assign it.
    /// </summary>
    private readonly MyBookDataAccess myBookDataAccess;

    /// <summary>
    /// Holds the books by string key. Only the dispatched routines fill it, so what the key holds is
    /// set by them; BooksSaveToDb writes its values out.
    /// </summary>
    private IDictionary<string, Book> books;

    /// <summary>
    /// Exposed unchanged through Callback. Setting the property replaces any earlier delegate
    /// rather than combining with it.
    /// </summary>
    private VoidCallback callback;

    /// <summary>
    /// Backing store of HasBookChanges, whatever its name suggests. Reading or writing
    /// HasBookChanges touches only this field.
    /// </summary>
    private bool isSyncing;

    /// <summary>
    /// Like HasBookChanges, this is a plain unsynchronised flag. Any thread may set it through the
    /// setter.
    /// </summary>
    private bool isLoaded;

    /// <summary>
    /// Runs the initialisation dispatch once, before any other member can be called.
    /// </summary>
    public BookManager()
    {
        // All five fields are still null here, so the service receives five nulls and the fields
        // take whatever it leaves in the array. If the call throws, the fields are written back
        // first and the exception then leaves the constructor.
        InitializeFields(ref userProfileService, ref collectionStore, ref bookCacheService, ref myBookDataAccess, ref books);
    }

    public VoidCallback Callback
    {
        get
        {
            return callback;
        }
        set
        {
            callback = value;
        }
    }

    /// <summary>
    /// No locking and no change notification: the getter returns isSyncing and the setter
    /// overwrites it.
    /// </summary>
    public bool HasBookChanges
    {
        get
        {
            return isSyncing;
        }
        set
        {
            isSyncing = value;
        }
    }

    /// <summary>
    /// Backed by isLoaded, and setting it has no other effect here.
    /// </summary>
    public bool HasSettingChanges
    {
        get
        {
            return isLoaded;
        }
        set
        {
            isLoaded = value;
        }
    }

    /// <summary>
    /// The pattern for every forwarding member: build an argument array starting with this, call
    /// the service with the key string, and cast the returned object. A null result passes through
    /// as a null list. An object of another type throws InvalidCastException at this cast.
    /// </summary>
    public List<Book> GetBooks()
    {
        return (List<Book>)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "iD*0D8OuMG", new object[] { this });
    }

    /// <summary>
    /// This is a separate dispatch from GetBooks, so the id list and the book list are read in two
    /// calls. They can differ if the store changes between them.
    /// </summary>
    public List<string> GetBookIds()
    {
        return (List<string>)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "dnW\\68OuMD", new object[] { this });
    }

    /// <summary>
    /// Of the overloads named Add, this one and the string-based one return a Task, while the
    /// (int, int) one returns a Book synchronously. Pick by argument types with care, since the
    /// default value lets Add() bind here.
    /// </summary>
    public Task Add(int value = 0)
    {
        // value is boxed into the array, so a call to Add() with no argument sends a boxed 0.
        return (Task)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "Z;+1j8OuME", new object[] { this, value });
    }

    public Book GetBook(string bookId)
    {
        // bookId is placed in the array as given, with no null or empty check here. A null result
        // becomes a null Book.
        return (Book)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "ktY#L8OuL8", new object[] { this, bookId });
    }

    public Task AddBookAsync(BookDataModel bookData)
    {
        // The Task is only cast, not awaited. An exception thrown during the dispatch itself
        // reaches the caller at once, while a failure inside the returned task appears only when
        // the caller awaits it.
        return (Task)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "g.kF=8OuL6", new object[] { this, bookData });
    }

    public Task<Result<bool>> RefreshAsync(bool force = false)
    {
        // force is boxed as a bool. ProcessCollectionStateMachine has a force field and completes
        // with the same Result<bool> type.
        return (Task<Result<bool>>)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "k>\"fJ8OuLP", new object[] { this, force });
    }

    public Task<Result<bool>> LoadBookDetailsAsync()
    {
        // LoadBookDetailsStateMachine carries only the owner and a Result<bool> builder, which
        // fits this parameterless call.
        return (Task<Result<bool>>)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "$VsPn8OuKH", new object[] { this });
    }

    public Task<Result> DeleteBooks(List<string> bookIds)
    {
        // SubmitBookListStateMachine has the same shape: a bookIds list and a builder for Result.
        // The list reference itself goes into the array.
        return (Task<Result>)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "gJ:U?8OuK?", new object[] { this, bookIds });
    }

    public Task<Result> SaveItemReadingPlace(string firstText, string secondText, string thirdText, string fourthText)
    {
        // The four strings go into the array in declared order, so swapping two arguments at a
        // call site swaps them for the service too. Nothing checks them here.
        return (Task<Result>)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "`D99)8OuKY", new object[] { this, firstText, secondText, thirdText, fourthText });
    }

    public Task<Result<UserOpenBookResponse>> IsNeedSyncReadingPlace(string bookId)
    {
        // OpenBookStateMachine carries a bookId and completes with this same
        // Result<UserOpenBookResponse> type.
        return (Task<Result<UserOpenBookResponse>>)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "p.nIZ8OuKQ", new object[] { this, bookId });
    }

    public Task<Result<PageUrlPair>> GetPageUrlsAsync(string bookId, bool flag)
    {
        // DownloadBookStateMachine has matching bookId and flag fields and a builder for
        // Result<PageUrlPair>.
        return (Task<Result<PageUrlPair>>)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "T2/6X8OuKg", new object[] { this, bookId, flag });
    }

    public Task SaveBookAsync(BookDataModel bookData)
    {
        // SaveBookStateMachine has a bookData field but no owner field, so a machine of that shape
        // has no reference back to this manager.
        return (Task)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "p.eCY8OuL*", new object[] { this, bookData });
    }

    public Book ResolveBook(Book book)
    {
        // Synchronous: the returned object must be a Book or null, and whether it is the same
        // instance as the argument is up to the dispatched routine.
        return (Book)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "`_TB*8OuKr", new object[] { this, book });
    }

    public Task ImportBookIdsAsync(List<string> bookIds)
    {
        // ImportBookIdsStateMachine and ProcessUsersStateMachine both carry bookIds with an owner
        // and a builder for a plain Task.
        return (Task)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "rCg!^8OuKt", new object[] { this, bookIds });
    }

    public void NotifyBookChanged(Book book)
    {
        // Uses iss and returns nothing, so the caller learns of a failure only from an exception
        // raised during this call.
        ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "HV@418OuJY", new object[] { this, book });
    }

    public Task RemoveDownloadedBooks(List<string> bookIds)
    {
        // Same list-in, Task-out shape as ImportBookIdsAsync, but under its own key. The two are
        // separate operations.
        return (Task)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "nk;hS8OuJ\\", new object[] { this, bookIds });
    }

    public void SelectBook(string bookId)
    {
        // Takes only an id, while SetCurrentBook below takes a Book object. Each has its own key.
        ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "S4l^R8OuJW", new object[] { this, bookId });
    }

    public void SetCurrentBook(Book book)
    {
        ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "4A8OG8OuJY", new object[] { this, book });
    }

    public bool IsExpired(Book book)
    {
        // The result must be a boxed bool. A null result throws NullReferenceException on
        // unboxing, and a boxed value of any other type throws InvalidCastException.
        return (bool)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "mn?MP8OuJn", new object[] { this, book });
    }

    public void ClearCache()
    {
        // ClearCache, Refresh and Clear all pass only this and return nothing. They differ only in
        // the key string.
        ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "@nofp8OuMR", new object[] { this });
    }

    public void Refresh()
    {
        ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "e4re78OuMS", new object[] { this });
    }

    public Book Add(int start, int end)
    {
        // start and end are boxed in that order. RangeContext has int fields of the same two
        // names.
        return (Book)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "6;10M8OuJf", new object[] { this, start, end });
    }

    public BookInfo GetBookInfo(string bookId, bool flag = false)
    {
        // flag defaults to false, so GetBookInfo(id) sends a boxed false.
        return (BookInfo)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "_+[X\"8OuJi", new object[] { this, bookId, flag });
    }

    public string GetBookKey(Book book)
    {
        // Looks up a key from a Book, while GetKey below takes a book id string. Both cast the
        // result to string, so null is allowed.
        return (string)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "\"&)Kc8OuK&", new object[] { this, book });
    }

    public Task<string> GetAllTableOfContentsPedia(string bookId)
    {
        // GetTocStateMachine and GetStatusStateMachine both take a bookId and complete with a
        // string, the same result type as this method and GetBookStructure.
        return (Task<string>)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "ND*,C8OuK-", new object[] { this, bookId });
    }

    public Task<string> GetBookStructure(string bookId)
    {
        return (Task<string>)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "C.qDu8OuK8", new object[] { this, bookId });
    }

    /// <summary>
    /// The same unboxing rule as IsExpired applies. Only a boxed bool result is accepted.
    /// </summary>
    public bool Update(Book book)
    {
        return (bool)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "gItC<8OuJr", new object[] { this, book });
    }

    public void Clear()
    {
        ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "ND<8E8OuMQ", new object[] { this });
    }

    public void SyncOptkeys(string[] optkeys)
    {
        // The array reference is passed, not a copy. SyncOptkeysStateMachine has an optkeys field
        // and a void builder, which fits this void return.
        ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "f1\\t88OuK0", new object[] { this, optkeys });
    }

    public Task<Result> Add(string firstText, string secondText, string thirdText, int number)
    {
        // The arguments match UpdatePositionStateMachine's firstText, secondText, thirdText and
        // number fields and its Result builder.
        return (Task<Result>)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "^eIU\"8OuM>", new object[] { this, firstText, secondText, thirdText, number });
    }

    public string GetKey(string bookId)
    {
        return (string)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "\"AMZe8OuMC", new object[] { this, bookId });
    }

    /// <summary>
    /// The action writes every book the store holds to the signed-in user's rows of the book table.
    /// </summary>
    public Action BooksSaveToDb()
    {
        // Nothing runs until the action is invoked. Each run reads the current user and the
        // dictionary at that moment, so books added after BooksSaveToDb returns are still written.
        return () =>
        {
            // Fetched once per run and shared by every row. If the current user is null, reading
            // UserName throws before any row is built.
            string userName = userProfileService.GetCurrentUser().UserName;
            List<MyBookDBTable> rows = new List<MyBookDBTable>();
            // Goes through Values in the dictionary's own order. With two books the list gets two
            // rows carrying the same userName, and an empty store yields an empty list.
            foreach (Book book in books.Values)
            {
                rows.Add(new MyBookDBTable(userName, book));
            }
            // All rows go to SaveBooks in one call after the loop, so an exception inside the loop
            // means this run saves nothing.
            myBookDataAccess.SaveBooks(rows);
        };
    }

    private List<MyBookDBTable> GetTableRows()
    {
        // Private and synchronous: the list comes straight back from the dispatch and is not
        // wrapped in a Task.
        return (List<MyBookDBTable>)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "i_<3D8OuM@", new object[] { this });
    }

    private void ObserveTask(Task<bool> task)
    {
        // Returns once the dispatch returns. It does not wait on task itself, and the task object,
        // not its result, is what is passed.
        ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "ZqX=k8OuM@", new object[] { this, task });
    }

    private static void StartImportBookIds(ref ImportBookIdsStateMachine stateMachine)
    {
        // builder.Start runs MoveNext on the calling thread at once, up to the first await that
        // has not yet completed. Passing by ref means the caller's struct is the one that runs.
        stateMachine.builder.Start(ref stateMachine);
    }

    private static void StartSaveBook(ref SaveBookStateMachine stateMachine)
    {
        // Same start pattern as StartImportBookIds, applied to the machine whose builder has no
        // owner to reach.
        stateMachine.builder.Start(ref stateMachine);
    }

    private static void StartProcessUsers(ref ProcessUsersStateMachine stateMachine)
    {
        // Starts the machine that walks a bookIds list with a List enumerator.
        stateMachine.builder.Start(ref stateMachine);
    }

    private static void StartRefreshBooks(ref RefreshBooksStateMachine stateMachine)
    {
        // Starts the machine holding bookData plus local lists of books and ids.
        stateMachine.builder.Start(ref stateMachine);
    }

    private static void StartGetToc(ref GetTocStateMachine stateMachine)
    {
        // Each Start helper is static and takes the struct by ref, so no copy of the machine is
        // made before it starts.
        stateMachine.builder.Start(ref stateMachine);
    }

    private static void StartUpdatePosition(ref UpdatePositionStateMachine stateMachine)
    {
        // Starts the machine whose Result builder matches the string-based Add overload.
        stateMachine.builder.Start(ref stateMachine);
    }

    private static void StartGetStatus(ref GetStatusStateMachine stateMachine)
    {
        // Starts the machine that completes with a string after one Result<string> await.
        stateMachine.builder.Start(ref stateMachine);
    }

    /// <summary>
    /// Starts the void-builder machine, which produces no Task the caller can observe.
    /// </summary>
    private static void StartSyncOptkeys(ref SyncOptkeysStateMachine stateMachine)
    {
        stateMachine.builder.Start(ref stateMachine);
    }

    /// <summary>
    /// Starts the machine that completes with Result&lt;bool&gt; after a mix of Task and Result
    /// awaits.
    /// </summary>
    private static void StartProcessCollection(ref ProcessCollectionStateMachine stateMachine)
    {
        stateMachine.builder.Start(ref stateMachine);
    }

    /// <summary>
    /// Starts the machine that awaits the book, bundle and collection triple.
    /// </summary>
    private static void StartLoadBookDetails(ref LoadBookDetailsStateMachine stateMachine)
    {
        stateMachine.builder.Start(ref stateMachine);
    }

    /// <summary>
    /// Takes every dependency by ref so that the static helper can assign the instance's fields,
    /// including the readonly one, through a single array exchange.
    /// </summary>
    private static void InitializeFields(ref IUserProfileService userProfileService, ref ICollectionStore collectionStore, ref BookCacheService bookCacheService, ref MyBookDataAccess myBookDataAccess, ref IDictionary<string, Book> books)
    {
        // The array starts with the caller's current values, which are all null when this is
        // called from the constructor.
        object[] array = new object[5] { userProfileService, collectionStore, bookCacheService, myBookDataAccess, books };
        try
        {
            // The service may replace any slot. Whatever each slot holds afterwards becomes the
            // new field value.
            ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "'i%P\"8OuMM", array);
        }
        finally
        {
            // Runs in finally, so the copy-back happens even if the dispatch throws. The casts run
            // in order, so a wrong type in one slot throws InvalidCastException and leaves the
            // later fields unassigned.
            userProfileService = (IUserProfileService)array[0];
            collectionStore = (ICollectionStore)array[1];
            bookCacheService = (BookCacheService)array[2];
            myBookDataAccess = (MyBookDataAccess)array[3];
            books = (IDictionary<string, Book>)array[4];
        }
    }

    /// <summary>
    /// Starts the machine that awaits a Result and then a plain Task for a bookIds list.
    /// </summary>
    private static void StartSubmitBookList(ref SubmitBookListStateMachine stateMachine)
    {
        stateMachine.builder.Start(ref stateMachine);
    }

    /// <summary>
    /// Starts the machine that awaits a List&lt;MyBookDBTable&gt;.
    /// </summary>
    private static void StartLoadTables(ref LoadTablesStateMachine stateMachine)
    {
        stateMachine.builder.Start(ref stateMachine);
    }

    /// <summary>
    /// Starts the machine holding four strings for one Result await.
    /// </summary>
    private static void StartUpdateBook(ref UpdateBookStateMachine stateMachine)
    {
        stateMachine.builder.Start(ref stateMachine);
    }

    /// <summary>
    /// Starts the machine that awaits a UserOpenBookResponse result for one bookId.
    /// </summary>
    private static void StartOpenBook(ref OpenBookStateMachine stateMachine)
    {
        stateMachine.builder.Start(ref stateMachine);
    }

    /// <summary>
    /// Starts the machine for the page-URL download path.
    /// </summary>
    private static void StartDownloadBook(ref DownloadBookStateMachine stateMachine)
    {
        stateMachine.builder.Start(ref stateMachine);
    }

    /// <summary>
    /// Auto layout lets the runtime order the fields, which rules out marshalling this struct to
    /// native code. It is only ever boxed or passed by ref.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct DownloadBookStateMachine : IAsyncStateMachine
    {
        /// <summary>
        /// Carried with the rest of the struct through every dispatch. The builder and the await
        /// helpers here never read it.
        /// </summary>
        public int state;

        /// <summary>
        /// A mutable struct that completes the Task&lt;Result&lt;PageUrlPair&gt;&gt; for this
        /// operation. It must be used through this field or by ref, because a copy would complete a
        /// different task.
        /// </summary>
        public AsyncTaskMethodBuilder<Result<PageUrlPair>> builder;

        /// <summary>
        /// The struct is not an instance member of BookManager, so this field is its only path to
        /// the manager.
        /// </summary>
        public BookManager owner;

        public string bookId;

        public bool flag;

        /// <summary>
        /// The private fields from here on hold values that must survive a suspension, because the
        /// struct is the only state kept between resumptions.
        /// </summary>
        private IUserProfileService userProfileService;

        private List<MyBookDBTable> tables;

        private string firstValue;

        private string secondValue;

        /// <summary>
        /// Holds the start response's result, with its value in startResponse, so both are still
        /// available after later awaits.
        /// </summary>
        private Result<BookDownloadStartResponse> startResult;

        /// <summary>
        /// Has its own helper, AwaitOnCompleted, because each awaiter type needs a matching
        /// overload on the builder call.
        /// </summary>
        private TaskAwaiter<Result<BookDownloadStartResponse>> startAwaiter;

        private Book book;

        private BookDownloadStartResponse startResponse;

        private PageUrlPair pageUrlPair;

        /// <summary>
        /// Used for plain Task awaits. tocAwaiter and resultAwaiter cover the two typed awaits that
        /// follow.
        /// </summary>
        private TaskAwaiter taskAwaiter;

        private TaskAwaiter<Result<UserGetBookTocResponse>> tocAwaiter;

        private TaskAwaiter<Result> resultAwaiter;

        void IAsyncStateMachine.MoveNext()
        {
            // Boxing copies the whole struct into the array, and the dispatched body works on that
            // copy.
            object[] array = new object[1] { this };
            try
            {
                ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "=AM^f8OuKc", array);
            }
            finally
            {
                // Assigning back to this is what carries the state, awaiters and results out of
                // the dispatch. Without it the next resumption would start from the old copy.
                // Being in finally, it also applies when the body throws.
                this = (DownloadBookStateMachine)array[0];
            }
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            // Forwards the boxed machine to the builder so that later resumptions run that box.
            // DebuggerHidden keeps the debugger from stepping into it.
            builder.SetStateMachine(stateMachine);
        }

        private static void AwaitOnCompleted(ref TaskAwaiter<Result<BookDownloadStartResponse>> awaiter, ref DownloadBookStateMachine stateMachine)
        {
            // Registers this machine to run MoveNext again when the awaiter completes. The first
            // such call moves the struct into a heap box owned by the builder, and later state
            // lives there.
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }

        private static void AwaitOnCompleted1(ref TaskAwaiter awaiter, ref DownloadBookStateMachine stateMachine)
        {
            // The plain Task overload. Its body is the same as the typed helpers beside it.
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }

        private static void AwaitOnCompleted2(ref TaskAwaiter<Result<UserGetBookTocResponse>> awaiter, ref DownloadBookStateMachine stateMachine)
        {
            // The overload for the table-of-contents result awaiter.
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }

        private static void AwaitOnCompleted3(ref TaskAwaiter<Result> awaiter, ref DownloadBookStateMachine stateMachine)
        {
            // The overload for a non-generic Result awaiter.
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }
    }

    /// <summary>
    /// Awaits the book, bundle and collection triple once. It also has six numbered helpers for
    /// plain Task awaiters that all share the single taskAwaiter field.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct LoadBookDetailsStateMachine : IAsyncStateMachine
    {
        public int state;

        public AsyncTaskMethodBuilder<Result<bool>> builder;

        public BookManager owner;

        /// <summary>
        /// Kept in a field so the triple's parts can still be read after the plain Task awaits that
        /// may follow.
        /// </summary>
        private Result<(BookDataModel Book, BundleInformationModel Bundle, MyCollectionDataModel Collection)> detailsResult;

        private TaskAwaiter<Result<(BookDataModel Book, BundleInformationModel Bundle, MyCollectionDataModel Collection)>> detailsAwaiter;

        /// <summary>
        /// A flag that has to persist across awaits along with the rest of the struct.
        /// </summary>
        private bool succeeded;

        private TaskAwaiter taskAwaiter;

        void IAsyncStateMachine.MoveNext()
        {
            object[] array = new object[1] { this };
            try
            {
                ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "W_ZDc8OuKI", array);
            }
            finally
            {
                // Same copy-back rule as every MoveNext here: the struct is replaced by the
                // dispatched copy even if the dispatch throws.
                this = (LoadBookDetailsStateMachine)array[0];
            }
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            builder.SetStateMachine(stateMachine);
        }

        private static void AwaitOnCompleted(ref TaskAwaiter<Result<(BookDataModel Book, BundleInformationModel Bundle, MyCollectionDataModel Collection)>> awaiter, ref LoadBookDetailsStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }

        /// <summary>
        /// AwaitOnCompleted1 through AwaitOnCompleted6 have identical parameters and bodies, so any
        /// of them registers a plain Task awaiter the same way.
        /// </summary>
        private static void AwaitOnCompleted1(ref TaskAwaiter awaiter, ref LoadBookDetailsStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }

        private static void AwaitOnCompleted2(ref TaskAwaiter awaiter, ref LoadBookDetailsStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }

        private static void AwaitOnCompleted3(ref TaskAwaiter awaiter, ref LoadBookDetailsStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }

        private static void AwaitOnCompleted4(ref TaskAwaiter awaiter, ref LoadBookDetailsStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }

        private static void AwaitOnCompleted5(ref TaskAwaiter awaiter, ref LoadBookDetailsStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }

        private static void AwaitOnCompleted6(ref TaskAwaiter awaiter, ref LoadBookDetailsStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }
    }

    /// <summary>
    /// A class rather than a struct, so one instance holding a book id and its manager can be
    /// shared by reference.
    /// </summary>
    private sealed class RequestContext
    {
        public string bookId;

        public BookManager owner;
    }

    /// <summary>
    /// A single await on a table-of-contents result, completing with a string.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct GetTocStateMachine : IAsyncStateMachine
    {
        public int state;

        public AsyncTaskMethodBuilder<string> builder;

        public BookManager owner;

        public string bookId;

        private TaskAwaiter<Result<UserGetBookTocResponse>> tocAwaiter;

        void IAsyncStateMachine.MoveNext()
        {
            object[] array = new object[1] { this };
            try
            {
                ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "#>@og8OuK$", array);
            }
            finally
            {
                this = (GetTocStateMachine)array[0];
            }
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            builder.SetStateMachine(stateMachine);
        }

        private static void AwaitOnCompleted(ref TaskAwaiter<Result<UserGetBookTocResponse>> awaiter, ref GetTocStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }
    }

    /// <summary>
    /// With AsyncVoidMethodBuilder there is no Task to await. An exception escaping the machine is
    /// raised on the captured synchronization context or the thread pool instead of being returned
    /// to a caller.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct SyncOptkeysStateMachine : IAsyncStateMachine
    {
        public int state;

        public AsyncVoidMethodBuilder builder;

        public string[] optkeys;

        public BookManager owner;

        private TaskAwaiter taskAwaiter;

        /// <summary>
        /// The typed awaiter for the list of optkey update responses. The two plain Task helpers
        /// and the Result helper cover its other awaits.
        /// </summary>
        private TaskAwaiter<Result<List<BookUpdateOptkeyResponse>>> optkeyAwaiter;

        /// <summary>
        /// Keeps table rows across awaits in this machine.
        /// </summary>
        private List<MyBookDBTable> tables;

        private TaskAwaiter<Result> resultAwaiter;

        void IAsyncStateMachine.MoveNext()
        {
            object[] array = new object[1] { this };
            try
            {
                ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "/58o88OuM0", array);
            }
            finally
            {
                this = (SyncOptkeysStateMachine)array[0];
            }
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            builder.SetStateMachine(stateMachine);
        }

        private static void AwaitOnCompleted(ref TaskAwaiter awaiter, ref SyncOptkeysStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }

        private static void AwaitOnCompleted1(ref TaskAwaiter<Result<List<BookUpdateOptkeyResponse>>> awaiter, ref SyncOptkeysStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }

        private static void AwaitOnCompleted2(ref TaskAwaiter awaiter, ref SyncOptkeysStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }

        private static void AwaitOnCompleted3(ref TaskAwaiter<Result> awaiter, ref SyncOptkeysStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }
    }

    /// <summary>
    /// Walks a bookIds list and awaits a plain Task along the way.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct ProcessUsersStateMachine : IAsyncStateMachine
    {
        public int state;

        public AsyncTaskMethodBuilder builder;

        public BookManager owner;

        public List<string> bookIds;

        private UserModel user;

        /// <summary>
        /// A struct enumerator stored in a field, so the position survives each await. It advances
        /// only through this field, and changing the list while it is in use makes its MoveNext
        /// throw InvalidOperationException.
        /// </summary>
        private List<string>.Enumerator bookIdEnumerator;

        private TaskAwaiter taskAwaiter;

        void IAsyncStateMachine.MoveNext()
        {
            object[] array = new object[1] { this };
            try
            {
                ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "Gt_\"/8OuJU", array);
            }
            finally
            {
                this = (ProcessUsersStateMachine)array[0];
            }
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            builder.SetStateMachine(stateMachine);
        }

        private static void AwaitOnCompleted(ref TaskAwaiter awaiter, ref ProcessUsersStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }
    }

    /// <summary>
    /// Carries only bookData and has no owner field, so it holds no reference back to any
    /// BookManager.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct SaveBookStateMachine : IAsyncStateMachine
    {
        public int state;

        public AsyncTaskMethodBuilder builder;

        public BookDataModel bookData;

        private TaskAwaiter taskAwaiter;

        void IAsyncStateMachine.MoveNext()
        {
            object[] array = new object[1] { this };
            try
            {
                ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "Mb[&C8OuL+", array);
            }
            finally
            {
                this = (SaveBookStateMachine)array[0];
            }
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            builder.SetStateMachine(stateMachine);
        }

        private static void AwaitOnCompleted(ref TaskAwaiter awaiter, ref SaveBookStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }
    }

    /// <summary>
    /// Holds a start and an end value together as one shared object.
    /// </summary>
    private sealed class RangeContext
    {
        public int start;

        public int end;
    }

    /// <summary>
    /// Completes with the same Result&lt;UserOpenBookResponse&gt; type that it awaits.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct OpenBookStateMachine : IAsyncStateMachine
    {
        public int state;

        public AsyncTaskMethodBuilder<Result<UserOpenBookResponse>> builder;

        public BookManager owner;

        public string bookId;

        private TaskAwaiter<Result<UserOpenBookResponse>> openAwaiter;

        void IAsyncStateMachine.MoveNext()
        {
            object[] array = new object[1] { this };
            try
            {
                ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "*)B@*8OuKR", array);
            }
            finally
            {
                this = (OpenBookStateMachine)array[0];
            }
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            builder.SetStateMachine(stateMachine);
        }

        private static void AwaitOnCompleted(ref TaskAwaiter<Result<UserOpenBookResponse>> awaiter, ref OpenBookStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }
    }

    /// <summary>
    /// Awaits a Task that yields a list of table rows, but completes with a plain Task and holds no
    /// list field itself.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct LoadTablesStateMachine : IAsyncStateMachine
    {
        public int state;

        public AsyncTaskMethodBuilder builder;

        public BookManager owner;

        private TaskAwaiter<List<MyBookDBTable>> tablesAwaiter;

        void IAsyncStateMachine.MoveNext()
        {
            object[] array = new object[1] { this };
            try
            {
                ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "1/:V?8OuL1", array);
            }
            finally
            {
                this = (LoadTablesStateMachine)array[0];
            }
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            builder.SetStateMachine(stateMachine);
        }

        private static void AwaitOnCompleted(ref TaskAwaiter<List<MyBookDBTable>> awaiter, ref LoadTablesStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }
    }

    /// <summary>
    /// Carries three strings and an int through one Result await.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct UpdatePositionStateMachine : IAsyncStateMachine
    {
        public int state;

        public AsyncTaskMethodBuilder<Result> builder;

        public BookManager owner;

        public string firstText;

        public string secondText;

        public string thirdText;

        public int number;

        private TaskAwaiter<Result> resultAwaiter;

        void IAsyncStateMachine.MoveNext()
        {
            object[] array = new object[1] { this };
            try
            {
                ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "9heDY8OuM=", array);
            }
            finally
            {
                this = (UpdatePositionStateMachine)array[0];
            }
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            builder.SetStateMachine(stateMachine);
        }

        private static void AwaitOnCompleted(ref TaskAwaiter<Result> awaiter, ref UpdatePositionStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }
    }

    /// <summary>
    /// Carries four strings across a single Result await. Its fields match
    /// SaveItemReadingPlace.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct UpdateBookStateMachine : IAsyncStateMachine
    {
        /// <summary>
        /// Used only through the dispatch and copied back in MoveNext, like the others.
        /// </summary>
        public int state;

        public AsyncTaskMethodBuilder<Result> builder;

        public BookManager owner;

        public string firstText;

        public string secondText;

        public string thirdText;

        public string fourthText;

        private TaskAwaiter<Result> resultAwaiter;

        void IAsyncStateMachine.MoveNext()
        {
            object[] array = new object[1] { this };
            try
            {
                ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "8l&5X8OuK\\", array);
            }
            finally
            {
                this = (UpdateBookStateMachine)array[0];
            }
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            builder.SetStateMachine(stateMachine);
        }

        private static void AwaitOnCompleted(ref TaskAwaiter<Result> awaiter, ref UpdateBookStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }
    }

    /// <summary>
    /// This machine holds the force flag plus the triple result, and it awaits both plain Task and
    /// Result tasks. It completes with Result&lt;bool&gt;, the same type RefreshAsync returns.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct ProcessCollectionStateMachine : IAsyncStateMachine
    {
        /// <summary>
        /// Carried with force and the triple result in every copy of the struct.
        /// </summary>
        public int state;

        public AsyncTaskMethodBuilder<Result<bool>> builder;

        public bool force;

        public BookManager owner;

        private Result<(BookDataModel Book, BundleInformationModel Bundle, MyCollectionDataModel Collection)> detailsResult;

        private TaskAwaiter<Result<(BookDataModel Book, BundleInformationModel Bundle, MyCollectionDataModel Collection)>> detailsAwaiter;

        /// <summary>
        /// Shared by the six plain Task helpers. resultAwaiter serves the one Result helper,
        /// AwaitOnCompleted5.
        /// </summary>
        private TaskAwaiter taskAwaiter;

        private TaskAwaiter<Result> resultAwaiter;

        void IAsyncStateMachine.MoveNext()
        {
            object[] array = new object[1] { this };
            try
            {
                ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "E)'2(8OuLh", array);
            }
            finally
            {
                this = (ProcessCollectionStateMachine)array[0];
            }
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            builder.SetStateMachine(stateMachine);
        }

        private static void AwaitOnCompleted(ref TaskAwaiter<Result<(BookDataModel Book, BundleInformationModel Bundle, MyCollectionDataModel Collection)>> awaiter, ref ProcessCollectionStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }

        private static void AwaitOnCompleted1(ref TaskAwaiter awaiter, ref ProcessCollectionStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }

        private static void AwaitOnCompleted2(ref TaskAwaiter awaiter, ref ProcessCollectionStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }

        private static void AwaitOnCompleted3(ref TaskAwaiter awaiter, ref ProcessCollectionStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }

        private static void AwaitOnCompleted4(ref TaskAwaiter awaiter, ref ProcessCollectionStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }

        private static void AwaitOnCompleted5(ref TaskAwaiter<Result> awaiter, ref ProcessCollectionStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }

        private static void AwaitOnCompleted6(ref TaskAwaiter awaiter, ref ProcessCollectionStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }

        private static void AwaitOnCompleted7(ref TaskAwaiter awaiter, ref ProcessCollectionStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }
    }

    /// <summary>
    /// Has one Result await helper and one plain Task helper.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct SubmitBookListStateMachine : IAsyncStateMachine
    {
        public int state;

        public AsyncTaskMethodBuilder<Result> builder;

        public BookManager owner;

        public List<string> bookIds;

        private TaskAwaiter<Result> resultAwaiter;

        private TaskAwaiter taskAwaiter;

        void IAsyncStateMachine.MoveNext()
        {
            object[] array = new object[1] { this };
            try
            {
                ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "\"&D]f8OuKE", array);
            }
            finally
            {
                this = (SubmitBookListStateMachine)array[0];
            }
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            builder.SetStateMachine(stateMachine);
        }

        private static void AwaitOnCompleted(ref TaskAwaiter<Result> awaiter, ref SubmitBookListStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }

        private static void AwaitOnCompleted1(ref TaskAwaiter awaiter, ref SubmitBookListStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }
    }

    /// <summary>
    /// books and bookIds are List fields kept across its plain Task awaits. Its six helpers are
    /// identical.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct RefreshBooksStateMachine : IAsyncStateMachine
    {
        public int state;

        public AsyncTaskMethodBuilder builder;

        public BookDataModel bookData;

        public BookManager owner;

        private TaskAwaiter taskAwaiter;

        private List<Book> books;

        private List<string> bookIds;

        void IAsyncStateMachine.MoveNext()
        {
            object[] array = new object[1] { this };
            try
            {
                ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "+\\kg.8OuLH", array);
            }
            finally
            {
                this = (RefreshBooksStateMachine)array[0];
            }
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            builder.SetStateMachine(stateMachine);
        }

        private static void AwaitOnCompleted(ref TaskAwaiter awaiter, ref RefreshBooksStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }

        private static void AwaitOnCompleted1(ref TaskAwaiter awaiter, ref RefreshBooksStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }

        private static void AwaitOnCompleted2(ref TaskAwaiter awaiter, ref RefreshBooksStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }

        private static void AwaitOnCompleted3(ref TaskAwaiter awaiter, ref RefreshBooksStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }

        private static void AwaitOnCompleted4(ref TaskAwaiter awaiter, ref RefreshBooksStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }

        private static void AwaitOnCompleted5(ref TaskAwaiter awaiter, ref RefreshBooksStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }
    }

    /// <summary>
    /// All four delegate fields are static and writable, so they are shared by every BookManager.
    /// They stay null until assigned, and invoking one while it is null throws
    /// NullReferenceException.
    /// </summary>
    [Serializable]
    private sealed class BookSelectors
    {
        /// <summary>
        /// Maps a table row to a string. tableBookSelector maps the same row type to a Book.
        /// </summary>
        public static Func<MyBookDBTable, string> tableIdSelector;

        public static Func<MyBookDBTable, Book> tableBookSelector;

        /// <summary>
        /// Maps a Book to a string. bookCopySelector maps a Book to another Book.
        /// </summary>
        public static Func<Book, string> bookIdSelector;

        public static Func<Book, Book> bookCopySelector;

        /// <summary>
        /// Created once when the type is initialised. Being static readonly, the reference cannot
        /// be replaced, though the delegate fields stay writable.
        /// </summary>
        public static readonly BookSelectors Instance = new BookSelectors();
    }

    /// <summary>
    /// Awaits a Result&lt;string&gt; and completes with a plain string.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct GetStatusStateMachine : IAsyncStateMachine
    {
        public int state;

        public AsyncTaskMethodBuilder<string> builder;

        public BookManager owner;

        public string bookId;

        private TaskAwaiter<Result<string>> statusAwaiter;

        void IAsyncStateMachine.MoveNext()
        {
            object[] array = new object[1] { this };
            try
            {
                ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "cV.,08OuK<", array);
            }
            finally
            {
                this = (GetStatusStateMachine)array[0];
            }
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            builder.SetStateMachine(stateMachine);
        }

        private static void AwaitOnCompleted(ref TaskAwaiter<Result<string>> awaiter, ref GetStatusStateMachine stateMachine)
        {
            stateMachine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
        }
    }

    /// <summary>
    /// Unlike the other machines, this one has no awaiter field and no await helper.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct ImportBookIdsStateMachine : IAsyncStateMachine
    {
        public int state;

        public AsyncTaskMethodBuilder builder;

        public List<string> bookIds;

        public BookManager owner;

        void IAsyncStateMachine.MoveNext()
        {
            object[] array = new object[1] { this };
            try
            {
                ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "lqC2M8OuJ]", array);
            }
            finally
            {
                // The copy-back also applies here, so bookIds and state changes made in the
                // dispatch persist.
                this = (ImportBookIdsStateMachine)array[0];
            }
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            // Forwards to the builder like every other machine's SetStateMachine.
            builder.SetStateMachine(stateMachine);
        }
    }
}
