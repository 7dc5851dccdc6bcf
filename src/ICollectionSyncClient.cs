/*
 * Web-service contract with two Sync overloads. One sends a user sync request and gets collection
 * data back; the other sends collection updates.
 */
using System.Threading.Tasks;
using valtara.Business.MyCollection.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.CollectionAPI.Request;

internal interface ICollectionSyncClient
{
    Task<ServerResponse<MyCollectionDataModel>> Sync(UserSyncMyCollectionRequest request);

    Task<ServerResponse<UpdateCollectionsData>> Sync(UpdateCollectionRequest request);
}
