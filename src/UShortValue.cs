/*
 * Holds one ushort as a TypedValueBase2, passing 16 to its base. SetRawValue and Apply bring in
 * values of other numeric types and kinds, mostly through plain unchecked casts, so out-of-range
 * values wrap, while the Convert paths throw instead. Copy duplicates both value and tag.
 */
using System;

internal sealed class UShortValue : TypedValueBase2
{
    private ushort ushortValue;

    public UShortValue()
        : base(16)
    {
    }

    public ushort GetValue()
    {
        return ushortValue;
    }

    public void SetValue(ushort a)
    {
        ushortValue = a;
    }

    public override object GetRawValue()
    {
        return GetValue();
    }

    /// <summary>
    /// Listed numeric types are cast directly, so 70000 becomes 4464, -1 becomes 65535, and 3.9
    /// truncates to 3; anything else, including byte and string, goes through Convert.ToUInt16,
    /// which throws OverflowException outside 0 to 65535.
    /// </summary>
    public override void SetRawValue(object value)
    {
        if (value is short)
        {
            SetValue((ushort)(short)value);
        }
        else if (value is int)
        {
            SetValue((ushort)(int)value);
        }
        else if (value is long)
        {
            SetValue((ushort)(long)value);
        }
        else if (value is uint)
        {
            SetValue((ushort)(uint)value);
        }
        else if (value is ulong)
        {
            SetValue((ushort)(ulong)value);
        }
        else if (value is float)
        {
            SetValue((ushort)(float)value);
        }
        else if (value is double)
        {
            SetValue((ushort)(double)value);
        }
        else
        {
            SetValue(Convert.ToUInt16(value));
        }
    }

    /// <summary>
    /// A new UShortValue with this value and the same tag.
    /// </summary>
    public override TypedValueBase2 Copy()
    {
        UShortValue copy = new UShortValue();
        copy.SetValue(ushortValue);
        copy.SetTag(GetTag());
        return copy;
    }

    public override TypedValueBase2 Apply(TypedValueBase2 source)
    {
        // The tag is taken before the kind is checked, so an unsupported kind still changes the
        // tag before ArgumentOutOfRangeException is thrown.
        SetTag(source.GetTag());
        switch (source.GetKind())
        {
            case 15:
                // A bool source stores 1 for true and 0 for false.
                SetValue((ushort)Convert.ToByte(((BoolItem)source).Flag()));
                break;
            case 12:
                SetValue((ushort)((ByteItem)source).GetValue());
                break;
            case 26:
                SetValue((ushort)((GuidValue)source).GetValue());
                break;
            case 1:
                SetValue((ushort)((ValueHolder)source).GetValue());
                break;
            case 17:
                SetValue((ushort)((SByteValue)source).GetValue());
                break;
            case 16:
                SetValue(((UShortValue)source).GetValue());
                break;
            case 3:
                SetValue((ushort)((BoolValue)source).GetValue());
                break;
            case 13:
                SetValue((ushort)((LongValue)source).GetValue());
                break;
            case 14:
                SetValue((ushort)((DecimalValue)source).GetValue());
                break;
            case 19:
                // Enum and object sources go through Convert, so an out-of-range value throws
                // rather than wrapping.
                SetValue(Convert.ToUInt16(((EnumSerializationNode)source).GetValue()));
                break;
            case 7:
                SetValue(Convert.ToUInt16(((ObjectValue)source).GetValue()));
                break;
            case 0:
                SetValue((ushort)((IntPtrVariant)source).GetHandle().ToInt32());
                break;
            case 20:
                SetValue((ushort)((UnsignedNativeValue)source).GetNativeValue().ToUInt32());
                break;
            case 22:
                SetValue((ushort)((LongRecordValue)source).GetValue());
                break;
            case 8:
                SetValue((ushort)((LongSlotValue)source).GetValue());
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        return this;
    }
}
