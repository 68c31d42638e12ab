// Stand-in for the AppWarp game server: a small server on loopback TCP that holds the users, the lobby,
// turn-based rooms with properties, users' custom data, and routes chat, private chat, updates, moves and
// notices between the connected WarpClients (protocol in Wire.cs). It starts with the seed tables.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using com.shephertz.app42.gaming.multiplayer.client;
using com.shephertz.app42.gaming.multiplayer.client.command;
using com.shephertz.app42.gaming.multiplayer.client.message;

namespace WarpStandIn
{
	public class WarpServer
	{
		class Conn
		{
			public TcpClient tcp;
			public StreamWriter writer;
			public User user;
		}

		class User
		{
			public string name;
			public int session;
			public int recovery;
			public Conn conn;  // null while paused
			public string data = string.Empty;
			public Room room;
			public bool inLobby, lobbySubscribed;
			public Timer pause;
		}

		class Room
		{
			public string id, name, owner;
			public int maxUsers;
			public Dictionary<string, string> props;
			public List<User> users = new List<User>();
			public HashSet<User> subscribers = new HashSet<User>();
			public bool started;
		}

		// The tables an operator would have set up: blinds from GUIManager.BLINDS, 5 and 9 seats,
		// max users = seats + 5.
		static readonly string[,] seedTables = { { "2", "5" }, { "2", "9" }, { "20", "5" }, { "200", "9" } };

		readonly object gate = new object();
		TcpListener listener;
		bool stopped;
		List<Conn> conns = new List<Conn>();
		Dictionary<string, User> users = new Dictionary<string, User>();
		List<Room> rooms = new List<Room>();
		int lastRoomId = 1000;
		Random random = new Random();

		// Serves the WARP_SERVER port (or the fixed one) until the process ends.
		public static void Run()
		{
			WarpWire.Endpoint(out string host, out int port);
			new WarpServer().Start(port);
			Console.WriteLine("AppWarp stand-in server on 127.0.0.1:" + port);
			Thread.Sleep(Timeout.Infinite);
		}

		// Port 0 takes a free one; returns the port served.
		public int Start(int port)
		{
			for (int i = 0; i < seedTables.GetLength(0); i++) {
				Dictionary<string, string> props = new Dictionary<string, string> { ["Blind"] = seedTables[i, 0], ["Player"] = seedTables[i, 1] };
				AddRoom("Table " + (i + 1), string.Empty, int.Parse(seedTables[i, 1]) + 5, props);
			}
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			new Thread(Accept) { IsBackground = true, Name = "WarpServer accept" }.Start();
			return ((IPEndPoint)listener.LocalEndpoint).Port;
		}

		// Closes every connection; the clients see their connection lost.
		public void Stop()
		{
			lock (gate) {
				stopped = true;
				listener.Stop();
				foreach (Conn c in conns)
					c.tcp.Close();
				foreach (User u in users.Values)
					if (u.pause != null)
						u.pause.Dispose();
			}
		}

		void Accept()
		{
			while (true) {
				TcpClient tcp;
				try {
					tcp = listener.AcceptTcpClient();
				} catch (SocketException) {
					return;
				} catch (ObjectDisposedException) {
					return;
				} catch (InvalidOperationException) {
					return;
				}
				Conn c = new Conn { tcp = tcp, writer = WarpWire.Writer(tcp.GetStream()) };
				// Taken before Stop can close the connection.
				StreamReader reader = WarpWire.Reader(tcp.GetStream());
				lock (gate) {
					if (stopped) {
						tcp.Close();
						return;
					}
					conns.Add(c);
				}
				new Thread(() => Serve(c, reader)) { IsBackground = true, Name = "WarpServer connection" }.Start();
			}
		}

		void Serve(Conn c, StreamReader reader)
		{
			while (true) {
				JsonObject m = WarpWire.Read(reader);
				lock (gate) {
					if (m == null) {
						Dropped(c);
						return;
					}
					if (!stopped)
						Handle(c, m);
				}
			}
		}

		#region users

		// A connection that ends without Disconnect pauses its user for his recovery allowance, or drops him.
		void Dropped(Conn c)
		{
			conns.Remove(c);
			c.tcp.Close();
			User u = c.user;
			if (stopped || u == null || u.conn != c)
				return;
			u.conn = null;
			if (u.recovery <= 0) {
				Remove(u);
				return;
			}
			NotifyLocation(u, WarpCommand.USER_PAUSED);
			u.pause = new Timer(_ => {
				lock (gate) {
					if (!stopped && u.conn == null && users.TryGetValue(u.name, out User now) && now == u)
						Remove(u);
				}
			}, null, u.recovery * 1000, Timeout.Infinite);
		}

