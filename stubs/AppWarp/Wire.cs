// Stand-in for AppWarp's wire protocol, shared by WarpClient and WarpServer: one JSON object a line over
// loopback TCP. A request is {"op": <command>, ...}; the server answers it with {"ev": <the command>,
// "result": <code>, ...} (the three joins answer as JOIN_ROOM; start, move and stop answer with their
// notices, or a LOG line when refused; DISCONNECT by closing) and sends notices as {"ev": <notice>, ...}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace com.shephertz.app42.gaming.multiplayer.client.command
{
	internal static class WarpCommand
	{
		// requests (and their answers)
		public const string CONNECT = "connect", RECOVER = "recover", DISCONNECT = "disconnect";
		public const string JOIN_LOBBY = "joinLobby", SUBSCRIBE_LOBBY = "subscribeLobby", UNSUBSCRIBE_LOBBY = "unsubscribeLobby";
		public const string CREATE_ROOM = "createRoom", DELETE_ROOM = "deleteRoom", ALL_ROOMS = "allRooms";
		public const string ONLINE_USERS = "onlineUsers", LIVE_USER = "liveUser", SET_USER_DATA = "setUserData", LIVE_ROOM = "liveRoom";
		public const string JOIN_ROOM = "joinRoom", JOIN_ROOM_PROPERTIES = "joinRoomProperties", JOIN_ROOM_RANGE = "joinRoomRange";
		public const string LEAVE_ROOM = "leaveRoom", SUBSCRIBE_ROOM = "subscribeRoom", UNSUBSCRIBE_ROOM = "unsubscribeRoom";
		public const string CHAT = "chat", PRIVATE_CHAT = "privateChat", UPDATE = "update";
		public const string START_GAME = "startGame", MOVE = "move", STOP_GAME = "stopGame";
		// notices (CHAT, PRIVATE_CHAT, UPDATE and MOVE are notices too, with a "sender")
		public const string ROOM_CREATED = "roomCreated", ROOM_DESTROYED = "roomDestroyed";
		public const string USER_JOINED_ROOM = "userJoinedRoom", USER_LEFT_ROOM = "userLeftRoom";
		public const string USER_JOINED_LOBBY = "userJoinedLobby", USER_LEFT_LOBBY = "userLeftLobby";
		public const string GAME_STARTED = "gameStarted", GAME_STOPPED = "gameStopped";
		public const string USER_PAUSED = "userPaused", USER_RESUMED = "userResumed", LOG = "log";
		// made by the client itself when its connection ends
		public const string LOST = "lost";
	}
}

namespace com.shephertz.app42.gaming.multiplayer.client.message
{
	internal static class WarpWire
	{
		public const int DefaultPort = 12346;
		static readonly UTF8Encoding utf8 = new UTF8Encoding(false);

		// WARP_SERVER is host:port; unset, 127.0.0.1 and the fixed port.
		public static void Endpoint(out string host, out int port)
		{
			string s = Environment.GetEnvironmentVariable("WARP_SERVER");
			host = "127.0.0.1";
			port = DefaultPort;
			if (string.IsNullOrEmpty(s))
				return;
			int colon = s.LastIndexOf(':');
			host = s.Substring(0, colon);
			port = int.Parse(s.Substring(colon + 1));
		}

		public static StreamWriter Writer(Stream s) { return new StreamWriter(s, utf8); }
		public static StreamReader Reader(Stream s) { return new StreamReader(s, utf8); }

		public static void Write(StreamWriter w, string line)
		{
			lock (w) {
				w.Write(line);
				w.Write('\n');
				w.Flush();
			}
		}

		// null at the end of the stream, or when the connection is broken or closed.
		public static JsonObject Read(StreamReader r)
		{
			string line;
			try {
				line = r.ReadLine();
			} catch (IOException) {
				return null;
			} catch (ObjectDisposedException) {
				return null;
			}
			return line == null ? null : JsonNode.Parse(line).AsObject();
		}

		public static JsonArray Strings(IEnumerable<string> items)
		{
			return new JsonArray(items.Select(s => (JsonNode)s).ToArray());
		}

		public static string[] Strings(JsonNode n)
		{
			return n.AsArray().Select(s => (string)s).ToArray();
		}

		// Property values travel as their strings.
		public static JsonObject Properties(IEnumerable<KeyValuePair<string, string>> props)
		{
			JsonObject o = new JsonObject();
			foreach (KeyValuePair<string, string> p in props)
				o[p.Key] = p.Value;
			return o;
		}

		public static Dictionary<string, string> Properties(JsonNode n)
		{
			return n.AsObject().ToDictionary(p => p.Key, p => (string)p.Value);
		}
	}
}
