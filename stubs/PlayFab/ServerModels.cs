// Stand-in for the PlayFab SDK/service: the server API's requests and results (PlayFab.ServerModels).
using System.Collections.Generic;

namespace PlayFab.ServerModels
{
    public enum PlayerConnectionState
    {
        /// <summary>The player's ticket was redeemed and the player is in the game.</summary>
        Participating,
        /// <summary>The player was in the game and left.</summary>
        Participated,
    }

    public class GetUserDataRequest
    {
        public string PlayFabId;
        /// <summary>The keys to read; null reads all of the player's data.</summary>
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

    public class RedeemMatchmakerTicketRequest
    {
        public string Ticket;
        /// <summary>The lobby of the server that redeems it.</summary>
        public string LobbyId;
    }

    public class RedeemMatchmakerTicketResult
    {
        public bool TicketIsValid;
        /// <summary>Why the ticket was refused; null when it is valid.</summary>
        public string Error;
        /// <summary>The player the ticket was issued to; null when it was refused.</summary>
        public UserAccountInfo UserInfo;
    }

    public class UserAccountInfo
    {
        public string PlayFabId;
    }

    public class NotifyMatchmakerPlayerLeftRequest
    {
        public string LobbyId;
        public string PlayFabId;
    }

    public class NotifyMatchmakerPlayerLeftResult
    {
        public PlayerConnectionState PlayerState;
    }
}
