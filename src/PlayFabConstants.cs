/*
 * Fixed PlayFab settings: the hand data key, build and game-mode strings, and region.
 */
using PlayFab.Internal;

public static class PlayFabConstants
{
    public const string HAND_DATA_KEY = "hand";
    public const string BUILD_VERSION = "0.142";
    public const string GAME_MODE = "test142";
    public const PlayFab.ClientModels.Region region = PlayFab.ClientModels.Region.Japan;
}
