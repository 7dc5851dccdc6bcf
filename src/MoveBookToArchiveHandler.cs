/*
 * Asks the library service to archive a cloud book and maps the reply to a FluentResults result: a
 * success status gives Ok, any other status gives a failure carrying the server's code and
 * message.
 */
using valtara.DataAccess.WebService.MyBookAPI.Request;
using valtara.DataAccess.WebService;
using FluentResults;
using valtara.Business;
using System;
using System.Threading.Tasks;

internal sealed class MoveBookToArchiveHandler
{
  private readonly IMyBookApi myBookApi = ServiceLocator.GetLibraryService();
  public async Task<Result> MoveToArchiveAsync(UserMoveBookFromMyCloudToArchiveRequest request)
  {
    try
    {
      ServerResponse<object> response = await this.myBookApi.ArchiveMyCloudBook(request);
      if (response.Status.success)
      {
        return Result.Ok();
      }
      else
      {
        return Result.Fail(new Failure(response.Status.code, response.Status.message));
      }
    }
    catch (Newtonsoft.Json.JsonException e)
    {
      // Only JSON errors become a failure naming this class; other exceptions reach the awaiting
      // caller.
      return Result.Fail(new JsonParseFailure(this.GetType().Name));
    }
  }
}
