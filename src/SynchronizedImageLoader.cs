using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads friends' pictures one at a time, in the order they were asked for.
/// </summary>
public class SynchronizedImageLoader : MonoBehaviour
{
	public static SynchronizedImageLoader instance;
	Queue<ImageLoadingJob> jobs = new Queue<ImageLoadingJob>();
	bool isLoading = false;

	void Awake()
	{
		instance = this;
	}

	public void AddJob(string fbID, GameObject holder)
	{
		jobs.Enqueue(new ImageLoadingJob(Util.GetPictureURL(fbID, 128, 128), holder));
		if (!isLoading)
			StartCoroutine(LoadImages());
	}

	IEnumerator LoadImages()
	{
		isLoading = true;
		while (jobs.Count > 0)
		{
			ImageLoadingJob job = jobs.Dequeue();
			WWW www = new WWW(job.url);
			yield return www;
			if (job.picHolder != null)
				job.picHolder.GetComponent<Renderer>().material.mainTexture = www.texture;
		}
		isLoading = false;
	}
}
