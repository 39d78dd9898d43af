// Stand-in for the engine (no rendering, physics or assets): textures, materials, camera, colliders, audio and particles keep their settings only.
using System;

namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear, Trilinear }

	public class Texture : Object
	{
		public FilterMode filterMode = FilterMode.Bilinear;
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		readonly Color[] pixels;
		public Texture2D() : this(1, 1) { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
		public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
		// Nothing to upload: there is no graphics card.
		public void Apply() { }
	}

	public class Material : Object
	{
		public Texture mainTexture = new Texture2D();
		public Color color = Color.white;
	}

	// The main camera is the first active camera, made on first use when the scene has none.
	public class Camera : Behaviour
	{
		public float orthographicSize = 1;
		public static Camera main => FindObjectOfType<Camera>() ?? new GameObject("Main Camera").AddComponent<Camera>();
		public static Camera mainCamera => main;
		// Orthographic: the screen's height spans 2 * orthographicSize world units around the camera.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float k = 2 * orthographicSize / Screen.height;
			return transform.position + new Vector3((p.x - Screen.width / 2f) * k, (p.y - Screen.height / 2f) * k, p.z);
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
	}

	// Clips are named, not loaded; playing prints the clip's name.
	public class AudioSource : Behaviour
	{
		public string clipName;
		public float volume = 1, pitch = 1;
		public bool loop;
		public void Play() => Console.WriteLine("Audio: " + clipName);
		public void Stop() { }
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission { get; set; } = true;
	}
}
