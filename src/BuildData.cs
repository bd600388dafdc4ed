using UnityEngine;

/// <summary>
/// The build's settings, read through GameConstants.
/// </summary>
public class BuildData : ScriptableObject
{
    public NetworkMode NETWORK_MODE;
    public bool DEBUG_AWS_SERVER;
    public bool IS_ASYNC_PLAY;
    public HandType HAND_TYPE;
    public BuildMode BUILD_MODE;
}
