/// <summary>
/// Holds a status value that reports readiness and can be reset.
/// </summary>
internal interface IStatusHolder
{
    bool IsReady();

    object GetValue();

    void Reset();
}
