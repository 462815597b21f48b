// Stand-in for Unity's assets and components (Resources, prefabs, textures, audio, cameras, renderers, effects, physics): plain holders of what the game calls; nothing is rendered or simulated.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, null); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            var dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(AssetName(f), Path.GetFileName(path), StringComparison.OrdinalIgnoreCase)) : null;
            if (file != null)
            {
                var asset = LoadFile(file, systemTypeInstance);
                if (asset != null) return asset;
            }
            // A path with no matching file, or with a file of another type than asked, gives a
            // cached blank object of the asked type (a GameObject when none is asked) named after
            // the path, unlike Unity, which returns null.
            return Placeholder(path, systemTypeInstance ?? typeof(GameObject));
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, null); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).Select(f => LoadFile(f, systemTypeInstance)).Where(a => a != null).ToArray();
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, null); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The asset is already set when this returns, and isDone turns true at the start of
            // the next frame.
            var request = new ResourceRequest { asset = Load(path, type) };
            EngineHost.pendingLoads.Add(request);
            return request;
        }

        static string AssetName(string file)
        {
            var name = Path.GetFileName(file);
            return name.EndsWith(".prefab.json") ? name.Substring(0, name.Length - 12) : Path.GetFileNameWithoutExtension(name);
        }

        static Type TypeOf(string file)
        {
            if (file.EndsWith(".prefab.json")) return typeof(GameObject);
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".xml": case ".txt": case ".json": return typeof(TextAsset);
                case ".png": case ".jpg": case ".psd": return typeof(Texture2D);
                case ".wav": case ".ogg": case ".mp3": return typeof(AudioClip);
                case ".mat": return typeof(Material);
                case ".guiskin": return typeof(GUISkin);
                case ".ttf": return typeof(Font);
                default: return null;
            }
        }

        static Object LoadFile(string file, Type asked)
        {
            var type = TypeOf(file) ?? asked ?? typeof(GameObject);
            if (asked != null && !asked.IsAssignableFrom(type)) return null;
            if (cache.TryGetValue(file, out var cached)) return cached;
            Object asset;
            if (type == typeof(GameObject))
                asset = file.EndsWith(".prefab.json") ? Prefab(JsonDocument.Parse(File.ReadAllText(file)).RootElement, null) : Placeholder(file, type);
            else if (type == typeof(TextAsset)) asset = new TextAsset { text = File.ReadAllText(file) };
            else asset = Blank(type);
            asset.name = AssetName(file);
            return cache[file] = asset;
        }

        static Object Placeholder(string path, Type type)
        {
            var key = "?" + type.Name + ":" + path.ToLowerInvariant();
            if (cache.TryGetValue(key, out var cached)) return cached;
            var asset = Blank(type);
            asset.name = Path.GetFileName(path);
            return cache[key] = asset;
        }

        static Object Blank(Type type)
        {
            if (type == typeof(Texture)) type = typeof(Texture2D);
            if (type != typeof(GameObject)) return (Object)Activator.CreateInstance(type);
            EngineHost.buildingAsset = true;
            try { return new GameObject(); } finally { EngineHost.buildingAsset = false; }
        }

        // A prefab file: { name, active, layer, tag, position, rotation, scale, components: [{ type, fields }], children }.
        static GameObject Prefab(JsonElement e, Transform parent)
        {
            GameObject go;
            EngineHost.buildingAsset = true;
            try { go = new GameObject(Str(e, "name") ?? "GameObject"); } finally { EngineHost.buildingAsset = false; }
            go.transform.SetParentRaw(parent);
            if (e.TryGetProperty("active", out var active)) go.activeSelfValue = active.GetBoolean();
            if (e.TryGetProperty("layer", out var layer)) go.layer = layer.GetInt32();
            go.tag = Str(e, "tag") ?? go.tag;
            if (e.TryGetProperty("position", out var p)) go.transform.localPosition = (Vector3)Convert(p, typeof(Vector3));
            if (e.TryGetProperty("rotation", out var r)) go.transform.localRotation = Quaternion.Euler((Vector3)Convert(r, typeof(Vector3)));
            if (e.TryGetProperty("scale", out var s)) go.transform.localScale = (Vector3)Convert(s, typeof(Vector3));
            if (e.TryGetProperty("components", out var components))
                foreach (var c in components.EnumerateArray())
                {
                    var type = EngineHost.FindType(Str(c, "type"));
                    if (type == null) throw new InvalidDataException("Unknown component type " + Str(c, "type"));
                    var component = go.AddComponent(type);
                    if (!c.TryGetProperty("fields", out var fields)) continue;
                    foreach (var f in fields.EnumerateObject())
                    {
                        var field = type.GetField(f.Name, BindingFlags.Instance | BindingFlags.Public);
                        var prop = field == null ? type.GetProperty(f.Name, BindingFlags.Instance | BindingFlags.Public) : null;
                        if (field == null && prop == null) throw new InvalidDataException("No field " + f.Name + " on " + type.Name);
                        var value = Convert(f.Value, field != null ? field.FieldType : prop.PropertyType);
                        if (field != null) field.SetValue(component, value); else prop.SetValue(component, value);
                    }
                }
            if (e.TryGetProperty("children", out var children))
                foreach (var child in children.EnumerateArray()) Prefab(child, go.transform);
            return go;
        }

        static string Str(JsonElement e, string key) { return e.TryGetProperty(key, out var v) ? v.GetString() : null; }

        static object Convert(JsonElement v, Type type)
        {
            if (type == typeof(Vector3) || type == typeof(Vector2) || type == typeof(Color))
            {
                var n = v.EnumerateArray().Select(x => x.GetSingle()).ToArray();
                if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
                if (type == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1);
                return new Vector3(n[0], n[1], n[2]);
            }
            if (type.IsArray)
            {
                var items = v.EnumerateArray().Select(x => Convert(x, type.GetElementType())).ToArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }
            if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt32());
            if (typeof(Object).IsAssignableFrom(type)) return Load(v.GetString(), type);
            if (type == typeof(string)) return v.GetString();
            if (type == typeof(bool)) return v.GetBoolean();
            return System.Convert.ChangeType(v.GetDouble(), type);
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class TextAsset : Object { public string text { get; internal set; } }
    public class Font : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture
    {
        public Texture2D() { }
        /// <summary>
        /// The size is ignored, and SetPixel and Apply keep nothing, unlike Unity, where the
        /// texture holds the pixels it is given.
        /// </summary>
        public Texture2D(int width, int height) { }
        public void SetPixel(int x, int y, Color color) { }
        public void Apply() { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Color color = Color.white;
        public Vector2 mainTextureScale = Vector2.one;
        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
        /// <summary>
        /// The offset is ignored, unlike Unity, which sets it on the material.
        /// </summary>
        public void SetTextureOffset(string propertyName, Vector2 offset) { }
    }

    public static class RenderSettings { public static Material skybox { get; set; } }

    public class AudioClip : Object { public float length { get; internal set; } }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public AudioClip clip;
        public bool loop, playOnAwake = true, mute;
        float playingUntil = -1;
        /// <summary>
        /// Playing is judged from the clip's length on the real-time clock, not from any sound: a
        /// clip from Resources has length 0, so after Play without loop isPlaying is already false,
        /// unlike Unity.
        /// </summary>
        public bool isPlaying { get { return playingUntil >= 0 && (loop || Time.realtimeSinceStartup < playingUntil); } }
        public int oneShots { get; private set; }
        public void Play() { playingUntil = clip == null ? -1 : Time.realtimeSinceStartup + clip.length; }
        public void Stop() { playingUntil = -1; }
        /// <summary>
        /// Only counts the call in oneShots and plays nothing, unlike Unity, which plays the clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { oneShots++; }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public Rect rect = new Rect(0, 0, 1, 1);

        public static Camera main
        {
            get { return EngineHost.sceneObjects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
        }

        // Perspective projection: x from the left, y from the bottom, z the depth along the view.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            // The camera's rect is ignored and the whole 1280 by 720 screen is used, unlike Unity,
            // which maps into the camera's viewport rect.
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), w = Screen.width, h = Screen.height;
            return new Vector3(w / 2 + p.x / (p.z * t * w / h) * w / 2, h / 2 + p.y / (p.z * t) * h / 2, p.z);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material materialValue;
        /// <summary>
        /// The first read makes a new blank Material, not a copy of a shared material as in Unity.
        /// </summary>
        public Material material { get { return materialValue ?? (materialValue = new Material()); } set { materialValue = value; } }
        public Material[] materials { get { return new[] { material }; } }
    }
    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { public float startWidth = 1, endWidth = 1; }
    public class ParticleSystem : Component { public bool loop = true; public Color startColor = Color.white; }
    public class LensFlare : Behaviour { public float brightness = 1; public Color color = Color.white; }
    public class Collider : Component { }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public Transform transform;
    }

    // No physics engine here: nothing is ever hit.
    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            return false;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class WWW
    {
        public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }
    }
}
