// Stand-in for the Unity engine: cameras, renderers, materials, textures, particles, audio and
// animation. Nothing is drawn or heard; these types only hold their state.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>
		/// Any Camera in the scene is returned; Unity's Camera.main returns only an enabled camera
		/// tagged MainCamera.
		/// </summary>
		public static Camera main { get { return FindObjectOfType<Camera>(); } }
		public static Camera current { get { return main; } }
		public float fieldOfView = 60;
		public float orthographicSize = 5;
		public bool orthographic;
		public float nearClipPlane = 0.3f, farClipPlane = 1000;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor;
		public Rect rect = new Rect(0, 0, 1, 1);
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		/// <summary>Orthographic mapping: the camera's size spans the screen height.</summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			// The orthographic flag and fieldOfView are not read, so a perspective camera is
			// mapped as if orthographic; Unity projects such a camera in perspective.
			Vector3 local = transform.InverseTransformPoint(p);
			float unit = Screen.height / (2 * orthographicSize);
			return new Vector3(local.x * unit + Screen.width / 2f, local.y * unit + Screen.height / 2f, local.z * transform.lossyScale.z);
		}
		/// <summary>z is the distance in front of the camera in world units, as in Unity.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float unit = Screen.height / (2 * orthographicSize);
			return transform.TransformPoint(new Vector3((p.x - Screen.width / 2f) / unit, (p.y - Screen.height / 2f) / unit, p.z / transform.lossyScale.z));
		}
		public Vector3 WorldToViewportPoint(Vector3 p) { Vector3 s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z)); }
		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z); }
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(p), transform.forward); }
		public void Render() { }
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8, RGB24, RGBA32, ARGB32 }

	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }
		public Texture2D(int w, int h, TextureFormat f, bool mipmap) : this(w, h) { }
		public Color GetPixel(int x, int y) { return pixels[y * width + x]; }
		public void SetPixel(int x, int y, Color c) { pixels[y * width + x] = c; }
		public void Apply() { }
		/// <summary>
		/// Any non-empty data returns true without being decoded, so width, height and pixels stay
		/// as they were; Unity decodes PNG or JPG data and resizes the texture to the image.
		/// </summary>
		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
		/// <summary>
		/// Always an empty array; Unity returns the pixels encoded as PNG.
		/// </summary>
		public byte[] EncodeToPNG() { return new byte[0]; }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; set; }
		public Rect rect { get; set; }
		public static Sprite Create(Texture2D t, Rect r, Vector2 pivot) { return new Sprite { texture = t, rect = r }; }
	}

	public class Material : Object
	{
		public Material() { }
		public Material(Material m) { if (m != null) { color = m.color; mainTexture = m.mainTexture; shader = m.shader; } }
		public Material(Shader s) { shader = s; }
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public Vector2 mainTextureOffset { get; set; }
		public Vector2 mainTextureScale { get; set; } = Vector2.one;
		public int renderQueue { get; set; }
		/// <summary>
		/// Only the "_Color" name is stored, GetColor returns that color for any name, and SetFloat
		/// keeps nothing; a Unity material keeps a value for each property name.
		/// </summary>
		public void SetColor(string n, Color c) { if (n == "_Color") color = c; }
		public Color GetColor(string n) { return color; }
		public void SetFloat(string n, float v) { }
		public void SetTexture(string n, Texture t) { mainTexture = t; }
		public void SetTextureOffset(string n, Vector2 o) { mainTextureOffset = o; }
		public void SetTextureScale(string n, Vector2 s) { mainTextureScale = s; }
	}

	public class Renderer : Component
	{
		Material mat;
		public bool enabled { get; set; } = true;
		/// <summary>
		/// material and sharedMaterial are one object here, so a change through either reaches
		/// every user of it; Unity's material getter hands each renderer its own copy of the shared
		/// material.
		/// </summary>
		public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
		public Material sharedMaterial { get { return material; } set { material = value; } }
		/// <summary>
		/// Only one material is held, so setting an array keeps its first entry and drops the rest;
		/// Unity keeps one material per submesh.
		/// </summary>
		public Material[] materials { get { return new[] { material }; } set { if (value.Length > 0) material = value[0]; } }
		public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; }
		/// <summary>
		/// Visible whenever enabled; in Unity, isVisible is true only while some camera sees the
		/// renderer.
		/// </summary>
		public bool isVisible { get { return enabled; } }
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class TrailRenderer : Renderer { public float time { get; set; } }
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}
	public class LineRenderer : Renderer
	{
		public Vector3[] Positions = new Vector3[2];
		public bool useWorldSpace { get; set; } = true;
		public void SetVertexCount(int n) { Array.Resize(ref Positions, n); }
		public int positionCount { get { return Positions.Length; } set { SetVertexCount(value); } }
		public void SetPosition(int i, Vector3 p) { Positions[i] = p; }
		public void SetWidth(float a, float b) { }
		public void SetColors(Color a, Color b) { }
	}
	public class Mesh : Object { public Vector3[] vertices { get; set; } public Bounds bounds { get; set; } }
	public class MeshFilter : Component { public Mesh mesh { get; set; } = new Mesh(); public Mesh sharedMesh { get { return mesh; } set { mesh = value; } } }

	public class ParticleSystem : Component
	{
		public struct Particle { public Vector3 position { get; set; } public float lifetime { get; set; } }
		public bool isPlaying { get; private set; }
		public bool isStopped { get { return !isPlaying; } }
		public bool playOnAwake { get; set; } = true;
		public bool loop { get; set; }
		public int maxParticles { get; set; } = 1000;
		public float duration { get; set; } = 1;
		public float startLifetime { get; set; } = 1;
		public float startSize { get; set; } = 1;
		public float startSpeed { get; set; } = 1;
		public Color startColor { get; set; } = Color.white;
		public float emissionRate { get; set; }
		public bool enableEmission { get; set; } = true;
		/// <summary>
		/// Always 0, as no particles are emitted, even after Play or Emit; Unity counts the live
		/// particles.
		/// </summary>
		public int particleCount { get { return 0; } }
		public float time { get; set; }
		public new Renderer renderer { get { return GetComponent<Renderer>() ?? gameObject.AddComponent<ParticleSystemRenderer>(); } }
		public void Play() { isPlaying = true; }
		public void Play(bool withChildren) { Play(); }
		public void Stop() { isPlaying = false; }
		public void Stop(bool withChildren) { Stop(); }
		public void Pause() { isPlaying = false; }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Emit(int count) { }
		public bool IsAlive() { return isPlaying; }
		public bool IsAlive(bool withChildren) { return isPlaying; }
		public void Simulate(float t) { }
		public void Simulate(float t, bool withChildren) { }
		public uint randomSeed { get; set; }
		public int GetParticles(Particle[] particles) { return 0; }
		public void SetParticles(Particle[] particles, int count) { }
	}
	public class ParticleSystemRenderer : Renderer { }

	public class AudioClip : Object
	{
		public float length { get; set; }
		public static AudioClip Create(string name, int samples, int channels, int frequency, bool stream) { return new AudioClip { name = name, length = (float)samples / frequency }; }
	}
	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1;
		public static bool pause { get; set; }
	}
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public float pitch { get; set; } = 1;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool isPlaying { get; private set; }
		public float time { get; set; }
		/// <summary>
		/// isPlaying stays true until Stop or Pause, as a clip never ends here; Unity clears it
		/// when a clip that is not looping finishes.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Play(ulong delay) { Play(); }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float v) { }
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
	public class AnimationClip : Object { public float length { get; set; } }
	public class AnimationState { public float speed { get; set; } = 1; public float time { get; set; } public float length { get; set; } public WrapMode wrapMode { get; set; } }
	public class Animation : Behaviour
	{
		public AnimationClip clip { get; set; }
		public bool isPlaying { get; private set; }
		public WrapMode wrapMode { get; set; }
		/// <summary>
		/// A new state is made on every access, so changes to speed or time are not kept; Unity
		/// returns the stored state of the named clip.
		/// </summary>
		public AnimationState this[string name] { get { return new AnimationState(); } }
		public bool Play() { isPlaying = true; return true; }
		public bool Play(string name) { isPlaying = true; return true; }
		public void Stop() { isPlaying = false; }
		public void Stop(string name) { isPlaying = false; }
		public bool IsPlaying(string name) { return isPlaying; }
		public void CrossFade(string name) { isPlaying = true; }
	}
	public class Animator : Behaviour
	{
		public float speed { get; set; } = 1;
		public void SetTrigger(string n) { }
		public void SetBool(string n, bool v) { }
		public void SetInteger(string n, int v) { }
		public void SetFloat(string n, float v) { }
		public void Play(string n) { }
	}

	public class GUIStyle { public static GUIStyle none { get { return new GUIStyle(); } } public GUIStyleState normal = new GUIStyleState(); }
	public class GUIStyleState { public Texture2D background; }
	public class GUIContent { public static readonly GUIContent none = new GUIContent(""); public GUIContent(string t) { } }
	public static class GUI
	{
		public static Color color { get; set; }
		public static void Box(Rect r, string text) { }
		public static void Box(Rect r, string text, GUIStyle s) { }
		public static void Box(Rect r, GUIContent content, GUIStyle s) { }
		public static void Label(Rect r, string text) { }
		public static void Label(Rect r, string text, GUIStyle s) { }
		/// <summary>
		/// Always false, as there is no input here; Unity returns true in the frame the button is
		/// clicked.
		/// </summary>
		public static bool Button(Rect r, string text) { return false; }
		public static void DrawTexture(Rect r, Texture t) { }
	}
	public static class GUILayout
	{
		public static bool Button(string text) { return false; }
		public static float HorizontalSlider(float value, float min, float max) { return value; }
	}
	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawWireCube(Vector3 c, Vector3 s) { }
		public static void DrawSphere(Vector3 c, float r) { }
	}
}
