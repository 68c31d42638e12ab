using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//Progress Bar consists of many rectangular bars,
//That means you can build various appearance with this script 
public class RectProgressBar : MonoBehaviour {

	//event
	public delegate void TimerEndAction();
	public event TimerEndAction OnTimerDone;


	//Binding many bars,
	//The index of belonging element will be same in two list 
	public List<GameObject> bars;										//bars
	public List<PivotPoint> pivotPoints;								//the point which will be on parent center. left/right/up/down

	private float percent = 0;											//the progress percent 0~100

	//Control the behavier of prgress bar
	private bool isStopped = false;										//whether the progress bar is stopped
	private bool isRunning = false;										//is progress bar running now

	/// <summary>
	/// Field initializer reads GameData.turnTime once, when the component is created; later changes
	/// to turnTime need a new Initialize with a recomputed totalTime to take effect.
	/// </summary>
	private float totalTime = GameData.turnTime - 4;
	private float deltaTime = 0.1f;										//control how smooth progress bar change. 

	private List<Bar> Bars = new List<Bar>(); 


	//the total length
	private float totalLength = 0;

	//define how much time elapse for the progress bar
	private float lengthPerTime;


	// Use this for initialization
	void Start () {
	}

	//Initialize,
	//Make a pair list bars, pivotPoint
	public void Initialize(){
		totalLength = 0;
		Bars.Clear();
		for(int i = 0; i < bars.Count; i ++){
			// pivotPoints must have at least as many entries as bars, matched by index.
			Bar asingleBar = new Bar(bars[i], pivotPoints[i]);
			
			Bars.Add(asingleBar);

			totalLength += asingleBar.GetLength();
		}
		// Fill speed in length units per second, so all bars together fill in totalTime. Example:
		// total length 3 and totalTime 26 give about 0.115 per second.
		lengthPerTime = (float)(totalLength / totalTime);
		MakeZeroPercent ();
	}

	//initial state
	public void MakeZeroPercent(){
		foreach(Bar abar in Bars){
			abar.Make0();
		}
		percent = 0;
	}

	//immediate finish state
	public void MakeHundreadPercent(){
		foreach(Bar abar in Bars){
			abar.Make100();
		}
		percent = 100;
	}

	//Start progress bar 
	//The progress bar will change from 0 to 100 percent during totalTime
	public IEnumerator StartProBar(){		
		if(isRunning)										//do not accept assigning when it is already running				
			yield break;																	
		
		isStopped = false;										//reset stop mark,
		isRunning = true;										//make it in running state
		
		MakeZeroPercent ();
		
		//check time
		float start = 0, end = 0;
		bool result = true;
		
		
		// Bars fill strictly in list order; the next one starts only after the previous returns
		// false.
		foreach(Bar abar in Bars){										//until progress bar is finished,
			while(true){
				if(isStopped){											//when stop flag is on, return
					isRunning = false;									
					yield break;
				}
				
				//calculate time
				start = Time.time;
				
				// Each step adds lengthPerTime * 0.1, for example 0.0115 with the numbers above.
				result = abar.DeltaIncrease (lengthPerTime * deltaTime);
				
				//calculate time
				end = Time.time;
				
				if(!result)
					break;
				
				// Subtracts the time spent in this step to keep steps near deltaTime apart. Both
				// reads of Time.time fall in the same frame, so the difference is zero here.
				yield return new WaitForSeconds(deltaTime - (end - start));	//wait for deltaTime amount to look smooth process.
			}
		}

		
		//enters after progress bar is filled
		isStopped = true;
		isRunning = false;
	
	}

	//Stop progress bar
	public IEnumerator StopProBar(){
		
		isStopped = true;														//turn on stop flag, then StartProBar will do stop works 
		
		// Waits at least one frame, then until StartProBar sees the flag and clears isRunning.
		do{
			yield return (new WaitForEndOfFrame());								//wait until progress is stopped
		}while(isRunning);												
	}

	public void PauseProBar(){
	}
}

// the class define single bar 
public class Bar{
	private GameObject theBar;													//a bar
	private PivotPoint thePoint;												//the point of bar which will be on the center of bar parent

	private float length;														//the length of bar
	private float curLength;													//the length of bar now


	//constructor
	public Bar(GameObject bar, PivotPoint point){
		theBar = bar;															
		thePoint = point;

		//get a bar length
		length = theBar.transform.localScale.x > theBar.transform.localScale.y ? theBar.transform.localScale.x : theBar.transform.localScale.y;
	}
						
	//return the length of bar
	public float GetLength(){
		return this.length;
	}

	//make bar zero length 
	public void Make0(){												
		Vector3 scl = theBar.transform.localScale;
		
		if(thePoint == PivotPoint.OnBottom || thePoint == PivotPoint.OnTop)
			scl.y = 0;
		else
			scl.x = 0;
		
		theBar.transform.localScale = scl;	
		
		curLength = 0;
	}

	//make bar full length
	public void Make100(){											
		Vector3 scl = theBar.transform.localScale;
		
		if(thePoint == PivotPoint.OnBottom || thePoint == PivotPoint.OnTop)
			scl.y = length;
		else
			scl.x = length;
		
		theBar.transform.localScale = scl;	
		
		curLength = length;
	}

	//in this function, 
	//increase length of progress bar by delta
	//and return whether it is finished
	//if a added lenth reached end, change it to 100 percent state and return state
	public bool DeltaIncrease(float amount){
		
		Vector3 curIncrease = Vector3.zero;
		float restLength = 0;
		
		if(thePoint == PivotPoint.OnBottom || thePoint == PivotPoint.OnTop)
			curIncrease.y = amount;
		else	
			curIncrease.x = amount;
		
		// When the step would reach or pass the end, the bar snaps to full length instead, so it
		// never overshoots.
		restLength = length - curLength - amount;					//calculate the rest length of progress bar
		
		if(restLength > 0){
			if (theBar != null)	
				theBar.transform.localScale += curIncrease;				//update length
			else
				return false;

			curLength += amount;
			return true;
		}
		else{
			Make100 ();													//make full length
			return false;
		}
	}
}
