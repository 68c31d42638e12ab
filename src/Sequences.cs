using UnityEngine;
using DG.Tweening;

public class Sequences : MonoBehaviour {

	public Transform target;

	/// <summary>
	/// Duration() is 2 when read, since the Join overlaps the first second. The X move spans both
	/// steps; 4 yoyo cycles end back at the start.
	/// </summary>
	void Start()
	{
		// Create a sequence to affect later
		Sequence animation = DOTween.Sequence();
		// Add a movement tween at the beginning
		animation.Append(target.DOMoveY(2, 1));
		// Add a rotation tween as soon as the previous one is finished
		animation.Join(target.DORotate(new Vector3(0, 135, 0), 1 ));
		// Add a scale tween after the other two have finished
		animation.Append(target.DOScaleY(.2f, 1));
		// Insert a tween at absolute time 0 (so it will synch with the first Append)
		// By setting isRelative to true, the final X will depend on the object's position when it starts
		animation.Insert(0, target.DOMoveX(4, animation.Duration()).SetRelative());
		// Set the whole sequence on a yoyo loop of 4 cycles
		animation.SetLoops(4, LoopType.Yoyo);
	}
}
