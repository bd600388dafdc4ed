using UnityEngine.Networking;

/// <summary>
/// Message 49, from a client to a PlayFab-run server: the matchmaker ticket the client was given and
/// the client's PlayFab id. Sent as ticket, then playFabId.
/// </summary>
public class PlayFabTicketRequest : MessageBase {
	public string ticket;
	public string playFabId;

	public override void Serialize (NetworkWriter writer) {
		writer.Write (ticket);
		writer.Write (playFabId);
	}

	public override void Deserialize (NetworkReader reader) {
		ticket = reader.ReadString ();
		playFabId = reader.ReadString ();
	}
}
