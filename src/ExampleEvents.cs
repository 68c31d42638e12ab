/*
 * On start, PokerTest fills a string list, then hooks its logging method to a Sample event that
 * Sample.Init raises.
 */
using UnityEngine;
using System.Collections.Generic;

public class PokerTest : MonoBehaviour {
	public List<string> sss = new List<string>();
	// Use this for initialization
	void Start () {


		sss.Add("I");
		sss.Add("AM");
		sss.Add("ALEX");

		Sample o = new Sample();
		// Subscribe before Init, because raising NewEvent with no handler would throw a null
		// reference exception.
		o.NewEvent += new Sample.EventAction(EventResponse);
		o.Init();

	}
	
	public void EventResponse(string m){
		Debug.Log(m);
	}
	// Update is called once per frame
	void Update () {

	}
}

public class Sample
{
	public Sample()
	{
	}
	public delegate void EventAction(string msg);
	public event EventAction NewEvent;
	
	public void Init()
	{
		NewEvent("LOL");
	}
}
