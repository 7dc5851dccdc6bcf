/*
 * Sends a book review through the IMyBookApi service taken from ServiceLocator and turns the reply
 * status into a FluentResults result.
 */
using FluentResults;
using valtara.Business;
using valtara.DataAccess.WebService.MyBookAPI.Request;
using System;
using System.Threading.Tasks;

sealed class BookReviewService
{
    private readonly IMyBookApi api = ServiceLocator.GetLibraryService();

    public BookReviewService() : base()
    {
    }

    async public Task<Result> AddReviewAsync(AddBookReviewRequest request)
    {
        try
        {
            var tes = await api.AddBookReview(request);
            if (tes.Status.success)
            {
                return Result.Ok();
            }
            // A failed status keeps its own code and message; only JSON errors map to CodeMinus99,
            // and other exceptions reach the caller.
            return Result.Fail(new Failure(tes.Status.code, tes.Status.message));
        }
        catch (Newtonsoft.Json.JsonException e)
        {
            return Result.Fail(new Failure(Failure.ErrorCodes.CodeMinus99, e.Message));
        }
    }
}
