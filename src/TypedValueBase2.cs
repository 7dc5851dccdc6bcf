using System;

internal abstract class TypedValueBase2
{
    private readonly int kind;

    private Type valueType;

    protected TypedValueBase2(int kind)
    {
        this.kind = kind;
    }

    public abstract object GetValue();

    public abstract void SetValue(object value);

    public abstract TypedValueBase2 Apply(TypedValueBase2 other);

    public abstract TypedValueBase2 Copy();
}
