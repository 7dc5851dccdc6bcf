/*
 * LongValue is the kind-13 TypedValueBase2 that stores a long. GetRawValue and SetRawValue move
 * the value through object, Copy duplicates both value and tag, and Apply reads another typed
 * value's kind code to choose how to cast its payload to long, also taking over its tag.
 */
using System;

sealed class LongValue : TypedValueBase2
{
    long long_Field;

    public LongValue() : base(13) { }
    public LongValue(long value) : this()
    {
        long_Field = value;
    }

    public long GetValue()
    {
        return long_Field;
    }

    public void SetValue(long value)
    {
        long_Field = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override object GetRawValue()
    {
        return GetValue();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override void SetRawValue(object value)
    {
        // ulong is cast unchecked, so ulong.MaxValue becomes -1; float and double truncate toward
        // zero (3.9 gives 3); other inputs go through Convert.ToInt64, which throws on overflow
        // and turns null into 0.
        if (value is ulong) SetValue((long)(ulong)value);
        else if (value is float) SetValue((long)((float)value));
        else if (value is double) SetValue((long)((double)value));
        else SetValue(Convert.ToInt64(value));
    }

    public override TypedValueBase2 Copy()
    {
        LongValue copyValue = new LongValue();
        copyValue.SetValue(long_Field);
        copyValue.SetTag(GetTag());
        return copyValue;
    }

    public override TypedValueBase2 Apply(TypedValueBase2 value)
    {
        // The tag is copied before the switch, so even an unsupported kind that throws leaves the
        // new tag in place.
        this.SetTag(value.GetTag());

        switch (value.GetKind())
        {
            case 15:
                // Convert.ToByte maps false to 0 and true to 1.
                SetValue((long)Convert.ToByte(((BoolItem)value).Flag()));
                break;
            case 12:
                SetValue((long)((ByteItem)value).GetValue());
                break;
            case 26:
                SetValue((long)((GuidValue)value).GetValue());
                break;
            case 1:
                SetValue((long)((ValueHolder)value).GetValue());
                break;
            case 17:
                SetValue((long)((SByteValue)value).GetValue());
                break;
            case 16:
                SetValue((long)((UShortValue)value).GetValue());
                break;
            case 3:
                SetValue((long)((BoolValue)value).GetValue());
                break;
            case 13:
                SetValue(((LongValue)value).GetValue());
                break;
            case 14:
                SetValue((long)((DecimalValue)value).GetValue());
                break;
            case 19:
                // Boxing the enum value lets Convert.ToInt64 convert it by its underlying numeric
                // value.
                SetValue(Convert.ToInt64((object)((EnumSerializationNode)value).GetValue()));
                break;
            case 7:
                SetValue(Convert.ToInt64(((ObjectValue)value).GetValue()));
                break;
            case 0:
                SetValue((long)((IntPtrVariant)value).GetHandle());
                break;
            case 20:
                // The native unsigned value is widened to ulong and then cast unchecked, so values
                // above long.MaxValue wrap to negatives.
                SetValue((long)(ulong)((UnsignedNativeValue)value).GetNativeValue());
                break;
            case 22:
                SetValue((long)((LongRecordValue)value).GetValue());
                break;
            case 8:
                SetValue((long)((LongSlotValue)value).GetValue());
                break;
            default:
                // Kind codes outside this list, such as 2, cannot be converted and throw.
                throw new ArgumentOutOfRangeException();
        }

        return this;
    }
}
