// Stand-in for the Unity engine (UnityEngine): the built-in components (renderers, colliders, audio source, particles, legacy animation, GUI texture). Nothing is drawn, simulated or heard: they hold their state.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		Material m_Material;

		public Material material
		{
			get { if (m_Material == null) m_Material = new Material((Shader)null); return m_Material; }
			set { m_Material = value; }
		}
	}

	public class SkinnedMeshRenderer : Renderer { }

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;

		/// <summary>
		/// Plays nothing in this stub; Unity starts the clip playing.
		/// </summary>
		public void Play() { }
	}

	// Emits nothing without a renderer, so its particle count stays 0.
	public class ParticleSystem : Component
	{
		public float emissionRate = 10f;

		public int particleCount { get { return 0; } }

		public void Clear() { }
	}

	// Its clip is there from the start (a legacy Animation lists one in Unity; the data has no clips of its own).
	public class Animation : Behaviour
	{
		public AnimationClip clip = new AnimationClip();
	}

	public class GUITexture : Behaviour
	{
		public Rect pixelInset;
		public Texture texture;
	}
}
