/*
 * Shows the latest round-trip time to a fixed host in an on-screen label. Start launches
 * PingServer, which loops without end: it waits for each Ping to finish frame by frame, stores
 * Ping.time in result, then starts the next Ping. OnGUI shows "No Ping" whenever result is 1 or
 * lower.
 */
using UnityEngine;
using System.Collections;

public class PingToServer : MonoBehaviour {
	
	private float time_accessed = 0;
	
	public int result = -1;
	
	private float x_point ;
	
	// Use this for initialization
	void Start () {	
		x_point = Screen.width/2f ;
		StartCoroutine(PingServer());
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void NextPing()
	{
		StartCoroutine("TestPing");
	}
	
	public IEnumerator TestPing () {
		time_accessed = 0;
		yield return StartCoroutine("PingServer");
		NextPing();
	}
	
	IEnumerator PingServer(){
		while(true){
			Ping servPing = new Ping("203.0.113.10");
			while(!servPing.isDone)
			{
				yield return new WaitForEndOfFrame();
			}
			result = servPing.time;
		}
	}
	
	void OnGUI () {
		string status = result>1 ? result.ToString() : "No Ping";
		GUI.contentColor = Color.white;
		GUI.skin.label.fontSize = 16;
		GUI.Label (new Rect (x_point,0+20,200,200),"Ping : "+status);
	}
}
