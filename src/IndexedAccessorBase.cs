/*
 * Base for accessors that have no single raw value: getting or setting one throws
 * InvalidOperationException.
 */
using System;

internal abstract class IndexedAccessorBase : TypedValueBase2
{
  public IndexedAccessorBase(int dummy)
    : base(dummy)
  {
  }

  public override object GetRawValue()
  {
    throw new InvalidOperationException();
  }

  public override void SetRawValue(object value)
  {
    throw new InvalidOperationException();
  }
}
