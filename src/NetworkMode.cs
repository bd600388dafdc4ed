/// <summary>
/// Default is zero, so it is the default value of a NetworkMode.
/// </summary>
public enum NetworkMode
{
    Default,
    WebSockets
}
