/// <summary>
/// The room's own packets (lobby and match), sent through CoopManager beside the in-game ones.
/// </summary>
public class Coop_Model_ClientStatus : Coop_Model_Base
{
	// CoopManager.ClientStatus of the sender.
	public int status;

	public Coop_Model_ClientStatus() : base(PACKET_TYPE.CLIENT_STATUS) { }
}

public class Coop_Model_ClientAction : Coop_Model_Base
{
	// Refer.EmotionType shown by the sender's lobby character.
	public int actionId;

	public Coop_Model_ClientAction() : base(PACKET_TYPE.CLIENT_ACTION) { }
}

public class Coop_Model_RoomLeave : Coop_Model_Base
{
	// Access id (slot) of the client that left.
	public int accessId;

	public Coop_Model_RoomLeave() : base(PACKET_TYPE.ROOM_LEAVE) { }
}
