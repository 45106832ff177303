// Stand-in for the Unity engine: textures (PNG/JPEG through StbImageSharp), sprites, the camera texture and asset bundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { DXT1 = 10 }

    public class Texture : Object
    {
        public virtual int width => 0;
        public virtual int height => 0;
    }

    /// <summary>Pixels in memory, row 0 at the bottom as in the engine.</summary>
    public class Texture2D : Texture
    {
        int w, h;
        Color32[] pixels;

        public Texture2D(int width, int height) { w = width; h = height; pixels = new Color32[width * height]; }
        /// <summary>
        /// The format and mipChain arguments are ignored here; Unity creates the texture in the
        /// requested format, with mipmaps if asked.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        public override int width => w;
        public override int height => h;

        /// <summary>Replaces size and pixels with the decoded PNG or JPEG; false when the bytes are not an image.</summary>
        public bool LoadImage(byte[] data)
        {
            Color32[] decoded = Decode(data, out int dw, out int dh);
            if (decoded == null) return false;
            w = dw; h = dh; pixels = decoded;
            return true;
        }

        internal static Color32[] Decode(byte[] data, out int width, out int height)
        {
            width = height = 0;
            if (data == null || data.Length == 0) return null;
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return null; }
            width = img.Width; height = img.Height;
            var result = new Color32[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int s = ((height - 1 - y) * width + x) * 4;
                    result[y * width + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
                }
            return result;
        }

        public byte[] EncodeToPNG()
        {
            var raw = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color32 c = pixels[y * w + x];
                    int d = ((h - 1 - y) * w + x) * 4;
                    raw[d] = c.r; raw[d + 1] = c.g; raw[d + 2] = c.b; raw[d + 3] = c.a;
                }
            using var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(raw, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// This stub ignores rect and pivot and keeps the whole texture; Unity uses them for the
        /// sprite's region and pivot point.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    /// <summary>A camera whose frames are the image file that the host names in SourceImagePath.</summary>
    public sealed class WebCamTexture : Texture
    {
        public static string SourceImagePath;
        /// <summary>
        /// This stub always lists one back camera; Unity lists the device's actual cameras.
        /// </summary>
        public static WebCamDevice[] devices => new[] { new WebCamDevice { name = "Back Camera", isFrontFacing = false } };

        string loadedPath;
        Color32[] frame;
        int w = 16, h = 16;

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) { }

        public float requestedFPS => 0;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Always 0 in this stub; Unity reports the rotation of the camera image on the device.
        /// </summary>
        public int videoRotationAngle => 0;
        public override int width => w;
        public override int height => h;
        public bool didUpdateThisFrame => isPlaying && Frame() != null;

        public void Play() { isPlaying = true; Frame(); }
        public void Stop() { isPlaying = false; }

        public Color32[] GetPixels32() => (Frame() ?? new Color32[w * h]).ToArray();

        /// <summary>The current frame, read again when the host names another image.</summary>
        Color32[] Frame()
        {
            if (isPlaying && SourceImagePath != loadedPath)
            {
                loadedPath = SourceImagePath;
                int fw = 0, fh = 0;
                frame = loadedPath != null && File.Exists(loadedPath) ? Texture2D.Decode(File.ReadAllBytes(loadedPath), out fw, out fh) : null;
                if (frame != null) { w = fw; h = fh; }
            }
            return frame;
        }
    }

    /// <summary>The plain bundle format: UTF-8 text, lines "scene &lt;path&gt;" and "asset &lt;name&gt;".</summary>
    public sealed class AssetBundle : Object
    {
        readonly List<string> scenes = new List<string>();
        readonly List<string> assets = new List<string>();
        readonly Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>();

        /// <summary>
        /// This stub reads a text listing, not Unity's binary bundle format.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary == null || binary.Length == 0) return null;
            var bundle = new AssetBundle();
            foreach (string line in HttpFetch.Text(binary).Split('\n').Select(l => l.Trim()))
            {
                if (line.StartsWith("scene ")) bundle.scenes.Add(line.Substring(6).Trim());
                else if (line.StartsWith("asset ")) bundle.assets.Add(line.Substring(6).Trim());
            }
            if (bundle.scenes.Count == 0 && bundle.assets.Count == 0)
            {
                Debug.LogError("The AssetBundle can't be loaded: it is not a valid bundle.");
                return null;
            }
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            // The load finishes at once in this stub; Unity loads the bundle in the background.
            AssetBundle bundle = File.Exists(path) ? LoadFromMemory(File.ReadAllBytes(path)) : null;
            if (!File.Exists(path)) Debug.LogError("Unable to open archive file: " + path);
            return new AssetBundleCreateRequest { assetBundle = bundle };
        }

        public string[] GetAllScenePaths() => scenes.ToArray();

        /// <summary>An asset is a blank GameObject of that name, a prefab outside every scene.</summary>
        public Object LoadAsset(string name)
        {
            if (!assets.Contains(name)) return null;
            if (!loaded.TryGetValue(name, out GameObject go) || !go)
            {
                go = new GameObject(name);
                EngineHost.RemoveRoot(go);
                go.isAsset = true;
                loaded[name] = go;
            }
            return go;
        }

        public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object =>
            new AssetBundleRequest { allAssets = assets.Select(LoadAsset).OfType<T>().ToArray<Object>() };

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (GameObject go in loaded.Values) if (go) EngineHost.DestroyNow(go);
            loaded.Clear();
            destroyed = true;
        }
    }

    public sealed class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        public Object[] allAssets { get; internal set; }
        public Object asset => allAssets.FirstOrDefault();
    }
}
