// Stand-in for Unity's built-in components and assets (camera, light, renderers, materials, meshes, physics, particles, animation):
// plain holders of the values the code sets and reads; the camera's projection is real, nothing is rendered.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture { get; set; }
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public int cullingMask { get; set; } = -1;
		internal int renders;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Host.objects)
					if (go.tag == "MainCamera" && go.activeInHierarchy)
					{
						Camera c = go.GetComponent<Camera>();
						if (c != null && c.enabled) return c;
					}
				return null;
			}
		}

		public static Camera mainCamera { get { return main; } }
		public static Camera current { get { return null; } }

		/// <summary>
		/// Only counts calls in renders; Unity draws the camera's view.
		/// </summary>
		public void Render() { renders++; }

		Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Rect px = pixelRect;
			float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float x = local.x / (local.z * tan * (px.width / px.height));
			float y = local.y / (local.z * tan);
			return new Vector3(px.x + (x + 1f) * 0.5f * px.width, px.y + (y + 1f) * 0.5f * px.height, local.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Rect px = pixelRect;
			float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 local = new Vector3(((position.x - px.x) / px.width * 2f - 1f) * tan * (px.width / px.height), ((position.y - px.y) / px.height * 2f - 1f) * tan, 1f);
			Vector3 dir = Vector3.Normalize(transform.rotation * local);
			Ray ray = new Ray();
			ray.origin = transform.position + dir * nearClipPlane;
			ray.direction = dir;
			return ray;
		}
	}

	public enum LightShadows { None, Hard, Soft }

	public class Light : Behaviour
	{
		public LightShadows shadows { get; set; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		/// <summary>
		/// A zero-size box at the transform's position, not the collider's world extent as in
		/// Unity.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
	}

	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component
	{
		internal Vector3 force;
		public bool isKinematic { get; set; }
		public void AddForce(Vector3 force) { this.force = this.force + force; }
		/// <summary>
		/// The ForceMode is ignored and forces only add up in force; nothing moves, unlike Unity's
		/// physics.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode) { AddForce(force); }
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody { get; set; }
		public Vector3 anchor { get; set; }
	}

	public enum ConfigurableJointMotion { Locked, Limited, Free }

	public struct SoftJointLimit
	{
		public float limit { get; set; }
		public float spring { get; set; }
	}

	public class ConfigurableJoint : Joint
	{
		public ConfigurableJointMotion xMotion { get; set; }
		public ConfigurableJointMotion yMotion { get; set; }
		public ConfigurableJointMotion zMotion { get; set; }
		public SoftJointLimit linearLimit { get; set; }
	}

	public class Material : Object
	{
		internal readonly Dictionary<string, object> properties = new Dictionary<string, object>();

		public Color color { get { return properties.TryGetValue("_Color", out object c) ? (Color)c : Color.white; } set { properties["_Color"] = value; } }
		public Texture mainTexture { get { return properties.TryGetValue("_MainTex", out object t) ? (Texture)t : null; } set { properties["_MainTex"] = value; } }
		public int renderQueue { get; set; } = 2000;

		public bool HasProperty(string propertyName) { return properties.ContainsKey(propertyName); }
		public float GetFloat(string propertyName) { return properties.TryGetValue(propertyName, out object v) && v is float f ? f : 0f; }
		public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
		public void SetColor(string propertyName, Color color) { properties[propertyName] = color; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { properties[propertyName + "_ST_offset"] = offset; }
		public void SetTextureScale(string propertyName, Vector2 scale) { properties[propertyName + "_ST_scale"] = scale; }
	}

	public class Renderer : Component
	{
		Material _material;
		public bool enabled { get; set; } = true;
		public Material material { get { return _material ?? (_material = new Material { name = name }); } set { _material = value; } }
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		internal readonly Dictionary<int, Vector3> positions = new Dictionary<int, Vector3>();
		internal float startWidth, endWidth;
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
	}

	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }
		/// <summary>
		/// normals, uv, colors and triangles hand out the stored array itself, while Unity returns
		/// copies, as vertices does here.
		/// </summary>
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public int[] triangles { get; set; } = new int[0];
		public Bounds bounds { get; set; }
		public int vertexCount { get { return _vertices.Length; } }

		public void Clear()
		{
			_vertices = new Vector3[0];
			normals = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			triangles = new int[0];
		}

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Vector3 min = _vertices[0], max = _vertices[0];
			foreach (Vector3 v in _vertices)
			{
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
			Bounds b = new Bounds(Vector3.zero, Vector3.zero);
			b.SetMinMax(min, max);
			bounds = b;
		}

		/// <summary>
		/// Only vertices and triangles are combined, leaving out normals, uv and colors, which
		/// Unity merges too.
		/// </summary>
		public void CombineMeshes(CombineInstance[] combine)
		{
			List<Vector3> verts = new List<Vector3>();
			List<int> tris = new List<int>();
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null) continue;
				int offset = verts.Count;
				foreach (Vector3 v in ci.mesh._vertices) verts.Add(ci.transform.MultiplyPoint3x4(v));
				foreach (int t in ci.mesh.triangles) tris.Add(t + offset);
			}
			_vertices = verts.ToArray();
			triangles = tris.ToArray();
			RecalculateBounds();
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public class MeshFilter : Component
	{
		[SerializeField] Mesh _mesh;
		public Mesh sharedMesh { get { return _mesh; } set { _mesh = value; } }
		public Mesh mesh { get { return _mesh ?? (_mesh = new Mesh()); } set { _mesh = value; } }
	}

	public class AnimationClip : Object { }

	public class AnimationState : TrackedReference
	{
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float normalizedTime { get; set; }
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		internal bool playing;
		AnimationClip _clip;
		public AnimationClip clip { get { return _clip; } set { _clip = value; if (value != null) { AnimationState s = this[value.name]; } } }
		public bool playAutomatically { get; set; } = true;

		public AnimationState this[string name]
		{
			get
			{
				// Any name gets a new state here; Unity returns null for a clip the Animation does
				// not hold.
				if (!states.TryGetValue(name, out AnimationState s)) states[name] = s = new AnimationState();
				return s;
			}
		}

		public IEnumerator GetEnumerator() { return new List<AnimationState>(states.Values).GetEnumerator(); }
		/// <summary>
		/// Only sets playing, and no state's time advances, unlike Unity.
		/// </summary>
		public bool Play() { playing = true; return true; }
		public void Stop() { playing = false; }
	}

	public class ParticleSystem : Component
	{
		internal bool playing = true, paused;
		public float emissionRate { get; set; } = 10f;
		public float playbackSpeed { get; set; } = 1f;
		public void Play() { playing = true; paused = false; }
		public void Pause() { paused = true; }
		public void Stop() { playing = false; paused = false; }
	}

	public struct Particle
	{
		public Vector3 position { get; set; }
		public Vector3 velocity { get; set; }
		public Color color { get; set; }
		public float size { get; set; }
		public float rotation { get; set; }
		public float angularVelocity { get; set; }
		public float energy { get; set; }
		public float startEnergy { get; set; }
	}

	public class ParticleEmitter : Component
	{
		public Particle[] particles { get; set; } = new Particle[0];
		public bool emit { get; set; } = true;
		public float minEnergy { get; set; } = 3f;
		public float maxEnergy { get; set; } = 3f;
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector2 textureCoord { get; internal set; }
		public Vector3 normal { get; set; }
		public Vector3 point { get; set; }
		public int triangleIndex { get; internal set; }
	}

	// Placeholder art has no geometry: no ray hits anything.
	public sealed class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
	}

	public class GUIText : Behaviour
	{
		public string text { get; set; } = string.Empty;
	}
}
