/*
 * Stands for one element of an array, picked by an array reference plus an index vector, with kind
 * 11 passed to the base. Reads and writes go through Array.GetValue and Array.SetValue with all
 * indices, so multi-dimensional arrays work.
 */
using System;
using System.Runtime.CompilerServices;

internal sealed class ArrayValue : TypedValueBase
{
	private Array array;

	private int[] indices;

	public ArrayValue()
		: base(11)
	{
	}

	public Array GetArray()
	{
		return array;
	}

	public void SetArray(Array value)
	{
		array = value;
	}

	public int[] GetIndices()
	{
		return indices;
	}

	public void SetIndices(int[] value)
	{
		indices = value;
	}

	public override object GetBoxedValue()
	{
		return GetArray().GetValue(GetIndices());
	}

	public override void SetBoxedValue(object value)
	{
		GetArray().SetValue(value, GetIndices());
	}

	public override TypedValueBase2 Copy()
	{
		// The copy shares the same array and the same indices array object.
		ArrayValue copy = new ArrayValue();
		copy.SetArray(GetArray());
		copy.SetIndices(GetIndices());
		copy.SetValueType(GetValueType());
		copy.SetTag(GetTag());
		return copy;
	}

	public override TypedValueBase2 Apply(TypedValueBase2 source)
	{
		// The tag is taken before the kind check, so a source of another kind still changes it
		// before the exception.
		SetTag(source.GetTag());
		if (source.GetKind() == 11)
		{
			ArrayValue other = (ArrayValue)source;
			SetArray(other.GetArray());
			SetIndices(other.GetIndices());
			SetValueType(other.GetValueType());
			return this;
		}
		throw new ArgumentOutOfRangeException();
	}

	public override bool IsSameValue(TypedValueBase value)
	{
		ArrayValue other = (ArrayValue)value;
		if (GetArray() == other.GetArray())
		{
			return ArrayComparer.ArraysEqual(GetIndices(), other.GetIndices());
		}
		return false;
	}
}
