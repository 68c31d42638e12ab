// Stand-in for AppWarp's result codes: the results that the stand-in server and client answer with.
namespace com.shephertz.app42.gaming.multiplayer.client
{
	public static class WarpResponseResultCode
	{
		public const byte SUCCESS = 0;
		public const byte AUTH_ERROR = 1;
		public const byte RESOURCE_NOT_FOUND = 2;
		public const byte BAD_REQUEST = 3;
		public const byte CONNECTION_ERR = 4;
		public const byte SUCCESS_RECOVERED = 5;
		public const byte CONNECTION_ERROR_RECOVERABLE = 6;
	}
}
