// Stand-in for the Unity engine's value types, assets, components and attributes that the game's
// scripts use. Nothing is drawn: a renderer is out of reach, so these only hold their values. Sounds
// are printed while the listener is not muted.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);

        public override string ToString() => FormattableString.Invariant($"({x:0.##}, {y:0.##}, {z:0.##})");
    }

    public struct Quaternion
    {
        /// <summary>
        /// With no fields this holds no rotation at all, while Unity's identity is the quaternion
        /// (0, 0, 0, 1).
        /// </summary>
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Bounds
    {
        public Vector3 center, size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;

        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);

        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);

        public static float Floor(float f) => (float)Math.Floor(f);
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
        public int order;
    }

    public class Mesh : Object
    {
        public Bounds bounds;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        internal Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : new Color(1, 1, 1, 1);

        internal void SetColor(string name, Color value) => colors[name] = value;
    }

    public static class RenderSettings
    {
        public static Color fogColor;
    }

    public class Camera : Behaviour
    {
    }

    public class AudioClip : Object
    {
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public float pitch = 1f;

        /// <summary>
        /// This prints the object's name instead of playing a clip; volume and pitch have no effect
        /// here, unlike Unity.
        /// </summary>
        public void Play() => Sound(name);

        public void PlayOneShot(AudioClip clip) => Sound(clip.name);

        private static void Sound(string what)
        {
            if (AudioListener.volume > 0)
            {
                Console.WriteLine("[sound] " + what);
            }
        }
    }

    public class ParticleSystem : Component
    {
        private bool emitting;

        public bool isPlaying { get; private set; }

        public EmissionModule emission => new EmissionModule(this);

        public void Play()
        {
            // isPlaying stays true from now on here, while Unity sets it back to false once the
            // system has finished.
            isPlaying = emitting = true;
            Console.WriteLine($"[particles] {gameObject.name} plays at {transform.position}");
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get => system.emitting;
                set => system.emitting = value;
            }
        }
    }

    /// <summary>Each physics step: gravity and drag on the body, then it moves. No collisions.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public float drag;

        internal void Step(float dt)
        {
            if (useGravity)
            {
                velocity += new Vector3(0, -9.81f, 0) * dt;
            }
            velocity *= Math.Max(0f, 1f - drag * dt);
            transform.position += velocity * dt;
        }
    }

    /// <summary>The Android runtime's objects: the activity answers getComponentName, which answers getClassName.</summary>
    public class AndroidJavaObject : IDisposable
    {
        private readonly string className;
        private readonly object[] args;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            this.args = args;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "getComponentName":
                    return (T)(object)new AndroidJavaObject("android.content.ComponentName", className);
                case "getClassName":
                    return (T)this.args[0];
                default:
                    throw new NotSupportedException(className + "." + methodName + ": no Android runtime here");
            }
        }

        /// <summary>Frees the Java reference; here there is none to free.</summary>
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }

        public T CallStatic<T>(string methodName, params object[] args) => Call<T>(methodName, args);
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    public class Slider : Behaviour
    {
        public float value;
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1f;
        public Color color = new Color(1, 1, 1, 1);
    }
}
