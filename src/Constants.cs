using UnityEngine;

/// <summary>
/// isUnsubscribing is read by Callback.OnSuccess, so it must be set before the push request whose
/// result it should govern.
/// </summary>
public class Constants {
	//API keys given in the App42 console for your account
	public const string ApiKey = "YOUR_APP42_API_KEY";
	public const string SecretKey = "YOUR_APP42_SECRET_KEY";

	//Google project number which you configured in AndroidManifest.xml
	public const string GoogleProjectNo = "YOUR_GOOGLE_PROJECT_NUMBER";
	//A registered user for whom messages need to be send
	public const string UserId = "demo_user";

	public const string CallBackMethod = "Success";

	public const string DeviceType = "Android";

	//Check if user is subscribing or unsubscribing
	public static bool isUnsubscribing = false;
}
