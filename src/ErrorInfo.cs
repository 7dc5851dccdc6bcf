/// <summary>
/// Holds an error code, a number and a chapter detail, each set through its own accessor pair.
/// BuildMessage turns them into a display message by checking them in a fixed order and returning
/// the first message that applies, or an empty string.
/// </summary>
internal sealed class ErrorInfo
{
    private string _code;
    private int _number;
    private ChapterItem _detail;

    public ErrorInfo()
    {
    }

    public string BuildMessage()
    {
        // The code check comes first, so a matching code wins over any detail, and the message
        // ends with the number.
        if (GetCode() == StringTable.bti(-2033503894))
            return StringTable.bti(-2033492792) + GetNumber().ToString();

        // Otherwise the detail's ets picks one of three prefixes, which is then joined to etv.
        if (GetDetail().ets == StringTable.bti(-2033503917))
            return StringTable.bti(-2033492676) + GetDetail().etv;

        if (GetDetail().ets == StringTable.bti(-2033503911))
            return StringTable.bti(-2033492695) + GetDetail().etv;

        if (GetDetail().ets == StringTable.bti(-2033503931))
            return StringTable.bti(-2033492710) + GetDetail().etv;

        return string.Empty;
    }

    public string GetCode()
    {
        return _code;
    }

    public void SetCode(string code)
    {
        _code = code;
    }

    public int GetNumber()
    {
        return _number;
    }

    public void SetNumber(int number)
    {
        _number = number;
    }

    public ChapterItem GetDetail()
    {
        return _detail;
    }

    public void SetDetail(ChapterItem detail)
    {
        _detail = detail;
    }
}