		void Remove(User u)
		{
			if (u.pause != null)
				u.pause.Dispose();
			foreach (Room r in rooms)
				r.subscribers.Remove(u);
			if (u.room != null)
				LeaveRoom(u);
			LeaveLobby(u);
			users.Remove(u.name);
		}

		void LeaveLobby(User u)
		{
			if (!u.inLobby)
				return;
			u.inLobby = false;
			Notify(LobbySubscribers(), Notice(WarpCommand.USER_LEFT_LOBBY, u.name));
		}

		void LeaveRoom(User u)
		{
			Room r = u.room;
			r.users.Remove(u);
			u.room = null;
			if (r.users.Count == 0)
				r.started = false;
			JsonObject m = Notice(WarpCommand.USER_LEFT_ROOM, u.name);
			m["room"] = RoomJson(r);
			Notify(r.subscribers, m);
		}

		// Pause and resume notices go to the subscribers of the user's room, or of the lobby when he is in none.
		void NotifyLocation(User u, string ev)
		{
			JsonObject m = Notice(ev, u.name);
			m["loc"] = u.room == null ? string.Empty : u.room.id;
			m["lobby"] = u.room == null;
			Notify((u.room == null ? LobbySubscribers() : u.room.subscribers).Where(s => s != u), m);
		}

		IEnumerable<User> LobbySubscribers()
		{
			return users.Values.Where(u => u.lobbySubscribed).ToList();
		}

		#endregion

		#region rooms

		Room AddRoom(string name, string owner, int maxUsers, Dictionary<string, string> props)
		{
			lastRoomId += 1 + random.Next(1000);
			Room r = new Room { id = lastRoomId.ToString(), name = name, owner = owner, maxUsers = maxUsers, props = props };
			rooms.Add(r);
			return r;
		}

		Room FindRoom(JsonObject m)
		{
			string id = (string)m["room"];
			return rooms.FirstOrDefault(r => r.id == id);
		}

		static JsonObject RoomJson(Room r)
		{
			return new JsonObject { ["id"] = r.id, ["name"] = r.name, ["owner"] = r.owner, ["max"] = r.maxUsers };
		}

		// The room, or just the id that was asked for when there is no such room.
		static JsonObject RoomJson(Room r, JsonObject request)
		{
			return r != null ? RoomJson(r) : new JsonObject { ["id"] = (string)request["room"] ?? string.Empty };
		}

		byte Join(User u, Room r)
		{
			if (u.room != null)
				return WarpResponseResultCode.BAD_REQUEST;
			if (r == null)
				return WarpResponseResultCode.RESOURCE_NOT_FOUND;
			if (r.users.Count >= r.maxUsers)
				return WarpResponseResultCode.BAD_REQUEST;
			LeaveLobby(u);
			JsonObject m = Notice(WarpCommand.USER_JOINED_ROOM, u.name);
			m["room"] = RoomJson(r);
			Notify(r.subscribers.Where(s => s != u), m);
			r.users.Add(u);
			u.room = r;
			return WarpResponseResultCode.SUCCESS;
		}

		#endregion

		#region requests

