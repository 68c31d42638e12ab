// Stand-in for the AppWarp client's event and data classes: what the listeners receive, read-only.
using System.Collections.Generic;

namespace com.shephertz.app42.gaming.multiplayer.client.events
{
	public class RoomData
	{
		string id, name, owner;
		int maxUsers;

		internal RoomData(string id, string name, string owner, int maxUsers)
		{
			this.id = id;
			this.name = name;
			this.owner = owner;
			this.maxUsers = maxUsers;
		}

		public string getId() { return id; }
		public string getName() { return name; }
		public string getRoomOwner() { return owner; }
		public int getMaxUsers() { return maxUsers; }
	}

	/// <summary>
	/// This stub's LobbyData has no members, unlike AppWarp's, whose lobby data carries the lobby's
	/// id, name, owner and user limit.
	/// </summary>
	public class LobbyData
	{
	}

	public class ConnectEvent
	{
		byte result;
		internal ConnectEvent(byte result) { this.result = result; }
		public byte getResult() { return result; }
	}

	public class LobbyEvent
	{
		byte result;
		internal LobbyEvent(byte result) { this.result = result; }
		public byte getResult() { return result; }
	}

	public class RoomEvent
	{
		byte result;
		RoomData data;

		internal RoomEvent(byte result, RoomData data)
		{
			this.result = result;
			this.data = data;
		}

		public byte getResult() { return result; }
		public RoomData getData() { return data; }
	}

	public class LiveRoomInfoEvent : RoomEvent
	{
		string[] joinedUsers;
		Dictionary<string, object> properties;

		// joinedUsers is null for an empty room.
		internal LiveRoomInfoEvent(byte result, RoomData data, string[] joinedUsers, Dictionary<string, object> properties) : base(result, data)
		{
			this.joinedUsers = joinedUsers;
			this.properties = properties;
		}

		public string[] getJoinedUsers() { return joinedUsers; }
		public Dictionary<string, object> getProperties() { return properties; }
	}

	public class LiveUserInfoEvent
	{
		byte result;
		string name, customData, locationId;
		bool locationLobby;

		internal LiveUserInfoEvent(byte result, string name, string customData, bool locationLobby, string locationId)
		{
			this.result = result;
			this.name = name;
			this.customData = customData;
			this.locationLobby = locationLobby;
			this.locationId = locationId;
		}

		public byte getResult() { return result; }
		public string getName() { return name; }
		public string getCustomData() { return customData; }
		public bool isLocationLobby() { return locationLobby; }
		public string getLocationId() { return locationId; }
	}

	public class AllRoomsEvent
	{
		byte result;
		string[] roomIds;

		internal AllRoomsEvent(byte result, string[] roomIds)
		{
			this.result = result;
			this.roomIds = roomIds;
		}

		public byte getResult() { return result; }
		public string[] getRoomIds() { return roomIds; }
	}

	public class MatchedRoomsEvent
	{
		byte result;
		RoomData[] rooms;

		internal MatchedRoomsEvent(byte result, RoomData[] rooms)
		{
			this.result = result;
			this.rooms = rooms;
		}

		public byte getResult() { return result; }
		public RoomData[] getRoomsData() { return rooms; }
	}

	public class AllUsersEvent
	{
		string[] userNames;
		internal AllUsersEvent(string[] userNames) { this.userNames = userNames; }
		public string[] getUserNames() { return userNames; }
	}

	public class ChatEvent
	{
		string sender, message;

		internal ChatEvent(string sender, string message)
		{
			this.sender = sender;
			this.message = message;
		}

		public string getSender() { return sender; }
		public string getMessage() { return message; }
	}

	public class UpdateEvent
	{
		byte[] update;
		internal UpdateEvent(byte[] update) { this.update = update; }
		public byte[] getUpdate() { return update; }
	}

	public class MoveEvent
	{
		string sender, moveData, nextTurn, roomId;

		internal MoveEvent(string sender, string moveData, string nextTurn, string roomId)
		{
			this.sender = sender;
			this.moveData = moveData;
			this.nextTurn = nextTurn;
			this.roomId = roomId;
		}

		public string getSender() { return sender; }
		public string getMoveData() { return moveData; }
		public string getNextTurn() { return nextTurn; }
		public string getRoomId() { return roomId; }
	}

	// Only named by the listeners' RPC callbacks, which the stand-in never makes.
	public class RPCEvent
	{
	}
}
