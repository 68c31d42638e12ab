using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook;

/// <summary>
/// Loads friends' pictures one at a time, in the order they were asked for: each job asks Facebook
/// for the picture's URL, then downloads it, before the next job starts.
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
			// The job's url is the graph query; its answer holds the picture's own URL.
			bool answered = false;
			string link = null;
			FB.API(job.url, HttpMethod.GET, result =>
			{
				if (result.Error != null)
					Util.LogError(result.Error);
				else
					link = Util.DeserializePictureURLString(result.Text);
				answered = true;
			});
			while (!answered)
				yield return null;
			if (link == null)
				continue;
			WWW www = new WWW(link);
			yield return www;
			if (job.picHolder != null)
				job.picHolder.GetComponent<Renderer>().material.mainTexture = www.texture;
		}
		isLoading = false;
	}
}
