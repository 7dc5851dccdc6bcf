using System;

/// <summary>
/// Base for indexed accessors; its array value is never available.
/// </summary>
internal abstract class IndexedAccessorBase : TypedValueBase2
{
  public IndexedAccessorBase(int dummy)
    : base(dummy)
  {
  }

  public override object DoNotUse_Array_Value
  {
    get
    {
      // Both reading and writing always throw.
      throw new InvalidOperationException();
    }
    set
    {
      throw new InvalidOperationException();
    }
  }
}
