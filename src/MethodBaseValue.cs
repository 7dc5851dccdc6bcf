using System;
using System.Reflection;

/// <summary>
/// Typed value that wraps a MethodBase; its kind tag is 21.
/// </summary>
internal sealed class MethodBaseValue : TypedValueBase2
{
    private MethodBase method;

    public MethodBaseValue() : base(21) { }

    public MethodBase GetMethod()
    {
        return method;
    }

    public void SetMethod(MethodBase value)
    {
        method = value;
    }

    public IntPtr GetFunctionPointer()
    {
        // Throws if no method has been set.
        return GetMethod().MethodHandle.GetFunctionPointer();
    }

    public override object GetRawValue()
    {
        return GetMethod();
    }

    public override void SetRawValue(object value)
    {
        SetMethod((MethodBase)value);
    }

    /// <summary>
    /// Copies only from another value tagged 21; any other kind throws ArgumentOutOfRangeException
    /// after the tag has already been copied.
    /// </summary>
    public override TypedValueBase2 Apply(TypedValueBase2 other)
    {
        SetTag(other.GetTag());
        if (other.GetKind() == 21)
        {
            SetMethod(((MethodBaseValue)other).GetMethod());
        }
        else
        {
            throw new ArgumentOutOfRangeException();
        }
        return this;
    }

    /// <summary>
    /// The clone shares the same MethodBase instance and copies the tag.
    /// </summary>
    public override TypedValueBase2 Copy()
    {
        MethodBaseValue copy = new MethodBaseValue();
        copy.SetMethod(method);
        copy.SetTag(GetTag());
        return copy;
    }
}
