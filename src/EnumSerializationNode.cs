using System;

sealed class EnumSerializationNode : TypedValueBase2
{
    System.Enum value;

    public EnumSerializationNode() : base(19)
    {
    }

    public EnumSerializationNode(Enum iid) : this()
    {
        // A null enum is replaced by the zero member of a private enum, so value is never null.
        value = (iid == null) ? DefaultValueHolder.Value : iid;
    }

    enum DefaultValueHolder
    {
        Value = 0
    }
}
