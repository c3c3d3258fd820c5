// Stand-in of the Unity engine: camera, audio, physics bodies, sprites and assets, only the members that
// src/ calls (and the few that the tests read). Nothing is drawn or heard: these hold the values they
// are given; the runner moves each Rigidbody2D by its velocity.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox, SolidColor, Depth, Nothing }
    public enum RigidbodyInterpolation2D { None, Interpolate, Extrapolate }
    public enum TextureFormat { RGBA32 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public class Camera : Behaviour
    {
        /// <summary>
        /// This stub checks only that the camera is live and tagged. It ignores enabled and active
        /// state, unlike Unity, whose Camera.main only considers enabled cameras.
        /// </summary>
        public static Camera main => all.OfType<Camera>().FirstOrDefault(c => c.Live && c.gameObject.tag == "MainCamera");
        public bool orthographic;
        public float orthographicSize = 5f;
        public CameraClearFlags clearFlags;
        public Color backgroundColor;
        public float aspect = 16f / 9f;
    }

    public class AudioListener : Behaviour { }

    public class AudioClip : Object
    {
        float[] data;
        /// <summary>
        /// Counts every value across all channels, so it equals lengthSamples only for a mono clip.
        /// Unity's samples is the length per channel.
        /// </summary>
        public int samples => data.Length;
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, data = new float[lengthSamples * channels], channels = channels, frequency = frequency };
        public void SetData(float[] d, int offsetSamples) => Array.Copy(d, 0, data, offsetSamples, Math.Min(d.Length, data.Length - offsetSamples));
        public void GetData(float[] d, int offsetSamples) => Array.Copy(data, offsetSamples, d, 0, Math.Min(d.Length, data.Length - offsetSamples));
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, playOnAwake = true, isPlaying;
        public float volume = 1f;
        public AudioClip lastPlayed;   // what a test reads: there is no audio output
        public void Play() { isPlaying = true; lastPlayed = clip; }
        public void PlayOneShot(AudioClip c, float volumeScale = 1f) { lastPlayed = c; }
    }

    public class Rigidbody2D : Component
    {
        public float gravityScale = 1f;
        public bool freezeRotation;
        public RigidbodyInterpolation2D interpolation;
        public Vector2 linearVelocity;
    }

    public class CircleCollider2D : Component { public float radius = 0.5f; }
    public class BoxCollider2D : Component { public Vector2 size = Vector2.one; }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public int sortingOrder;
        public Material sharedMaterial;
        public bool flipX, flipY, enabled = true;
        public Color color = Color.white;
    }

    public class Texture2D : Object
    {
        public readonly int width, height;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; }
        /// <summary>
        /// The colours are dropped in this stub, so a texture keeps only its size and settings.
        /// Unity stores the pixels.
        /// </summary>
        public void SetPixels32(Color32[] colors) { }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// Pivot and pixelsPerUnit are ignored here, unlike Unity, which keeps both on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture, rect = rect };
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
    }

    public class Font : Object { }

    public static class Resources
    {
        public static T GetBuiltinResource<T>(string path) where T : Object, new() => new T { name = path };
    }

    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename) => Runner.Print("screenshot: " + filename);
    }

    public class Canvas : Behaviour { public RenderMode renderMode; }
}
