// Stand-in for the Unity engine (no renderer, no sound output, no physical response):
// the components and assets the game uses, keeping their state so that it can be read back.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		// The last trigger set: what the player would see the object do.
		public string lastTrigger;

		public void SetTrigger (string name) { lastTrigger = name; }

		public void Play (int stateNameHash, int layer, float normalizedTime) { }
	}

	public class Renderer : Component
	{
		public Bounds bounds => transform.WorldBox (0);
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
		public Sprite sprite;
	}

	public class TrailRenderer : Renderer
	{
	}

	// A blank placeholder for the art.
	public class Sprite : Object
	{
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying;

		public void Play () { isPlaying = true; }

		public void Stop () { isPlaying = false; }
	}

	public class TextMesh : Component
	{
		public string text;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;

		public Bounds bounds => transform.WorldBox (1);
	}

	public class BoxCollider2D : Collider2D
	{
	}

	public class Rigidbody2D : Component
	{
		public bool isKinematic;
	}

	public class Collision2D
	{
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor;

		// The camera of the GameObject tagged MainCamera.
		public static Camera main {
			get {
				GameObject go = Engine.objects.FirstOrDefault (o => o.tag == "MainCamera" && o.activeInHierarchy);
				return go?.GetComponent<Camera> ();
			}
		}
	}

	// A blank placeholder for a sound.
	public class AudioClip : Object
	{
	}

	// Plays nothing aloud; it remembers what it played.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool isPlaying;
		public readonly List<AudioClip> played = new List<AudioClip> ();

		public void Play ()
		{
			isPlaying = true;
			played.Add (clip);
		}

		public void Stop () { isPlaying = false; }

		public void PlayOneShot (AudioClip oneShot) { played.Add (oneShot); }
	}

	public class TextAsset : Object
	{
		public TextAsset (string text) { this.text = text; }

		public string text { get; }
	}

	public enum TextureFormat { RGB24 }

	public class Texture2D : Object
	{
		Color[] pixels;

		public Texture2D (int width, int height, TextureFormat format, bool mipChain) { Resize (width, height); }

		public int width { get; private set; }

		public int height { get; private set; }

		public bool Resize (int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
			return true;
		}

		// Nothing is rendered here: the screen reads as black.
		public void ReadPixels (Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			for (int y = destY; y < System.Math.Min (height, destY + (int)source.height); y++) {
				for (int x = destX; x < System.Math.Min (width, destX + (int)source.width); x++) {
					pixels [y * width + x] = Color.black;
				}
			}
		}

		public void Apply () { }
	}
}
