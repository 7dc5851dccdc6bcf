/// <summary>
/// Each call creates a new service and passes it the resource stream, a fixed key string and the
/// arguments packed into an object array; ReadLogEvent casts Emit's result to string.
/// </summary>
public sealed class ServiceLogger
{
    public ServiceLogger()
    {
    }
    public static void LogEvent(string first, string second)
    {
        object[] array =
        {
            first,
            second
        };
        ServiceBootstrap.CreateService().Publish(ServiceBootstrap.GetResourceStream(), "C.qDu8OuM=", array);
    }

    public static string ReadLogEvent(string value)
    {
        object[] array =
        {
            value
        };
        return (string)ServiceBootstrap.CreateService().Emit(ServiceBootstrap.GetResourceStream(), "F\\GS+8OuMB", array);
    }
}
