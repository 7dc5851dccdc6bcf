using System;

/// <summary>
/// The kind codes of the typed values, as the copy switches name them.
/// </summary>
internal static class MessagePackType
{
    public const int IntPtr = 0, Map = 1, Object = 3, Long = 7, ByteArray = 8, Integer = 12, Rgba = 13, String = 14,
        Single = 15, Single2DVector = 16, Single3DVector = 17, Enumeration = 19, UIntPtr = 20, SByteArray = 22, UInt16Array = 26;
}

/// <summary>
/// A typed value that holds one T. Setting converts the given value to T; copying from another
/// value takes its tag and its converted value.
/// </summary>
internal abstract class SimpleValue<T> : TypedValueBase2
{
    private T value;

    protected SimpleValue(int kind) : base(kind)
    {
    }

    public T GetValue()
    {
        return value;
    }

    public override object GetRawValue()
    {
        return value;
    }

    public override void SetRawValue(object newValue)
    {
        value = (T)Convert.ChangeType(newValue, typeof(T));
    }

    public override TypedValueBase2 Apply(TypedValueBase2 other)
    {
        SetTag(other.GetTag());
        SetRawValue(other.GetRawValue());
        return this;
    }

    public override TypedValueBase2 Copy()
    {
        return (TypedValueBase2)MemberwiseClone();
    }
}

internal sealed class ByteItem : SimpleValue<byte>
{
    public ByteItem() : base(12) { }
}

internal sealed class BoolItem : SimpleValue<bool>
{
    public BoolItem() : base(15) { }

    public bool Flag()
    {
        return GetValue();
    }
}

internal sealed class GuidValue : SimpleValue<short>
{
    public GuidValue() : base(26) { }
}

internal sealed class DecimalValue : SimpleValue<decimal>
{
    public DecimalValue() : base(14) { }
}

internal sealed class ObjectValue : SimpleValue<object>
{
    public ObjectValue() : base(7) { }
}

internal sealed class LongRecordValue : SimpleValue<long>
{
    public LongRecordValue() : base(22) { }
}

internal sealed class LongSlotValue : SimpleValue<long>
{
    public LongSlotValue() : base(8) { }
}

internal sealed class IntPtrVariant : SimpleValue<IntPtr>
{
    public IntPtrVariant() : base(0) { }

    public IntPtr GetHandle()
    {
        return GetValue();
    }
}

internal abstract class SessionBase
{
    public abstract byte Tag();
}

internal abstract class ReadOptions
{
}

/// <summary>
/// Base of ByteSegmentStream; it holds no resources of its own.
/// </summary>
internal abstract class StreamBase : IDisposable
{
    public virtual void Dispose()
    {
    }
}
