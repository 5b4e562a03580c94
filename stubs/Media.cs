// Stand-in for the Unity engine: what draws and plays, as state only (nothing is drawn or heard).
// Particles are points that fly and collide; a sound plays for its clip's length; the camera is a
// pinhole projection onto the fixed screen.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        // A particle collides as a sphere of half its start size, 1 as in the engine.
        [SerializeField] internal float speed = 5, lifetime = 5, length = 5, rate = 10, size = 1;
        [SerializeField] internal bool looping = true;
        public bool playOnAwake = true;
        readonly List<(Vector3 position, Vector3 velocity, float age)> particles = new List<(Vector3, Vector3, float)>();
        bool playing, wasActive;
        float elapsed, toEmit;

        public MainModule main => new MainModule { system = this };
        public EmissionModule emission => new EmissionModule { system = this };
        public bool isPlaying => playing;

        /// <summary>
        /// Play after Pause restarts the elapsed time from zero, because Pause clears the same flag
        /// as Stop; the engine resumes a paused system from where it stopped.
        /// </summary>
        public void Play()
        {
            if (!playing)
            {
                playing = true;
                elapsed = 0;
            }
        }

        public void Stop() => playing = false;
        /// <summary>
        /// Unlike the engine's Pause, which freezes existing particles, this only stops emission,
        /// and Simulate keeps moving and ageing the particles already alive.
        /// </summary>
        public void Pause() => playing = false;
        public void Clear() => particles.Clear();

        public void Emit(int count)
        {
            for (int i = 0; i < count; i++)
            {
                particles.Add((transform.position, transform.forward * speed, 0));
            }
        }

        internal void Simulate(float step)
        {
            if (!gameObject.activeInHierarchy)
            {
                wasActive = playing = false;
                particles.Clear();
                return;
            }
            if (!wasActive && playOnAwake)
            {
                Play();
            }
            wasActive = true;
            if (playing)
            {
                elapsed += step;
                playing = looping || elapsed < length;
                toEmit += rate * step;
                Emit((int)toEmit);
                toEmit -= (int)toEmit;
            }
            var targets = gameObject.components.OfType<MonoBehaviour>().Any(b => Engine.Method(b.GetType(), "OnParticleCollision") != null)
                ? Physics.Active<Collider>().Where(c => c.enabled && !c.isTrigger && c.transform.root != transform.root).ToArray()
                : new Collider[0];
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                var (position, velocity, age) = particles[i];
                var next = position + velocity * step;
                var hit = targets.FirstOrDefault(c => c.Distance(next) < size / 2 || (c.Raycast(position, velocity.normalized, out var d) && d <= (next - position).magnitude));
                if (age + step >= lifetime || hit != null)
                {
                    particles.RemoveAt(i);
                    if (hit != null)
                    {
                        gameObject.SendMessage("OnParticleCollision", hit.gameObject);
                    }
                }
                else
                {
                    particles[i] = (next, velocity, age + step);
                }
            }
        }

        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant) { this.constant = constant; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MainModule
        {
            internal ParticleSystem system;

            public MinMaxCurve startSpeed { get => system.speed; set => system.speed = value.constant; }
            public MinMaxCurve startLifetime { get => system.lifetime; set => system.lifetime = value.constant; }
            public float duration { get => system.length; set => system.length = value; }
            public bool loop { get => system.looping; set => system.looping = value; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem system;

            public MinMaxCurve rateOverTime { get => system.rate; set => system.rate = value.constant; }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    // Plays for the clip's length in unscaled time.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1, spatialBlend;
        float until;

        public bool isPlaying => Time.unscaledTime < until;

        /// <summary>
        /// Pitch is ignored, so playback always lasts the clip's length; in the engine a higher
        /// pitch shortens the time the clip plays.
        /// </summary>
        public void Play() => until = clip ? Time.unscaledTime + clip.length : 0;
        public void Stop() => until = 0;
        public void Pause() => until = 0;

        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot)
            {
                until = Math.Max(until, Time.unscaledTime + oneShot.length);
            }
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }

        /// <summary>
        /// Only "_Color" is stored and other property names are dropped without effect, whereas an
        /// engine material keeps a value for any property its shader declares.
        /// </summary>
        public void SetColor(string propertyName, Color value)
        {
            if (propertyName == "_Color")
            {
                color = value;
            }
        }
    }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        [SerializeField] Material m_Material;
        bool ownMaterial;
        public bool enabled = true;
        public int sortingOrder;

        public Material sharedMaterial { get => m_Material; set => m_Material = value; }

        // The first read gives this renderer its own copy, as in the engine.
        public Material material
        {
            get
            {
                if (!ownMaterial && m_Material)
                {
                    m_Material = new Material(m_Material);
                }
                ownMaterial = true;
                return m_Material;
            }
            set
            {
                m_Material = value;
                ownMaterial = true;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public bool emitting = true;
        public float startWidth = 1;
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        /// <summary>
        /// The engine picks the enabled camera tagged "MainCamera"; this stub takes the first
        /// enabled camera found, with no tag involved.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);

        // z is the depth in front of the camera; a point behind it has a negative z.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float focal = Screen.height / 2f / MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float depth = Math.Abs(p.z) < 1e-6f ? 1e-6f : p.z;
            return new Vector3(Screen.width / 2f + p.x * focal / depth, Screen.height / 2f + p.y * focal / depth, p.z);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        /// <summary>
        /// Any name is accepted and stored, and the result is always true; the engine returns false
        /// when the mixer exposes no parameter by that name.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        /// <summary>
        /// A name reads back only after SetFloat stored it here, so a parameter never set reports
        /// false.
        /// </summary>
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
