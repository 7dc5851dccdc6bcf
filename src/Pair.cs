/*
 * Immutable pair of two values with value equality, a hash built from both parts and a "first:
 * second" text form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

sealed class Pair<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T0 first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly T1 second;

    [DebuggerHidden]
    public Pair(T0 first, T1 second)
    {
        this.first = first;
        this.second = second;
    }

    public T0 GetFirst() { return this.first; }
    public T1 GetSecond() { return this.second; }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        // Two pairs are equal when they are the same object or both parts match under the default
        // comparers; null or a pair with other type arguments gives false.
        return this == obj || (obj is Pair<T0, T1> other &&
               EqualityComparer<T0>.Default.Equals(first, other.first) &&
               EqualityComparer<T1>.Default.Equals(second, other.second));
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        var hashCode = -1698398273;
        hashCode = hashCode + EqualityComparer<T0>.Default.GetHashCode(first);
        hashCode = hashCode * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(second);
        return hashCode;
    }

    [DebuggerHidden]
    public override string ToString()
    {
        // A null part prints as empty, so a pair of null and 5 shows as ": 5".
        return String.Format("{0}: {1}", first?.ToString(), second?.ToString());
    }
}
