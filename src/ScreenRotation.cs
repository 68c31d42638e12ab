/*
 * Every frame, turns the screen to whichever landscape side the device reports; any other device
 * orientation leaves the screen unchanged.
 */
using UnityEngine;

public class ScreenRotation : MonoBehaviour 
{
	void Start () 
	{
	
	}
	
	void Update () 
	{
		if(Input.deviceOrientation == DeviceOrientation.LandscapeLeft && Screen.orientation != ScreenOrientation.LandscapeLeft)
		{
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		}
		
		if(Input.deviceOrientation == DeviceOrientation.LandscapeRight && Screen.orientation != ScreenOrientation.LandscapeRight)
		{
			Screen.orientation = ScreenOrientation.LandscapeRight;		
		}
	}
}
