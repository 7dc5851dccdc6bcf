/// <summary>
/// Single-method contract for work run through Execute, with no arguments.
/// </summary>
internal interface IRunnable
{
    void Execute();
}
