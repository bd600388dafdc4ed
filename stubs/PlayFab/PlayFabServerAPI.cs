// Stand-in for the PlayFab SDK/service: PlayFabServerAPI, the calls a game server makes, answered from the local store.
using System;
using System.Collections.Generic;
using PlayFab.Internal;
using PlayFab.ServerModels;

namespace PlayFab
{
    /// <summary>
    /// Calls answer at once, on the caller's thread, through one of their two callbacks.
    /// </summary>
    public static class PlayFabServerAPI
    {
        /// <summary>
        /// A ticket is valid only if the matchmaker issued it for this lobby and it was not redeemed
        /// yet; a valid one is redeemed by this call. A refused ticket is a result, not an error.
        /// </summary>
        public static void RedeemMatchmakerTicket(RedeemMatchmakerTicketRequest request, Action<RedeemMatchmakerTicketResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            const string api = "/Server/RedeemMatchmakerTicket";
            if (string.IsNullOrEmpty(request.Ticket) || string.IsNullOrEmpty(request.LobbyId)) {
                errorCallback(new PlayFabError(api, PlayFabErrorCode.InvalidParams, "Ticket and LobbyId are required"));
                return;
            }
            string playFabId;
            string refusal;
            try {
                playFabId = PlayFabFileStore.RedeemTicket(request.Ticket, request.LobbyId, out refusal);
            } catch (Exception e) {
                errorCallback(StoreError(api, e));
                return;
            }
            var result = new RedeemMatchmakerTicketResult { TicketIsValid = playFabId != null, Error = refusal };
            if (playFabId != null) {
                result.UserInfo = new UserAccountInfo { PlayFabId = playFabId };
            }
            resultCallback(result);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            const string api = "/Server/GetUserData";
            Dictionary<string, string> values;
            try {
                if (!PlayFabFileStore.AccountExists(request.PlayFabId)) {
                    errorCallback(new PlayFabError(api, PlayFabErrorCode.AccountNotFound, "No account has the PlayFab id " + request.PlayFabId));
                    return;
                }
                values = PlayFabFileStore.ReadUserData(request.PlayFabId, request.Keys);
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

        /// <summary>Records that a player whose ticket this lobby redeemed has left it.</summary>
        public static void NotifyMatchmakerPlayerLeft(NotifyMatchmakerPlayerLeftRequest request, Action<NotifyMatchmakerPlayerLeftResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            const string api = "/Server/NotifyMatchmakerPlayerLeft";
            if (string.IsNullOrEmpty(request.LobbyId) || string.IsNullOrEmpty(request.PlayFabId)) {
                errorCallback(new PlayFabError(api, PlayFabErrorCode.InvalidParams, "LobbyId and PlayFabId are required"));
                return;
            }
            bool recorded;
            try {
                recorded = PlayFabFileStore.RecordPlayerLeft(request.LobbyId, request.PlayFabId);
            } catch (Exception e) {
                errorCallback(StoreError(api, e));
                return;
            }
            if (!recorded) {
                errorCallback(new PlayFabError(api, PlayFabErrorCode.PlayerNotInGame, "Player " + request.PlayFabId + " is not in lobby " + request.LobbyId));
                return;
            }
            resultCallback(new NotifyMatchmakerPlayerLeftResult { PlayerState = PlayerConnectionState.Participated });
        }

        static PlayFabError StoreError(string api, Exception e)
        {
            return new PlayFabError(api, PlayFabErrorCode.ServiceUnavailable, "The store at " + PlayFabSettings.LocalStoreDirectory + " failed: " + e.Message);
        }
    }
}
