using System.Collections.Generic;

namespace AssemblyCSharp
{
	/// <summary>
	/// Shared state of the turn-room debug screen (MyTest) and its Listener.
	/// </summary>
	public static class GlobalContext
	{
		public static string localUsername = string.Empty;
		public static string[] players;
		public static string[] players_Score = new string[0];
		public static bool isLocalMove = false;
		public static int myPoint = 0;
		public static Dictionary<string, object> tableProperties = new Dictionary<string, object>();
		public static int turnTime = 30;
	}
}
