/// <summary>
/// Lifecycle contract to start, stop, pause and resume a running process.
/// </summary>
internal interface IStepRunner
{
    void Start();

    void Stop();

    void Pause();

    void Resume();
}
