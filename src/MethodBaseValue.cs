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

    public override object __n7f97edec34f47e730ba5098d()
    {
        return GetMethod();
    }

    public override void __n7f97edec34f47e730ba5098d(object value)
    {
        SetMethod((MethodBase)value);
    }

    /// <summary>
    /// Copies only from another value tagged 21; any other kind throws ArgumentOutOfRangeException
    /// after the iql value has already been copied.
    /// </summary>
    public override TypedValueBase2 __n7f97edec34f47e730ba5098d(TypedValueBase2 other)
    {
        dsa(other.iql());
        if (other.dsa() == 21)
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
    /// The clone shares the same MethodBase instance and copies the iql value.
    /// </summary>
    public override TypedValueBase2 __nacccd64e767d3b38d1b113a8()
    {
        MethodBaseValue copy = new MethodBaseValue();
        copy.SetMethod(method);
        copy.dsa(iql());
        return copy;
    }
}
