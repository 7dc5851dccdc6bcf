/*
 * Plain data holder with eleven integer counters, a label, and a chapter item list that starts
 * empty rather than null.
 */
using System.Collections.Generic;

internal sealed class StatisticsRecord
{
    public int FirstCount;
    public int SecondCount;
    public int ThirdCount;
    public int FourthCount;
    public int FifthCount;
    public int SixthCount;
    public int SeventhCount;
    public int EighthCount;
    public int NinthCount;
    public int TenthCount;
    public int EleventhCount;
    public string Label;
    public List<ChapterItem> Items = new List<ChapterItem>();
}
