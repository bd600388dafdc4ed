// Stand-in for the PlayFab SDK/service: the client API's requests and results (PlayFab.ClientModels).
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public enum Region
    {
        Japan,
    }

    public class LoginWithCustomIDRequest
    {
        /// <summary>The id of the player on this device; an account is created for a new one.</summary>
        public string CustomId;
    }

    public class LoginResult
    {
        public string PlayFabId;
    }

    public class GetUserDataRequest
    {
        /// <summary>The keys to read; null reads all of the logged-in player's data.</summary>
        public List<string> Keys;
    }

    public class GetUserDataResult
    {
        /// <summary>Only the keys that have a value.</summary>
        public Dictionary<string, UserDataRecord> Data;
    }

    public class UserDataRecord
    {
        public string Value;
    }

    public class UpdateUserDataRequest
    {
        /// <summary>Keys to set; the player's other keys are kept.</summary>
        public Dictionary<string, string> Data;
    }

    public class UpdateUserDataResult
    {
        /// <summary>How many updates the player's data has had, this one included.</summary>
        public uint DataVersion;
    }

    public class MatchmakeRequest
    {
        public string BuildVersion;
        public string GameMode;
        public Region? Region;
    }

    public class MatchmakeResult
    {
        public string ServerHostname;
        public int ServerPort;
        /// <summary>Issued for this player and lobby; the game server redeems it once.</summary>
        public string Ticket;
        public string LobbyID;
    }
}