		void Handle(Conn c, JsonObject m)
		{
			string op = (string)m["op"];
			User u = c.user;
			if (op == WarpCommand.CONNECT) {
				Connect(c, m);
				return;
			}
			if (op == WarpCommand.RECOVER) {
				Recover(c, m);
				return;
			}
			if (u == null)
				return;
			// The three ways to join all answer as JOIN_ROOM.
			JsonObject reply = Answer(op == WarpCommand.JOIN_ROOM_PROPERTIES || op == WarpCommand.JOIN_ROOM_RANGE ? WarpCommand.JOIN_ROOM : op, WarpResponseResultCode.SUCCESS);
			Room r;
			User other;
			switch (op) {
			case WarpCommand.DISCONNECT:
				Remove(u);
				c.user = null;
				c.tcp.Close();
				return;

			case WarpCommand.JOIN_LOBBY:
				if (!u.inLobby) {
					u.inLobby = true;
					Notify(LobbySubscribers().Where(s => s != u), Notice(WarpCommand.USER_JOINED_LOBBY, u.name));
				}
				break;
			case WarpCommand.SUBSCRIBE_LOBBY:
				u.lobbySubscribed = true;
				break;
			case WarpCommand.UNSUBSCRIBE_LOBBY:
				u.lobbySubscribed = false;
				break;

			case WarpCommand.ALL_ROOMS:
				reply["ids"] = WarpWire.Strings(rooms.Select(x => x.id));
				break;
			case WarpCommand.ONLINE_USERS:
				reply["users"] = WarpWire.Strings(users.Keys);
				break;
			case WarpCommand.LIVE_ROOM:
				r = FindRoom(m);
				reply["room"] = RoomJson(r, m);
				if (r == null) {
					reply["result"] = WarpResponseResultCode.RESOURCE_NOT_FOUND;
					break;
				}
				if (r.users.Count > 0)
					reply["users"] = WarpWire.Strings(r.users.Select(x => x.name));
				reply["props"] = WarpWire.Properties(r.props);
				break;
			case WarpCommand.LIVE_USER:
			case WarpCommand.SET_USER_DATA:
				reply["user"] = (string)m["user"];
				if (!users.TryGetValue((string)m["user"], out other)) {
					reply["result"] = WarpResponseResultCode.RESOURCE_NOT_FOUND;
					break;
				}
				if (op == WarpCommand.SET_USER_DATA)
					other.data = (string)m["data"];
				reply["data"] = other.data;
				reply["lobby"] = other.room == null;
				reply["loc"] = other.room == null ? string.Empty : other.room.id;
				break;

			case WarpCommand.CREATE_ROOM:
				r = AddRoom((string)m["name"], (string)m["owner"], (int)m["max"], WarpWire.Properties(m["props"]));
				reply["room"] = RoomJson(r);
				JsonObject created = Notice(WarpCommand.ROOM_CREATED, null);
				created["room"] = RoomJson(r);
				Notify(LobbySubscribers(), created);
				break;
			case WarpCommand.DELETE_ROOM:
				r = FindRoom(m);
				reply["room"] = RoomJson(r, m);
				if (r == null) {
					reply["result"] = WarpResponseResultCode.RESOURCE_NOT_FOUND;
					break;
				}
				rooms.Remove(r);
				foreach (User x in r.users)
					x.room = null;
				JsonObject destroyed = Notice(WarpCommand.ROOM_DESTROYED, null);
				destroyed["room"] = RoomJson(r);
				Notify(r.subscribers, destroyed);
				break;

			case WarpCommand.JOIN_ROOM:
				r = FindRoom(m);
				reply["result"] = Join(u, r);
				reply["room"] = RoomJson(r, m);
				break;
			case WarpCommand.JOIN_ROOM_PROPERTIES:
				Dictionary<string, string> wanted = WarpWire.Properties(m["props"]);
				r = rooms.FirstOrDefault(x => x.users.Count < x.maxUsers
					&& wanted.All(p => x.props.TryGetValue(p.Key, out string v) && v == p.Value));
				reply["result"] = Join(u, r);
				reply["room"] = RoomJson(r, m);
				break;
			case WarpCommand.JOIN_ROOM_RANGE:
				int low = (int)m["min"], high = (int)m["max"];
				IEnumerable<Room> fit = rooms.Where(x => x.users.Count >= low && x.users.Count <= high && x.users.Count < x.maxUsers);
				r = (bool)m["maxPreferred"] ? fit.OrderByDescending(x => x.users.Count).FirstOrDefault() : fit.OrderBy(x => x.users.Count).FirstOrDefault();
				reply["result"] = Join(u, r);
				reply["room"] = RoomJson(r, m);
				break;
			case WarpCommand.LEAVE_ROOM:
				r = FindRoom(m);
				reply["room"] = RoomJson(r, m);
				if (r == null)
					reply["result"] = WarpResponseResultCode.RESOURCE_NOT_FOUND;
				else if (u.room != r)
					reply["result"] = WarpResponseResultCode.BAD_REQUEST;
				else
					LeaveRoom(u);
				break;
			case WarpCommand.SUBSCRIBE_ROOM:
			case WarpCommand.UNSUBSCRIBE_ROOM:
				r = FindRoom(m);
				reply["room"] = RoomJson(r, m);
				if (r == null)
					reply["result"] = WarpResponseResultCode.RESOURCE_NOT_FOUND;
				else if (op == WarpCommand.SUBSCRIBE_ROOM)
					r.subscribers.Add(u);
				else
					r.subscribers.Remove(u);
				break;

			case WarpCommand.CHAT:
			case WarpCommand.UPDATE:
				if (u.room == null && (op == WarpCommand.UPDATE || !u.inLobby)) {
					reply["result"] = WarpResponseResultCode.BAD_REQUEST;
					break;
				}
				JsonObject said = Notice(op, null);
				said["sender"] = u.name;
				said["msg"] = (string)m["msg"];
				said["data"] = (string)m["data"];
				Notify(u.room == null ? LobbySubscribers() : u.room.subscribers, said);
				break;
			case WarpCommand.PRIVATE_CHAT:
				if (!users.TryGetValue((string)m["to"], out other) || other.conn == null) {
					reply["result"] = WarpResponseResultCode.RESOURCE_NOT_FOUND;
					break;
				}
				JsonObject told = Notice(op, null);
				told["sender"] = u.name;
				told["msg"] = (string)m["msg"];
				told["data"] = (string)m["data"];
				Notify(new[] { other }, told);
				break;

			case WarpCommand.START_GAME:
			case WarpCommand.MOVE:
			case WarpCommand.STOP_GAME:
				Turn(u, op, m);
				return;
			}
			Send(u, reply);
		}

