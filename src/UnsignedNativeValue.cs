/*
 * Holds one nuint under kind code 20 (MessagePackType.UIntPtr). Copy gives a separate instance
 * with the same value and tag; Apply overwrites this one from another typed value, taking its tag
 * and converting its payload by that value's kind code.
 */
using System;
using System.Runtime.CompilerServices;

internal sealed class UnsignedNativeValue : TypedValueBase2
{
    private nuint value;

    public UnsignedNativeValue()
        : base(20)
    {
    }

    public nuint GetNativeValue()
    {
        return value;
    }

    public void SetNativeValue(nuint newValue)
    {
        value = newValue;
    }

    public override TypedValueBase2 Copy()
    {
        UnsignedNativeValue copy = new UnsignedNativeValue();
        copy.SetNativeValue(value);
        // The clone copies both the stored value and the tag, so it matches the source.
        copy.SetTag(GetTag());
        return copy;
    }

    [SpecialName]
    public override object GetRawValue()
    {
        return GetNativeValue();
    }

    [SpecialName]
    public override void SetRawValue(object newValue)
    {
        // This is an unboxing cast, so only a boxed nuint is accepted; a boxed int, uint or ulong
        // throws InvalidCastException.
        SetNativeValue((nuint)newValue);
    }

    public override TypedValueBase2 Apply(TypedValueBase2 other)
    {
        // Set before the switch, so an unsupported kind throws with the new tag already applied.
        SetTag(other.GetTag());
        // The copy branches on the source's type code. Each supported type is converted to nuint,
        // and any unsupported code throws.
        switch (other.GetKind())
        {
            case 20:
                SetNativeValue(((UnsignedNativeValue)other).GetNativeValue());
                break;
            case 12:
                SetNativeValue((uint)((ByteItem)other).GetValue());
                break;
            case 1:
                // In an unchecked context, these 64-bit values are truncated when nuint is 32 bits
                // wide.
                SetNativeValue((nuint)(ulong)((ValueHolder)other).GetValue());
                break;
            case 16:
                SetNativeValue((uint)((UShortValue)other).GetValue());
                break;
            case 3:
                SetNativeValue((nuint)((BoolValue)other).GetValue());
                break;
            case 13:
                // Going through ulong reinterprets the sign in an unchecked context: a long of -1
                // becomes the largest nuint.
                SetNativeValue((nuint)(ulong)((LongValue)other).GetValue());
                break;
            case 14:
                // Converting a decimal drops its fraction, so 3.7 becomes 3.
                SetNativeValue((nuint)((DecimalValue)other).GetValue());
                break;
            case 7:
                // The held object is unboxed here, so it must be a boxed nuint.
                SetNativeValue((nuint)((ObjectValue)other).GetValue());
                break;
            case 22:
                SetNativeValue((nuint)(ulong)((LongRecordValue)other).GetValue());
                break;
            case 19:
                // Unlike the casts in the other cases, Convert.ToUInt64 checks the range, so a
                // negative number throws OverflowException instead of wrapping.
                SetNativeValue(new UIntPtr(Convert.ToUInt64(((EnumSerializationNode)other).GetValue())));
                break;
            case 8:
                SetNativeValue((nuint)(ulong)((LongSlotValue)other).GetValue());
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        return this;
    }
}
