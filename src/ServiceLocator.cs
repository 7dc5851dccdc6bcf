/*
 * Lazily builds and caches one schema migrator and one client per web-service interface, and hands
 * that same object to every later caller. Each client is built with AppPaths.ActiveServerName as
 * it reads at the first request. The static getters work without any ServiceLocator instance.
 */
using System.Net.Http;
using Newtonsoft.Json;
using static valtara.Common;
using valtara.DataAccess.WebService.UserAPI.Request;
using System.Net.Http.Headers;
using valtara.Business.User.Model;
using valtara.DataAccess.WebService;
using System.Windows;
using System.Windows.Threading;

internal sealed class ServiceLocator
{
	/// <summary>
	/// Set on the first GetInstance call and returned after that; none of the static getters below
	/// read it.
	/// </summary>
	private static ServiceLocator instance = null;

	private static SchemaMigrator schemaMigrator;
	private static IUserApiClient userApiClient;
	private static IMyBookApi myBookApi;
	private static ICollectionSyncClient collectionSyncClient;
	private static ICommentClient commentClient;
	private static IAppUpdateClient appUpdateClient;
	private static IConsentApi consentApi;
	public ServiceLocator() { }

	public static ServiceLocator GetInstance()
	{
		if (instance == null)
			instance = new ServiceLocator();
		return instance;
	}

	/// <summary>
	/// Takes no server name, unlike the clients below.
	/// </summary>
	public static SchemaMigrator GetNavigationService()
	{
		if (schemaMigrator == null)
			schemaMigrator = new SchemaMigrator();
		return schemaMigrator;
	}

	public static IUserApiClient GetUserService()
	{
		// The server name is read only here, so a client created before ActiveServerName changes
		// keeps using the old server; the other getters behave the same way.
		if (userApiClient == null)
			userApiClient = new UserApiClient(AppPaths.ActiveServerName);
		return userApiClient;
	}

	public static IMyBookApi GetLibraryService()
	{
		if (myBookApi == null)
			myBookApi = new MyBookServiceClient(AppPaths.ActiveServerName);
		return myBookApi;
	}

	public static ICollectionSyncClient GetReaderService()
	{
		if (collectionSyncClient == null)
			collectionSyncClient = new CollectionSyncClient(AppPaths.ActiveServerName);
		return collectionSyncClient;
	}

	public static ICommentClient GetAccountService()
	{
		if (commentClient == null)
			commentClient = new CommentServiceClient(AppPaths.ActiveServerName);
		return commentClient;
	}

	public static IAppUpdateClient GetNotificationService()
	{
		if (appUpdateClient == null)
			appUpdateClient = new AppUpdateClient(AppPaths.ActiveServerName);
		return appUpdateClient;
	}

	public static IConsentApi GetStorageService()
	{
		if (consentApi == null)
			consentApi = new ConsentClient(AppPaths.ActiveServerName);
		return consentApi;
	}
}
