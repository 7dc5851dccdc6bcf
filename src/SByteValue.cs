/*
 * SByteValue is the kind-17 TypedValueBase2 that stores an sbyte, following the same pattern as
 * LongValue: raw get and set through object, Copy keeping value and tag, and Apply casting another
 * typed value by its kind code while taking over its tag.
 */
using System;

sealed class SByteValue : TypedValueBase2
{
    sbyte sbyte_Field;

    public SByteValue() : base(17) { }

    public sbyte GetValue()
    {
        return sbyte_Field;
    }

    public void SetValue(sbyte value)
    {
        sbyte_Field = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override object GetRawValue()
    {
        return GetValue();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override void SetRawValue(object value)
    {
        // Explicit casts are unchecked and keep the low 8 bits, so int 200 becomes -56 and 300
        // becomes 44; float and double truncate first, and only the Convert.ToSByte fallback
        // throws on values outside -128..127.
        if (value is byte) SetValue((sbyte)(byte)value);
        else if (value is short) SetValue((sbyte)(short)value);
        else if (value is int) SetValue((sbyte)(int)value);
        else if (value is long) SetValue((sbyte)(long)value);
        else if (value is ushort) SetValue((sbyte)(ushort)value);
        else if (value is uint) SetValue((sbyte)(uint)value);
        else if (value is ulong) SetValue((sbyte)(ulong)value);
        else if (value is float) SetValue((sbyte)((float)value));
        else if (value is double) SetValue((sbyte)((double)value));
        else SetValue(Convert.ToSByte(value));
    }

    public override TypedValueBase2 Copy()
    {
        SByteValue copyValue = new SByteValue();
        copyValue.SetValue(sbyte_Field);
        copyValue.SetTag(GetTag());
        return copyValue;
    }

    public override TypedValueBase2 Apply(TypedValueBase2 value)
    {
        // The tag changes even when the kind turns out to be unsupported and the method throws.
        this.SetTag(value.GetTag());

        switch (value.GetKind())
        {
            case 15:
                SetValue(Convert.ToSByte(((BoolItem)value).Flag()));
                break;
            case 17:
                SetValue(((SByteValue)value).GetValue());
                break;
            case 19:
                // Convert.ToSByte is checked, so an enum value of 200 throws here, while a ushort
                // 200 in case 16 wraps to -56.
                SetValue(Convert.ToSByte((object)((EnumSerializationNode)value).GetValue()));
                break;
            case 12:
                SetValue((sbyte)((ByteItem)value).GetValue());
                break;
            case 26:
                SetValue((sbyte)((GuidValue)value).GetValue());
                break;
            case 1:
                SetValue((sbyte)((ValueHolder)value).GetValue());
                break;
            case 16:
                SetValue((sbyte)((UShortValue)value).GetValue());
                break;
            case 3:
                SetValue((sbyte)((BoolValue)value).GetValue());
                break;
            case 13:
                SetValue((sbyte)((LongValue)value).GetValue());
                break;
            case 14:
                SetValue((sbyte)((DecimalValue)value).GetValue());
                break;
            case 7:
                SetValue(Convert.ToSByte(((ObjectValue)value).GetValue()));
                break;
            case 0:
                // The handle is narrowed to int first, then to sbyte, keeping only its low 8 bits.
                SetValue((sbyte)(int)((IntPtrVariant)value).GetHandle());
                break;
            case 22:
                SetValue((sbyte)((LongRecordValue)value).GetValue());
                break;
            case 8:
                SetValue((sbyte)((LongSlotValue)value).GetValue());
                break;
            default:
                // Unlike LongValue, kind 20 is not listed, so unsigned native values throw here.
                throw new ArgumentOutOfRangeException();
        }

        return this;
    }
}
