/*
 * TestPing resets result, then waits while PingGoogle polls a Ping once per frame for up to three
 * seconds of accumulated frame time. Afterwards result is set to 1 when Ping.time is non-negative
 * and to 9 otherwise.
 */
using UnityEngine;
using System.Collections;

public class PingTester : MonoBehaviour {
	public static PingTester instance;
	public byte result;
	
	private float time_accessed = 0;
	
	void Awake(){
		instance = this;
	}
	
	public IEnumerator TestPing () {
		result = 0;
		
		time_accessed = 0;
		yield return StartCoroutine("PingGoogle");
	}
	
	IEnumerator PingGoogle(){
		Ping googPing = new Ping("8.8.8.8");
		
		while(!googPing.isDone && time_accessed<3)
		{
			time_accessed +=Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}   
		if(googPing.time>-1){ result = 1;}
		else{ result = 9;}
	}	
}
