/*
 * Abstract base for values with an integer kind fixed at construction and a settable Type tag.
 * Subclasses supply getting and setting the raw value, combining with another value through Apply,
 * and copying.
 */
using System;

internal abstract class TypedValueBase2
{
    private readonly int kind;

    private Type valueType;

    protected TypedValueBase2(int kind)
    {
        this.kind = kind;
    }

    public int GetKind()
    {
        return kind;
    }

    public Type GetTag()
    {
        return valueType;
    }

    public void SetTag(Type value)
    {
        valueType = value;
    }

    public abstract object GetRawValue();

    public abstract void SetRawValue(object value);

    public abstract TypedValueBase2 Apply(TypedValueBase2 other);

    public abstract TypedValueBase2 Copy();
}
