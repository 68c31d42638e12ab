using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps which users of the room have paused (lost their connection for a while).
/// </summary>
public class EventManager : MonoBehaviour
{
	public static EventManager instance;
	List<string> pausedUsers = new List<string>();

	void Awake()
	{
		instance = this;
	}

	public bool IsUserPaused(string user)
	{
		return pausedUsers.Contains(user);
	}

	public void MakeUserPauseEntry(string user)
	{
		if (!pausedUsers.Contains(user))
			pausedUsers.Add(user);
	}

	public void MakeUserResumeEntry(string user)
	{
		pausedUsers.Remove(user);
	}

	public void MakeJoinUserEntry(string user)
	{
		pausedUsers.Remove(user);
	}

	public void MakeLeftUserEntry(string user)
	{
		pausedUsers.Remove(user);
	}
}
