// Stand-in for the PlayFab SDK/service: the service's data, kept as files under PlayFabSettings.LocalStoreDirectory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;

namespace PlayFab.Internal
{
    /// <summary>
    /// The store that the client and server APIs share, also between processes:
    ///   accounts/&lt;sha256(custom id)&gt;          the PlayFab id of a custom id
    ///   users/&lt;PlayFab id&gt;.json                  the player's data {DataVersion, Data{key: value}}
    ///   tickets/&lt;ticket&gt;.json                    a matchmaker ticket {PlayFabId, LobbyId}
    ///   tickets/&lt;ticket&gt;.redeemed                exists once the ticket was redeemed
    ///   lobbies/&lt;sha256(lobby id)&gt;/&lt;PlayFab id&gt;  the player's state in that lobby
    /// Files are written to a temporary name and renamed into place, so a reader sees either the old
    /// or the new content. Claims (an account for a custom id, the redemption of a ticket) create
    /// their file only if it does not exist yet, so of two processes only one wins.
    /// Every method may throw IOException, UnauthorizedAccessException or JsonException; the APIs
    /// turn those into a PlayFabError.
    /// </summary>
    public static class PlayFabFileStore
    {
        static readonly Regex PlayFabIdPattern = new Regex("^[0-9A-F]{16}$");
        static readonly Regex TicketPattern = new Regex("^[0-9a-f]{32}$");

        public class UserDataFile
        {
            public uint DataVersion { get; set; }
            public Dictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
        }

        public class TicketFile
        {
            public string PlayFabId { get; set; }
            public string LobbyId { get; set; }
        }

        /// <summary>The PlayFab id of the account for this custom id; the account is created if new.</summary>
        public static string LoginWithCustomId(string customId)
        {
            string accountPath = Path.Combine(Dir("accounts"), Hash(customId));
            string existing = ReadText(accountPath);
            if (existing != null) {
                return existing;
            }
            string playFabId = Convert.ToHexString(RandomNumberGenerator.GetBytes(8));
            string userPath = UserPath(playFabId);
            WriteAtomic(userPath, JsonSerializer.Serialize(new UserDataFile()));
            if (Claim(accountPath, playFabId)) {
                return playFabId;
            }
            // Another process created the account for this custom id first.
            File.Delete(userPath);
            return ReadText(accountPath);
        }

        public static bool AccountExists(string playFabId)
        {
            return playFabId != null && PlayFabIdPattern.IsMatch(playFabId) && File.Exists(UserPath(playFabId));
        }

        /// <summary>The player's data for these keys (all keys when null); keys without a value are left out.</summary>
        public static Dictionary<string, string> ReadUserData(string playFabId, List<string> keys)
        {
            var data = ReadUserDataFile(playFabId).Data;
            if (keys == null) {
                return data;
            }
            var selected = new Dictionary<string, string>();
            foreach (var key in keys) {
                if (data.TryGetValue(key, out string value)) {
                    selected[key] = value;
                }
            }
            return selected;
        }

        /// <summary>Sets these keys of the player's data and answers the data's new version.</summary>
        public static uint UpdateUserData(string playFabId, Dictionary<string, string> data)
        {
            var file = ReadUserDataFile(playFabId);
            foreach (var entry in data) {
                file.Data[entry.Key] = entry.Value;
            }
            file.DataVersion++;
            WriteAtomic(UserPath(playFabId), JsonSerializer.Serialize(file));
            return file.DataVersion;
        }

        /// <summary>A fresh random ticket, recorded as issued to this player for this lobby.</summary>
        public static string IssueTicket(string playFabId, string lobbyId)
        {
            string ticket = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            var file = new TicketFile { PlayFabId = playFabId, LobbyId = lobbyId };
            WriteAtomic(Path.Combine(Dir("tickets"), ticket + ".json"), JsonSerializer.Serialize(file));
            return ticket;
        }

