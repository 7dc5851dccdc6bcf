/*
 * Wraps a native book library behind a service from ServiceBootstrap. Each method packs this
 * instance and its arguments into an object array and passes it, with the resource stream and a
 * fixed string identifier, to that service, then casts the result. The constructor runs Initialize
 * with its five strings, so each instance is set up before any read call.
 */
using System;
using System.Runtime.InteropServices;

public sealed class NativeBookLoader
{
	private string _value1;

	private string _value2;

	private string _value3;

	private string _value4;

	private string _value5;

	private string _value6;

	/// <summary>
	/// Maps loadFile from the native library with the cdecl convention. Parameters are marshalled
	/// in declared order: six strings, five ints, two strings, a pointer and an int.
	/// </summary>
	[DllImport("AlriniaCore.dll", EntryPoint = "loadFile", CallingConvention = CallingConvention.Cdecl)]
	private static extern IntPtr LoadFile(string arg0, string arg1, string arg2, string arg3, string arg4, string arg5, int arg6, int arg7, int arg8, int arg9, int arg10, string arg11, string arg12, IntPtr arg13, int arg14);

	public NativeBookLoader(string value1, string value2, string value3, string value4, string value5)
	{
		Initialize(value1, value2, value3, value4, value5);
	}

	public string InvokeWithBytes(byte[] data, string value1, string value2, string value3, string value4, string value5, int number1, int number2, int number3, int number4, string value6)
	{
		// Slot 0 is always this and the remaining slots follow the parameter order. Every wrapper
		// below uses the same layout.
		object[] args = new object[12];
		args[0] = this;
		args[1] = data;
		args[2] = value1;
		args[3] = value2;
		args[4] = value3;
		args[5] = value4;
		args[6] = value5;
		args[7] = number1;
		args[8] = number2;
		args[9] = number3;
		args[10] = number4;
		args[11] = value6;
		// A non-string result throws InvalidCastException, while null passes through.
		return (string)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "ThJ6W8OuLT", args);
	}

	private string ReadString(string value)
	{
		object[] args = new object[2];
		args[0] = this;
		args[1] = value;
		return (string)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "G\"b\\,8OuLR", args);
	}

	private byte[] ReadBytes(string value)
	{
		object[] args = new object[2];
		args[0] = this;
		args[1] = value;
		return (byte[])ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "_G!a#8OuKK", args);
	}

	private byte[] LoadBytes(string value)
	{
		object[] args = new object[2];
		args[0] = this;
		args[1] = value;
		return (byte[])ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "TM/-V8OuK@", args);
	}

	public int ReadInt(string value)
	{
		object[] args = new object[2];
		args[0] = this;
		args[1] = value;
		// Unboxing to int throws if the service returns null or a value that is not an int.
		return (int)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "8k`#U8OuK>", args);
	}

	public string ReadStringByIndex(int index)
	{
		object[] args = new object[2];
		args[0] = this;
		args[1] = index;
		return (string)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "KM50:8OuK>", args);
	}

	private void Initialize(string value1, string value2, string value3, string value4, string value5)
	{
		object[] args = new object[6];
		args[0] = this;
		args[1] = value1;
		args[2] = value2;
		args[3] = value3;
		args[4] = value4;
		args[5] = value5;
		// Initialize calls iss rather than eki, and its result is not used.
		ServiceBootstrap.CreateService().iss(ServiceBootstrap.GetResourceStream(), "2G?nA8OuLS", args);
	}
}
