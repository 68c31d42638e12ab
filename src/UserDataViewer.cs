/*
 * On click, copies the Picture child's texture to GUIManager and opens the data window for userID;
 * IDs containing "G" are ignored.
 */
using UnityEngine;

public class UserDataViewer : MonoBehaviour 
{
	private void Awake()
	{
		thistk2dUIItem = GetComponent<tk2dUIItem>();
	}

	private void OnEnable()
	{
		thistk2dUIItem.OnClick += ShowUserInfo;
	}
	
	private void OnDisable()
	{
		thistk2dUIItem.OnClick -= ShowUserInfo;
	}

	
	private void ShowUserInfo()
	{
		if(userID.Contains("G"))
		{

		}
		else
		{
			GUIManager.instance.savedImageForUserInfo = transform.FindChild("Picture").gameObject.GetComponent<Renderer>().material.mainTexture;
			
			GUIManager.instance.ShowUserDataWindow(userID);
		}
	}

	public string userID;

	private tk2dUIItem thistk2dUIItem;
}
