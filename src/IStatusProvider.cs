/// <summary>
/// Supplies an IStatusHolder for callers to check readiness and value.
/// </summary>
internal interface IStatusProvider
{
    IStatusHolder GetStatus();
}
