/*
 * Abstract boxed value whose type code goes to IndexedAccessorBase; subclasses read, write and
 * compare the boxed value, and a Type is stored beside it.
 */
using System;

internal abstract class TypedValueBase : IndexedAccessorBase
{
    private Type valueType;

    public abstract object GetBoxedValue();

    public abstract void SetBoxedValue(object value);

    public abstract bool IsSameValue(TypedValueBase other);

    public TypedValueBase(int typeCode)
        : base(typeCode)
    {
    }

    public Type GetValueType()
    {
        return valueType;
    }

    public void SetValueType(Type type)
    {
        valueType = type;
    }
}