		void Connect(Conn c, JsonObject m)
		{
			string name = (string)m["user"];
			JsonObject reply = Answer(WarpCommand.CONNECT, WarpResponseResultCode.SUCCESS);
			if (c.user != null || string.IsNullOrEmpty(name)) {
				reply["result"] = WarpResponseResultCode.BAD_REQUEST;
			} else if (users.ContainsKey(name)) {
				reply["result"] = WarpResponseResultCode.AUTH_ERROR;
			} else {
				User u = new User { name = name, session = random.Next(1, int.MaxValue), recovery = (int)m["recovery"], conn = c };
				users[name] = u;
				c.user = u;
				reply["session"] = u.session;
			}
			Write(c, reply);
		}

		// Takes a paused user back with his room, lobby and subscriptions.
		void Recover(Conn c, JsonObject m)
		{
			JsonObject reply = Answer(WarpCommand.CONNECT, WarpResponseResultCode.SUCCESS_RECOVERED);
			if (c.user == null && users.TryGetValue((string)m["user"], out User u) && u.conn == null && u.session == (int)m["session"]) {
				u.pause.Dispose();
				u.pause = null;
				u.conn = c;
				c.user = u;
				reply["session"] = u.session;
				Write(c, reply);
				NotifyLocation(u, WarpCommand.USER_RESUMED);
			} else {
				reply["result"] = WarpResponseResultCode.CONNECTION_ERR;
				Write(c, reply);
			}
		}

		// The turn-based game of the sender's room: start, move with the next turn, stop. The turn data
		// and the next turn travel to every subscriber of the room; no turn order is enforced.
		void Turn(User u, string op, JsonObject m)
		{
			// AppWarp itself refuses a move from a user whose turn it is not. Here any member of
			// the room may move and may name any user as the next turn.
			Room r = u.room;
			string refusal = r == null ? "not in a room"
				: op == WarpCommand.START_GAME && r.started ? "the game is running already"
				: op != WarpCommand.START_GAME && !r.started ? "no game is running" : null;
			if (refusal != null) {
				Send(u, new JsonObject { ["ev"] = WarpCommand.LOG, ["msg"] = op + " refused: " + refusal });
				return;
			}
			JsonObject n = new JsonObject { ["room"] = RoomJson(r) };
			if (op == WarpCommand.START_GAME) {
				r.started = true;
				n["ev"] = WarpCommand.GAME_STARTED;
				n["data"] = (string)m["data"] ?? u.name;
				n["next"] = (string)m["next"] ?? r.users[0].name;
			} else if (op == WarpCommand.MOVE) {
				n["ev"] = WarpCommand.MOVE;
				n["sender"] = u.name;
				n["data"] = (string)m["data"];
				n["next"] = (string)m["next"] ?? r.users[(r.users.IndexOf(u) + 1) % r.users.Count].name;
			} else {
				r.started = false;
				n["ev"] = WarpCommand.GAME_STOPPED;
				n["sender"] = u.name;
			}
			Notify(r.subscribers, n);
		}

		#endregion

		#region sending

		static JsonObject Answer(string ev, byte result)
		{
			return new JsonObject { ["ev"] = ev, ["result"] = result };
		}

		static JsonObject Notice(string ev, string user)
		{
			return new JsonObject { ["ev"] = ev, ["user"] = user };
		}

		void Send(User u, JsonObject m)
		{
			if (u.conn != null)
				Write(u.conn, m);
		}

		void Notify(IEnumerable<User> to, JsonObject m)
		{
			string line = m.ToJsonString();
			foreach (User u in to.ToList())
				if (u.conn != null)
					Write(u.conn, line);
		}

		static void Write(Conn c, JsonObject m)
		{
			Write(c, m.ToJsonString());
		}

		static void Write(Conn c, string line)
		{
			try {
				WarpWire.Write(c.writer, line);
			} catch (IOException) {
			} catch (ObjectDisposedException) {
			}
		}

		#endregion
	}
}
