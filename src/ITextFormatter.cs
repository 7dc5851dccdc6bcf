/// <summary>
/// Stateful text transformer with reset, flush and alternate-language switching.
/// </summary>
internal interface ITextFormatter
{
    void Reset();

    string Transform(string text);

    string Format(string text);

    void Flush();

    void SwitchToAlternateLanguage();
}
