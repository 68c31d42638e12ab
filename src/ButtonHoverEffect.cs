/*
 * Swaps a tk2d sliced sprite's sprite ID while a tk2dUIItem is pressed: hoverSpriteID on down and
 * normalSpriteID on up. Handlers are attached in OnEnable and detached in OnDisable using the same
 * branching.
 */
using UnityEngine;

public class ButtonHoverEffect : MonoBehaviour
{
	public tk2dUIItem uiItem;
	public bool changeImageOnClick = true, canButtonBeHeldDown = true;
	/// <summary>
	/// This is private and never set in this class, so it stays false and the OnUp branch is the
	/// one taken.
	/// </summary>
	private bool useOnReleaseInsteadOfOnUp;
	private tk2dSlicedSprite thisSprite;
	public int normalSpriteID = 2, hoverSpriteID = 5;

	private void Awake ()
	{
		thisSprite = GetComponent<tk2dSlicedSprite>();
	}

	private void OnEnable () 
	{
		if (uiItem)
		{
			uiItem.OnDown += ButtonDown;
			
			// When this is false, nothing restores normalSpriteID after the press, so the hover
			// sprite stays.
			if (canButtonBeHeldDown)
			{
				if (useOnReleaseInsteadOfOnUp)
					uiItem.OnRelease += ButtonUp;
				
				else
					uiItem.OnUp += ButtonUp;
			}
		}
	}

	private void OnDisable ()
	{
		if (uiItem)
		{
			uiItem.OnDown -= ButtonDown;
			if (canButtonBeHeldDown)
			{
				if (useOnReleaseInsteadOfOnUp)
					uiItem.OnRelease -= ButtonUp;
				
				else
					uiItem.OnUp -= ButtonUp;
			}
		}
	}

	private void ButtonDown ()
	{
		if (changeImageOnClick && thisSprite)
			thisSprite.spriteId = hoverSpriteID;
	}

	private void ButtonUp ()
	{
		if (changeImageOnClick && thisSprite)
			thisSprite.spriteId = normalSpriteID;
	}
}
