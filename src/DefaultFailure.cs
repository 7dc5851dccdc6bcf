using FluentResults;
using valtara.Business;
using Res = valtara.Resources.Resources;

/// <summary>
/// Wrapper class to hide a general message that shows unknown error.
/// </summary>
internal sealed class DefaultFailure : Failure
{
    public DefaultFailure() : base(Failure.ErrorCodes.Code97, string.Format(Res.NameAndReason, Failure.ErrorCodes.Code97)) { }
}
