// Stand-in for the PlayFab SDK/service: PlayFabClientAPI, the calls a game client makes, answered from the local store.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.Internal;

namespace PlayFab
{
    /// <summary>
    /// Calls answer at once, on the caller's thread, through one of their two callbacks. Every call
    /// but the login needs a player logged in by this process.
    /// </summary>
    public static class PlayFabClientAPI
    {
        static string loggedInPlayFabId;

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            const string api = "/Client/LoginWithCustomID";
            if (string.IsNullOrEmpty(request.CustomId)) {
                errorCallback(new PlayFabError(api, PlayFabErrorCode.InvalidParams, "CustomId is required"));
                return;
            }
            string playFabId;
            try {
                playFabId = PlayFabFileStore.LoginWithCustomId(request.CustomId);
            } catch (Exception e) {
                errorCallback(StoreError(api, e));
                return;
            }
            loggedInPlayFabId = playFabId;
            resultCallback(new LoginResult { PlayFabId = playFabId });
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            const string api = "/Client/GetUserData";
            if (loggedInPlayFabId == null) {
                errorCallback(NotLoggedIn(api));
                return;
            }
            Dictionary<string, string> values;
            try {
                values = PlayFabFileStore.ReadUserData(loggedInPlayFabId, request.Keys);
            } catch (Exception e) {
                errorCallback(StoreError(api, e));
                return;
            }
            var data = new Dictionary<string, UserDataRecord>();
            foreach (var entry in values) {
                data[entry.Key] = new UserDataRecord { Value = entry.Value };
            }
            resultCallback(new GetUserDataResult { Data = data });
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            const string api = "/Client/UpdateUserData";
            if (loggedInPlayFabId == null) {
                errorCallback(NotLoggedIn(api));
                return;
            }
            if (request.Data == null) {
                errorCallback(new PlayFabError(api, PlayFabErrorCode.InvalidParams, "Data is required"));
                return;
            }
            uint version;
            try {
                version = PlayFabFileStore.UpdateUserData(loggedInPlayFabId, request.Data);
            } catch (Exception e) {
                errorCallback(StoreError(api, e));
                return;
            }
            resultCallback(new UpdateUserDataResult { DataVersion = version });
        }

        /// <summary>
        /// Finds the one game server this stand-in knows (PlayFabSettings.MatchmakerHost and
        /// MatchmakerPort); its lobby id is "host:port". Issues a fresh ticket for the logged-in
        /// player and that lobby.
        /// </summary>
        public static void Matchmake(MatchmakeRequest request, Action<MatchmakeResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            const string api = "/Client/Matchmake";
            if (loggedInPlayFabId == null) {
                errorCallback(NotLoggedIn(api));
                return;
            }
            if (string.IsNullOrEmpty(request.BuildVersion) || string.IsNullOrEmpty(request.GameMode) || request.Region == null) {
                errorCallback(new PlayFabError(api, PlayFabErrorCode.InvalidParams, "BuildVersion, GameMode and Region are required"));
                return;
            }
            string host = PlayFabSettings.MatchmakerHost;
            int port = PlayFabSettings.MatchmakerPort;
            string lobbyId = host + ":" + port;
            string ticket;
            try {
                ticket = PlayFabFileStore.IssueTicket(loggedInPlayFabId, lobbyId);
            } catch (Exception e) {
                errorCallback(StoreError(api, e));
                return;
            }
            resultCallback(new MatchmakeResult { ServerHostname = host, ServerPort = port, Ticket = ticket, LobbyID = lobbyId });
        }

        /// <summary>
        /// A call made before login reaches the error callback here as NotAuthenticated. The
        /// PlayFab Unity SDK instead throws a PlayFabException with this message from the call
        /// itself.
        /// </summary>
        static PlayFabError NotLoggedIn(string api)
        {
            return new PlayFabError(api, PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
        }

        static PlayFabError StoreError(string api, Exception e)
        {
            return new PlayFabError(api, PlayFabErrorCode.ServiceUnavailable, "The store at " + PlayFabSettings.LocalStoreDirectory + " failed: " + e.Message);
        }
    }
}
