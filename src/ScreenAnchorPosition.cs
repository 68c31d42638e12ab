/*
 * Moves the object in Start to a point offset from the top-left or top-right screen corner,
 * converted to world space at the camera's near plane, keeping its z.
 */
using UnityEngine;

public class ScreenAnchorPosition : MonoBehaviour 
{
	public enum AnchorPosition{TopLeft, TopRight,}
	
	public AnchorPosition anchorPosition;
	public Camera cam;
	public float x_offset = 50;
	public float y_offset = 52;

	void Start () 
	{
		Vector3 screenCenter = Vector3.zero;

		// Offsets are tuned for 1024 by 768, so on a 2048-wide screen an x_offset of 50 becomes
		// 100.
		x_offset *= (Screen.width/1024f);
		y_offset *= (Screen.height/768f);

		if(anchorPosition == AnchorPosition.TopLeft)
		{
			screenCenter = cam.ScreenToWorldPoint(new Vector3(0+x_offset, Screen.height-y_offset, cam.nearClipPlane));
		}
		else if(anchorPosition == AnchorPosition.TopRight)
		{
			screenCenter = cam.ScreenToWorldPoint(new Vector3(Screen.width-x_offset, Screen.height-y_offset, cam.nearClipPlane));
		}
		
		Vector3 pos = transform.position;

		pos.x = screenCenter.x;
		pos.y = screenCenter.y;

		Vector3 rootCurPosition = transform.root.position;

		transform.root.position = Vector3.zero;

		transform.position = pos;		

		transform.root.position = rootCurPosition;
	}
	
	void Update ()
	{
	
	}
}
