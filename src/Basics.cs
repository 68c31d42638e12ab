using UnityEngine;
using DG.Tweening;

public class Basics : MonoBehaviour {

	public Transform cubeA, cubeB;

	void Start()
	{
		DOTween.Init(false, true, LogBehaviour.ErrorsOnly); // Startup DOTween the way you want (optional, this line is needed only if you want to change the default options)

		// Relative target is the current position plus (-2,2,0); -1 loops yoyo forever.
		cubeA.DOMove(new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);
		// Same tween built from a getter and setter.
		DOTween.To(()=> cubeB.position, x=> cubeB.position = x, new Vector3(-2, 2, 0), 1).SetRelative()
			   .SetLoops(-1, LoopType.Yoyo); // This way I can modify the Tweener properties after defining it without needing a variable to store it
	}
}
