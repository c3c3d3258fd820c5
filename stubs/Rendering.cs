// Stand-in of the Unity engine's render pipeline (UnityEngine.Rendering and URP's 2D lights and post
// effects), only the members that src/ calls. Nothing is rendered: these hold the values they are given.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class VolumeParameter<T>
    {
        public T value;
        public bool overrideState;
        public void Override(T x) { overrideState = true; value = x; }
    }

    public class VolumeComponent : ScriptableObject { }

    public class VolumeProfile : ScriptableObject
    {
        public readonly List<VolumeComponent> components = new List<VolumeComponent>();
        /// <summary>
        /// The overrides argument is ignored in this stub. In URP, passing true turns on
        /// overrideState for every parameter of the new component.
        /// </summary>
        public T Add<T>(bool overrides = false) where T : VolumeComponent, new() { var c = new T(); components.Add(c); return c; }
    }

    public class Volume : Behaviour
    {
        public bool isGlobal;
        public float priority;
        public VolumeProfile sharedProfile;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public enum AntialiasingMode { None, FastApproximateAntialiasing, SubpixelMorphologicalAntiAliasing }
    public enum FilmGrainLookup { Thin1, Thin2, Medium1, Medium2, Medium3, Medium4, Medium5, Medium6, Large01, Large02, Custom }
    public enum TonemappingMode { None, Neutral, ACES }

    public class Light2D : Behaviour
    {
        public enum LightType { Parametric, Freeform, Sprite, Point, Global }
        public LightType lightType = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f, pointLightOuterRadius = 1f, pointLightInnerRadius, falloffIntensity = 0.5f;
    }

    public class UniversalAdditionalCameraData : Behaviour
    {
        public bool renderPostProcessing;
        public AntialiasingMode antialiasing;
    }

    public static class CameraExtensions
    {
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera) =>
            camera.GetComponent<UniversalAdditionalCameraData>() ?? camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
    }

    public class Bloom : VolumeComponent
    {
        public readonly VolumeParameter<float> threshold = new VolumeParameter<float>(), intensity = new VolumeParameter<float>(), scatter = new VolumeParameter<float>();
        public readonly VolumeParameter<Color> tint = new VolumeParameter<Color>();
    }

    public class Vignette : VolumeComponent
    {
        public readonly VolumeParameter<float> intensity = new VolumeParameter<float>(), smoothness = new VolumeParameter<float>();
        public readonly VolumeParameter<Color> color = new VolumeParameter<Color>();
    }

    public class ColorAdjustments : VolumeComponent
    {
        public readonly VolumeParameter<float> postExposure = new VolumeParameter<float>(), contrast = new VolumeParameter<float>(), saturation = new VolumeParameter<float>();
        public readonly VolumeParameter<Color> colorFilter = new VolumeParameter<Color>();
    }

    public class WhiteBalance : VolumeComponent { public readonly VolumeParameter<float> temperature = new VolumeParameter<float>(); }

    public class FilmGrain : VolumeComponent
    {
        public readonly VolumeParameter<FilmGrainLookup> type = new VolumeParameter<FilmGrainLookup>();
        public readonly VolumeParameter<float> intensity = new VolumeParameter<float>(), response = new VolumeParameter<float>();
    }

    public class ChromaticAberration : VolumeComponent { public readonly VolumeParameter<float> intensity = new VolumeParameter<float>(); }

    public class Tonemapping : VolumeComponent { public readonly VolumeParameter<TonemappingMode> mode = new VolumeParameter<TonemappingMode>(); }
}
