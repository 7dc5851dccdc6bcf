/// <summary>
/// Delegate shapes that take one string, or no arguments, and return nothing.
/// </summary>
public delegate void StringCallback(string value);

public delegate void StatusCallback(string status);

public delegate void MessageCallback(string message);

public delegate void VoidCallback();
