using System;

internal sealed class BoolValue : TypedValueBase2
{
    private uint value;

    public BoolValue() : base(MessagePackType.Object)
    {
    }

    public uint GetValue()
    {
        return value;
    }

    public void SetValue(uint value)
    {
        this.value = value;
    }

    public override object GetRawValue()
    {
        return GetValue();
    }

    public override void SetRawValue(object obj)
    {
        // These explicit casts bypass Convert's range checks. In an unchecked context -1 becomes
        // 4294967295, and 2.9 becomes 2.
        if (obj is short)
        {
            SetValue((uint)(short)obj);
            return;
        }
        if (obj is int)
        {
            SetValue((uint)(int)obj);
            return;
        }
        if (obj is long)
        {
            SetValue((uint)(long)obj);
            return;
        }
        if (obj is ulong)
        {
            SetValue((uint)(ulong)obj);
            return;
        }
        if (obj is float)
        {
            SetValue((uint)(float)obj);
            return;
        }
        if (obj is double)
        {
            SetValue((uint)(double)obj);
            return;
        }
        // Other types go through Convert, which throws OverflowException when out of range and
        // returns 0 for null.
        SetValue(Convert.ToUInt32(obj));
    }

    public override TypedValueBase2 Copy()
    {
        // The copy takes both the value and the tag set through SetTag.
        var copy = new BoolValue();
        copy.SetValue(value);
        copy.SetTag(GetTag());
        return copy;
    }

    public override TypedValueBase2 Apply(TypedValueBase2 source)
    {
        // The source's base state is copied before the type switch, so it has already been changed
        // when an unknown tag throws ArgumentOutOfRangeException below.
        SetTag(source.GetTag());
        switch (source.GetKind())
        {
            case MessagePackType.Single:
                // Convert.ToByte maps true to 1 and false to 0.
                SetValue((uint)Convert.ToByte(((BoolItem)source).Flag()));
                break;
            case MessagePackType.Integer:
                SetValue((uint)((ByteItem)source).GetValue());
                break;
            case MessagePackType.UInt16Array:
                SetValue((uint)((GuidValue)source).GetValue());
                break;
            case MessagePackType.Map:
                SetValue((uint)((ValueHolder)source).GetValue());
                break;
            case MessagePackType.Single3DVector:
                SetValue((uint)((SByteValue)source).GetValue());
                break;
            case MessagePackType.Single2DVector:
                SetValue((uint)((UShortValue)source).GetValue());
                break;
            case MessagePackType.Object:
                SetValue(((BoolValue)source).GetValue());
                break;
            case MessagePackType.Rgba:
                SetValue((uint)((LongValue)source).GetValue());
                break;
            case MessagePackType.String:
                SetValue((uint)((DecimalValue)source).GetValue());
                break;
            case MessagePackType.Enumeration:
                SetValue(Convert.ToUInt32(((EnumSerializationNode)source).GetValue()));
                break;
            case MessagePackType.Long:
                SetValue(Convert.ToUInt32(((ObjectValue)source).GetValue()));
                break;
            case MessagePackType.IntPtr:
                // In a 64-bit process ToInt32 throws OverflowException if the handle does not fit
                // in 32 bits.
                SetValue((uint)((IntPtrVariant)source).GetHandle().ToInt32());
                break;
            case MessagePackType.UIntPtr:
                SetValue(((UnsignedNativeValue)source).GetNativeValue().ToUInt32());
                break;
            case MessagePackType.SByteArray:
                SetValue((uint)((LongRecordValue)source).GetValue());
                break;
            case MessagePackType.ByteArray:
                SetValue((uint)((LongSlotValue)source).GetValue());
                break;
            default:
                {
                    throw new ArgumentOutOfRangeException();
                }
        }

        // Returns this instance so calls can be chained.
        return this;
    }
}
