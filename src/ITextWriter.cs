/// <summary>
/// Sink that accepts text through a single Write method.
/// </summary>
internal interface ITextWriter
{
    void Write(string text);
}
