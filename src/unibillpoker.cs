using UnityEngine;

/// <summary>
/// Buys the chip packs of the buy-more window through the store.
/// </summary>
public class unibillpoker : MonoBehaviour
{
	public static unibillpoker instance;

	void Awake()
	{
		instance = this;
	}

	public void Buy(int index)
	{
	}
}
