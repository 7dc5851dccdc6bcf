/*
 * Sends collection requests through the base web-service caller. The request type selects the Sync
 * overload, and each overload names the CollectionLogic service and its own operation, then
 * returns the server's typed response. The final null is passed unchanged to SendAsync.
 */
using System.Threading.Tasks;
using valtara.Business.MyCollection.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.CollectionAPI.Request;

internal sealed class CollectionSyncClient : WebServiceCaller2, ICollectionSyncClient
{
	public CollectionSyncClient(string url) : base(url)
	{
	}

	public async Task<ServerResponse<MyCollectionDataModel>> Sync(UserSyncMyCollectionRequest request)
	{
		return await base.SendAsync<MyCollectionDataModel>("CollectionLogic", "UserSyncMyCollection", request, null);
	}

	public async Task<ServerResponse<UpdateCollectionsData>> Sync(UpdateCollectionRequest request)
	{
		return await base.SendAsync<UpdateCollectionsData>("CollectionLogic", "UpdateCollection", request, null);
	}
}
