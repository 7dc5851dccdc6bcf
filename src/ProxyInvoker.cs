/*
 * Forwards calls to a service built by ServiceBootstrap. Each method packs its arguments into an
 * object array in parameter order and passes them to eki with a resource stream and a fixed string
 * key. The returned object is then cast to the method's declared type. A new service and stream
 * are requested on every call, and a result of another type makes the cast throw
 * InvalidCastException.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

public sealed class ProxyInvoker
{
	public static Task InvokeAsync(string first, string second)
	{
		object[] args = new object[2];
		args[0] = first;
		args[1] = second;
		return (Task)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "_b<j$8OuK.", args);
	}

	private static Task<List<string>> LoadListAsync(string argument)
	{
		object[] args = new object[1];
		args[0] = argument;
		return (Task<List<string>>)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "VG'c\\8OuM.", args);
	}

	private static Task RunAsync(string first, string second)
	{
		object[] args = new object[2];
		args[0] = first;
		args[1] = second;
		return (Task)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "DG3i$8OuLq", args);
	}

	public static string LookupString(string key)
	{
		object[] args = new object[1];
		args[0] = key;
		return (string)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "2b[\"B8OuM(", args);
	}
}
