using UnityEngine;

/// <summary>
/// Shows a message when the connection to the game server is gone.
/// </summary>
public class NoInternet : MonoBehaviour
{
	public static NoInternet instance;
	public tk2dTextMesh msgText;

	void Awake()
	{
		instance = this;
	}

	public void ShowMsg(string msg)
	{
		msgText.text = msg;
		msgText.Commit();
	}
}
