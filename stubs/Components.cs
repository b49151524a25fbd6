// Stand-in for the Unity engine (not Unity's code): the built-in components and assets the scripts use,
// with blank placeholder art (materials keep their values, clips play for a second, nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		public Material(string name) { this.name = name; }
		public void SetColor(string property, Color color) { colors[property] = color; }
		public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : new Color(1, 1, 1, 1);
		public void SetTextureOffset(string property, Vector2 offset) { offsets[property] = offset; }
		public Vector2 GetTextureOffset(string property) => offsets.TryGetValue(property, out Vector2 v) ? v : Vector2.zero;
	}

	public class Renderer : Component
	{
		Material[] list = { new Material("Default") };
		/// <summary>
		/// The getter hands back the stored material itself, unlike Unity, where renderer.material
		/// makes a copy for this renderer on first access.
		/// </summary>
		public Material material { get { return list[0]; } set { list = (Material[])list.Clone(); list[0] = value; } }
		public Material[] materials { get { return (Material[])list.Clone(); } set { list = (Material[])value.Clone(); } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class AnimationState
	{
		public string name;
		public float length = 1;
	}

	// every clip is a blank placeholder of one second
	public class Animation : Behaviour
	{
		Dictionary<string, float> playing = new Dictionary<string, float>();
		/// <summary>
		/// This stub builds a fresh state of length 1 for any name, unlike Unity, which gives null
		/// for a clip the component lacks.
		/// </summary>
		public AnimationState this[string clip] => new AnimationState { name = clip };
		public void Play() { Play("default"); }
		public void Play(string clip) { playing.Clear(); playing[clip] = Time.time; }
		public void Stop() { playing.Clear(); }
		public bool IsPlaying(string clip) => playing.TryGetValue(clip, out float t) && Time.time - t < 1;
		internal override void Copied() { playing = new Dictionary<string, float>(); }
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Behaviour
	{
		public void Play() { }
		public void Stop() { }
		/// <summary>
		/// Only logs the clip name, unlike Unity, which plays the clip through a temporary source
		/// at that position.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { Debug.Log("sound: " + clip.name); }
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public class GUIStyle
	{
		public string name = "";
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		float Tan => Mathf.Sin(fieldOfView * Mathf.Deg2Rad / 2) / Mathf.Cos(fieldOfView * Mathf.Deg2Rad / 2);
		float Aspect => 1f * Screen.width / Screen.height;

		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 dir = new Vector3((p.x / Screen.width * 2 - 1) * Tan * Aspect, (p.y / Screen.height * 2 - 1) * Tan, 1);
			return new Ray(transform.position, transform.rotation * dir);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3((l.x / (l.z * Tan * Aspect) + 1) / 2 * Screen.width, (l.y / (l.z * Tan) + 1) / 2 * Screen.height, l.z);
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic, useGravity = true;
		public float drag;
		internal Vector3 force;
		internal HashSet<Collider> touching = new HashSet<Collider>();
		public void AddForce(Vector3 f) { force += f; }
		internal override void Copied() { touching = new HashSet<Collider>(); }
	}

	// every collider is a box in world space: the transform's position and rotation, size times scale
	public class Collider : Component
	{
		public bool isTrigger;
		internal virtual Vector3 Center => Vector3.zero;
		internal virtual Vector3 Size => Vector3.one;
		internal Vector3 WorldCenter => transform.TransformPoint(Center);
		internal Vector3 HalfSize { get { Vector3 s = Vector3.Scale(Size, transform.lossyScale) / 2; return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); } }
		public Bounds bounds
		{
			get
			{
				Quaternion r = transform.rotation;
				Vector3 h = HalfSize, e = Vector3.zero;
				foreach (Vector3 axis in new[] { r * new Vector3(h.x, 0, 0), r * new Vector3(0, h.y, 0), r * new Vector3(0, 0, h.z) })
					e += new Vector3(Mathf.Abs(axis.x), Mathf.Abs(axis.y), Mathf.Abs(axis.z));
				// Only extents are set, unlike Unity, whose collider bounds are also centred on
				// the collider in world space.
				return new Bounds { extents = e };
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override Vector3 Center => center;
		internal override Vector3 Size => size;
	}

	public class CharacterController : Collider
	{
		public void Move(Vector3 motion) { Physics.Move(this, motion); }
	}
}
