/*
 * Pairs an image URL with the GameObject meant to display it.
 */
using UnityEngine;

public class ImageLoadingJob 
{
	public string url;
	public GameObject picHolder;
	
	public ImageLoadingJob(string _url, GameObject holder)
	{
		url= _url;
		picHolder= holder;
	}
}
