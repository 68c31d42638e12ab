// Stand-in for 2D Toolkit (tk2d): UI items and their events, text meshes, sprites, scrollbars,
// toggle groups, scrollable areas, and the demo controller's window calls. Nothing is drawn: the
// host example prints their state.
using System;
using System.Collections;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnDown, OnUp, OnClick, OnRelease;

	// A press as the touch would make it: down, up, click, release.
	public void SimulateClick()
	{
		if (OnDown != null) OnDown();
		if (OnUp != null) OnUp();
		if (OnClick != null) OnClick();
		if (OnRelease != null) OnRelease();
	}
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public void Commit() { }
}

public class tk2dBaseSprite : MonoBehaviour
{
	int id;
	public string spriteName;
	public Vector3 scale = Vector3.one;
	public int spriteId { get { return id; } set { id = value; spriteName = null; } }
	public void SetSprite(string name) { id = -1; spriteName = name; }
}
public class tk2dSprite : tk2dBaseSprite { }
public class tk2dSlicedSprite : tk2dBaseSprite { }

public class tk2dUIScrollbar : MonoBehaviour
{
	float value;
	public event Action<tk2dUIScrollbar> OnScroll;
	public float Value
	{
		get { return value; }
		set
		{
			float v = Mathf.Clamp(value, 0f, 1f);
			if (v == this.value) return;
			this.value = v;
			if (OnScroll != null) OnScroll(this);
		}
	}
}

public class tk2dUIToggleButtonGroup : MonoBehaviour
{
	int selected = -1;
	public event Action<tk2dUIToggleButtonGroup> OnChange;
	public int SelectedIndex
	{
		get { return selected; }
		set
		{
			if (selected == value) return;
			selected = value;
			if (OnChange != null) OnChange(this);
		}
	}
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public float ContentLength;
}

public class tk2dUIDropDownMenu : MonoBehaviour { }

// The demo controller's windows: shown and hidden at once, or over a short animation.
public class tk2dUIBaseDemoController : MonoBehaviour
{
	const float animTime = 0.2f;
	protected void ShowWindow(Transform window) { window.gameObject.SetActive(true); }
	protected void HideWindow(Transform window) { window.gameObject.SetActive(false); }
	protected IEnumerator IEAnimateShowWindow(Transform window)
	{
		window.gameObject.SetActive(true);
		yield return new WaitForSeconds(animTime);
	}
	protected IEnumerator IEAnimateHideWindow(Transform window)
	{
		yield return new WaitForSeconds(animTime);
		window.gameObject.SetActive(false);
	}
	protected void AnimateShowWindow(Transform window) { StartCoroutine(IEAnimateShowWindow(window)); }
	protected void AnimateHideWindow(Transform window) { StartCoroutine(IEAnimateHideWindow(window)); }
}
