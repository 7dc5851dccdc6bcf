/*
 * Declares one generic request call that yields a FluentResults result.
 */
using FluentResults;
using System.Threading.Tasks;

internal interface IRequestService
{
    Task<Result<object>> SendRequest(string path, int method, string body, string contentType, string token);
}
