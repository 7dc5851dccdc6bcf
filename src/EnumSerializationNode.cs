/*
 * Holds one enum value in a TypedValueBase2 node built with 19 passed to its base constructor; the
 * value can be read, replaced by an enum or a number, merged from another node, or copied.
 */
using System;

sealed class EnumSerializationNode : TypedValueBase2
{
    System.Enum value;

    public EnumSerializationNode() : base(19)
    {
    }

    public EnumSerializationNode(Enum iid) : this()
    {
        // A null argument becomes the private zero-valued DefaultValueHolder.Value.
        value = (iid == null) ? DefaultValueHolder.Value : iid;
    }

    public Enum GetValue()
    {
        return value;
    }

    public override object GetRawValue()
    {
        return value;
    }

    public override void SetRawValue(object newValue)
    {
        // An enum is taken as it is; a number becomes the member of the current enum type.
        value = newValue as Enum ?? (Enum)Enum.ToObject(value.GetType(), newValue);
    }

    public override TypedValueBase2 Apply(TypedValueBase2 other)
    {
        SetTag(other.GetTag());
        SetRawValue(other.GetRawValue());
        return this;
    }

    public override TypedValueBase2 Copy()
    {
        // MemberwiseClone copies this node's value together with every inherited field in one
        // step.
        return (TypedValueBase2)MemberwiseClone();
    }

    enum DefaultValueHolder
    {
        Value = 0
    }
}
