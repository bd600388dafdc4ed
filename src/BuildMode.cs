/// <summary>
/// Offline is a dedicated server with no local player. Offline is zero, so it is the default value
/// of a BuildMode.
/// </summary>
public enum BuildMode
{
    Offline,
    Client,
    Host,
    SinglePlayer
}