        /// <summary>
        /// Redeems a ticket for a lobby: only a ticket issued for that lobby and not redeemed yet is
        /// accepted, and only once. Answers the player's id, or null with the reason in refusal.
        /// The player is then participating in the lobby.
        /// </summary>
        public static string RedeemTicket(string ticket, string lobbyId, out string refusal)
        {
            string ticketPath = ticket != null && TicketPattern.IsMatch(ticket)
                ? Path.Combine(Dir("tickets"), ticket + ".json") : null;
            string json = ticketPath != null ? ReadText(ticketPath) : null;
            if (json == null) {
                refusal = "The ticket was not issued by the matchmaker";
                return null;
            }
            var file = JsonSerializer.Deserialize<TicketFile>(json);
            if (file.LobbyId != lobbyId) {
                refusal = "The ticket was issued for another lobby";
                return null;
            }
            if (!Claim(Path.Combine(Dir("tickets"), ticket + ".redeemed"), lobbyId)) {
                refusal = "The ticket was already redeemed";
                return null;
            }
            WriteAtomic(LobbyPlayerPath(lobbyId, file.PlayFabId), PlayFab.ServerModels.PlayerConnectionState.Participating.ToString());
            refusal = null;
            return file.PlayFabId;
        }

        /// <summary>Records that the player left the lobby; false when the player was never in it.</summary>
        public static bool RecordPlayerLeft(string lobbyId, string playFabId)
        {
            if (playFabId == null || !PlayFabIdPattern.IsMatch(playFabId)) {
                return false;
            }
            string path = LobbyPlayerPath(lobbyId, playFabId);
            if (ReadText(path) == null) {
                return false;
            }
            WriteAtomic(path, PlayFab.ServerModels.PlayerConnectionState.Participated.ToString());
            return true;
        }

        static UserDataFile ReadUserDataFile(string playFabId)
        {
            string json = AccountExists(playFabId) ? ReadText(UserPath(playFabId)) : null;
            if (json == null) {
                throw new InvalidOperationException("No account has the PlayFab id " + playFabId);
            }
            return JsonSerializer.Deserialize<UserDataFile>(json);
        }

        static string UserPath(string playFabId)
        {
            return Path.Combine(Dir("users"), playFabId + ".json");
        }

        static string LobbyPlayerPath(string lobbyId, string playFabId)
        {
            return Path.Combine(Dir(Path.Combine("lobbies", Hash(lobbyId))), playFabId);
        }

        static string Dir(string name)
        {
            string dir = Path.Combine(PlayFabSettings.LocalStoreDirectory, name);
            Directory.CreateDirectory(dir);
            return dir;
        }

        static string Hash(string text)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        static string TempPath(string path)
        {
            return path + "." + Guid.NewGuid().ToString("N") + ".tmp";
        }

        /// <summary>The file's text, or null when it does not exist.</summary>
        static string ReadText(string path)
        {
            return WithSharingRetries(() => File.Exists(path) ? File.ReadAllText(path) : null);
        }

        static void WriteAtomic(string path, string text)
        {
            string temp = TempPath(path);
            File.WriteAllText(temp, text);
            WithSharingRetries(() => {
                File.Move(temp, path, true);
                return true;
            });
        }

        /// <summary>Creates the file with this text only if it does not exist; false when it does.</summary>
        static bool Claim(string path, string text)
        {
            string temp = TempPath(path);
            File.WriteAllText(temp, text);
            try {
                File.Move(temp, path, false);
                return true;
            } catch (IOException) when (File.Exists(path)) {
                File.Delete(temp);
                return false;
            }
        }

        /// <summary>
        /// Retries an access that another process's open handle or rename can make fail for a
        /// moment (a sharing violation on Windows).
        /// </summary>
        static T WithSharingRetries<T>(Func<T> access)
        {
            for (int attempt = 1; ; attempt++) {
                try {
                    return access();
                } catch (IOException e) when (attempt < 20 && !(e is FileNotFoundException) && !(e is DirectoryNotFoundException)) {
                    Thread.Sleep(10);
                }
            }
        }
    }
}
