// Stand-in for Unity's built-in components and assets, with no rendering or sound: Texture,
// Material, Renderer, Collider, Camera, Animator, AudioClip and AudioSource (which prints what it
// plays), and the inspector attributes.
using System;

namespace UnityEngine
{
	public class Texture : Object { }
	public class Texture2D : Texture
	{
		public int width, height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
	public class Material : Object { public Texture mainTexture; }
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
	}
	public class Collider : Component { public bool enabled = true; }
	public class BoxCollider : Collider { }
	public class Camera : Behaviour
	{
		public float nearClipPlane = 0.3f;
		public Vector3 ScreenToWorldPoint(Vector3 p) { return new Vector3(p.x / Screen.width * 2 - 1, p.y / Screen.height * 2 - 1, p.z); }
	}
	public class Animator : Behaviour
	{
		public void SetTrigger(string name) { }
	}
	public class AudioClip : Object { public float length; }
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public void Play() { PlayOneShot(clip); }
		public void Stop() { }
		public void PlayOneShot(AudioClip c) { if (c != null) Console.WriteLine("[sound] " + c.name); }
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }
}

namespace UnityEngine.UI { class Namespace { } }
