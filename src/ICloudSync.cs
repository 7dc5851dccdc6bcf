/*
 * Contract for paging cloud book lists by page and query, clearing or removing books by id, and
 * keeping a sort order.
 */
using System.Threading.Tasks;
using FluentResults;
using valtara.Business.MyCloud.Model;

internal interface ICloudSync
{
    Task<Result<CloudResult>> LoadCloudListAsync(int page, string query);

    Task<Result> ClearBooksAsync(int id, int[] ids);

    Task<Result> RemoveBooksAsync(int[] ids);

    void SetSortOrder(string value);

    string GetSortOrder();
}
