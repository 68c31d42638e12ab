// Stand-in for the JSON parser bundled in the AppWarp client (Listener.onChatReceived parses chat with it);
// parsing is handed on to System.Text.Json.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace com.shephertz.app42.gaming.multiplayer.client.SimpleJSON
{
	public class JSONNode
	{
		internal JsonNode node;
	}

	public static class JSON
	{
		// Text that is not JSON (plain chat) parses to null.
		public static JSONNode Parse(string text)
		{
			try {
				return new JSONNode { node = JsonNode.Parse(text) };
			} catch (JsonException) {
				return null;
			}
		}
	}
}
