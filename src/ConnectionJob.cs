/*
 * Shows a connecting overlay while named jobs are pending. AddJob records each job name once,
 * shows its text, activates this GameObject and hides every object in deactivateList. RemoveJob
 * drops the name and, when nothing is left, hides the overlay and restores those objects. Callers
 * must pass the same static job string to both methods. Awake deactivates the object straight
 * away, so the overlay starts hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ConnectionJob : MonoBehaviour
{
    public List<GameObject> deactivateList;
    public tk2dTextMesh log;
    public static readonly string versionJob = "Checking Game Version";
    public static readonly string fbinfoJob = "Getting Facebook Info";
    public static readonly string fbifrndsJob = "Getting Facebook Friends";
    public static readonly string dbchkJob = "Connecting to Database";
    public static readonly string serverConectJob = "Connecting to Server";
    public static readonly string joinLobbyJob = "Joining Lobby";
    public static readonly string subsLobbyJob = "Subscribing Lobby";
    public static readonly string liveRoomInfoJob = "Getting Live Room Information";
    public static readonly string roomListJob = "Getting All Room List";
    public static readonly string buyMoreJob = "Purchasing Item";
    
    public static ConnectionJob instance;
    /// <summary>
    /// Number of entries in jobList; it changes only when that list actually gains or loses a name.
    /// </summary>
    private int jobs2do;
    /// <summary>
    /// Debug log with the newest entry first, drawn by OnGUI.
    /// </summary>
    private string guilog = string.Empty;
    private List<string> jobList = new List<string>();

	private void Awake ()
	{
	    if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }

        gameObject.SetActive(false);
	}
		
	// Use this for initialization
	void Start ()
	{
	}

    // Update is called once per frame
    private void Update ()
	{

	}

    private void OnGUI()
    {
        GUI.contentColor = Color.white;
        GUI.skin.label.fontSize = 12;

        // Only development builds draw the log, in a fixed 500x300 box at the top left.
        if(Debug.isDebugBuild)
            GUI.Label(new Rect(10, 10, 500, 300), guilog);
    }

    public void AddJob(string msg)
    {
        // A job that is already pending (a retried connect) is counted once.
        if (!jobList.Contains(msg))
        {
            jobList.Add(msg);
            jobs2do++;
        }
        // Example: calling AddJob(versionJob) twice leaves the count at 1, but the log gains two
        // lines that both read "td : 1".
        guilog = "td : " + jobs2do + " JOB: " + msg + "\n" + guilog;
        log.text = msg;
        log.Commit();
        gameObject.SetActive(true);

        foreach (GameObject g in deactivateList)
        {
            g.SetActive(false);
        }
    }

    public void RemoveJob(string msg)
    {
        // Only a pending job is taken off, so removing one twice leaves the others counted.
        if (jobList.Remove(msg))
            this.jobs2do = Mathf.Clamp(jobs2do - 1, 0, 100);
        // The zero check runs even when msg was not pending, so a stray RemoveJob with nothing
        // pending still hides the overlay and reactivates the list.
        guilog = "remaining " + this.jobs2do + "\n" + guilog;
        if (jobs2do == 0)
        {
            gameObject.SetActive(false);

            foreach (GameObject g in deactivateList)
            {
                g.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Changes the text without counting a job, so it never keeps the overlay open by itself.
    /// </summary>
    public void ShowMessage(string msg)
    {
        log.text = msg;
        log.Commit();
    }

    /// <summary>
    /// Must be started as a coroutine. It waits one second and hides the overlay only if the count
    /// is still zero, so a job added during the wait keeps it up.
    /// </summary>
    private IEnumerator RemoveConnectingScreen()
    {
        yield return new WaitForSeconds(1.0f);
        if(this.jobs2do == 0)
        {
            gameObject.SetActive(false);

            foreach (GameObject g in deactivateList)
            {
                g.SetActive(true);
            }
        }
    }
    
}
