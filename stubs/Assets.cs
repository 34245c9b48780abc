// Stand-in for the game engine: Resources, textures, sprites, audio, animation, asset bundles and WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine;

public static class Resources {
    static readonly Dictionary<string, EngineObject> loaded = new Dictionary<string, EngineObject>();

    // The Resources folder: Assets/Resources of the checkout.
    static string rootPath => Path.Combine(Application.assetsFolder, "Resources");

    // The file of that path under Resources, with any extension; null when there is none.
    public static EngineObject Load(string path) => Load<EngineObject>(path);

    public static T Load<T>(string path) where T : EngineObject {
        int slash = path.LastIndexOf('/');
        string folder = Path.Combine(rootPath, slash < 0 ? "" : path.Substring(0, slash));
        string file = path.Substring(slash + 1);
        if (!Directory.Exists(folder)) {
            return null;
        }
        string[] files = Directory.GetFiles(folder);
        Array.Sort(files, StringComparer.Ordinal);
        foreach (string candidate in files) {
            if (Path.GetFileNameWithoutExtension(candidate) != file || candidate.EndsWith(".meta")) {
                continue;
            }
            if (!loaded.TryGetValue(candidate, out EngineObject asset)) {
                asset = AssetFiles.load(Path.GetFileName(candidate), path, count => AssetFiles.head(File.OpenRead(candidate), count));
                loaded[candidate] = asset;
            }
            if (asset is T found) {
                return found;
            }
        }
        return null;
    }

    internal static void reset() {
        loaded.Clear();
    }
}

static class AssetFiles {
    // An asset made from a file: a PNG is a texture of its size, an audio file a clip, a prefab a blank object.
    internal static EngineObject load(string fileName, string assetName, Func<int, byte[]> head) {
        switch (Path.GetExtension(fileName).ToLowerInvariant()) {
        case ".png":
            byte[] bytes = head(24);
            bool png = bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
            // Only the width and height are read from the PNG header, so the texture holds no
            // pixels, unlike one Unity imports.
            return new Texture2D(png ? bigEndian(bytes, 16) : 0, png ? bigEndian(bytes, 20) : 0) { name = assetName };
        case ".mp3":
        case ".wav":
        case ".ogg":
            // The clip carries only its name, and no sound data is decoded, unlike Unity's
            // imported clips.
            return new AudioClip { name = assetName };
        case ".prefab":
            return new GameObject(Path.GetFileNameWithoutExtension(fileName), true);
        default:
            return null;
        }
    }

    static int bigEndian(byte[] b, int at) => (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];

    internal static byte[] head(Stream stream, int count) {
        using (stream) {
            byte[] buffer = new byte[count];
            int read = 0;
            int n;
            while (read < count && (n = stream.Read(buffer, read, count - read)) > 0) {
                read += n;
            }
            Array.Resize(ref buffer, read);
            return buffer;
        }
    }
}

public class Texture2D : EngineObject {
    public Texture2D(int width, int height) {
        this.width = width;
        this.height = height;
    }

    public int width { get; }
    public int height { get; }
}

public sealed class Sprite : EngineObject {
    public Texture2D texture { get; private set; }

    /// <summary>
    /// Ignores rect and pivot and keeps only the texture and its name, unlike Unity, which cuts the
    /// sprite from that rectangle of the texture around the given pivot.
    /// </summary>
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
        new Sprite { texture = texture, name = texture.name };
}

public class SpriteRenderer : Component {
    public Sprite sprite;
}

public sealed class AudioClip : EngineObject { }

public class AudioSource : Behaviour {
    public AudioClip clip;
    public bool mute;

    public bool isPlaying { get; private set; }

    // Starts the clip; unless muted, prints what a player would hear.
    public void Play() {
        if (clip == null) {
            return;
        }
        // Once set, isPlaying stays true in this stub, whereas Unity clears it when the clip ends.
        isPlaying = true;
        if (!mute) {
            Console.WriteLine("♪ " + clip.name);
        }
    }
}

public class Animation : Behaviour {
    // the clip playing, or null
    public string playing { get; private set; }

    public bool Play(string animation) {
        playing = animation;
        // Always true in this stub, even for a name with no clip, unlike Unity, which returns
        // false when the animation cannot be played.
        return true;
    }

    public void Stop(string animation) {
        if (playing == animation) {
            playing = null;
        }
    }
}

public class ParticleSystem : Component {
    public bool isPlaying { get; private set; }

    /// <summary>
    /// isPlaying never goes back to false here, whereas Unity clears it once the system has
    /// stopped.
    /// </summary>
    public void Play() => isPlaying = true;
}

// A zip archive whose entries are named like "Assets/Resources/Theme/Theme2/h2-1.png".
public sealed class AssetBundle : EngineObject {
    string path;
    readonly List<string> entries = new List<string>();
    bool unloaded;

    public static AssetBundle LoadFromFile(string path) {
        try {
            using (ZipArchive zip = ZipFile.OpenRead(path)) {
                AssetBundle bundle = new AssetBundle { path = path, name = Path.GetFileName(path) };
                foreach (ZipArchiveEntry entry in zip.Entries) {
                    if (entry.Name.Length > 0) {
                        bundle.entries.Add(entry.FullName.Replace('\\', '/'));
                    }
                }
                return bundle;
            }
        } catch (Exception e) {
            Debug.LogError("Unable to read the AssetBundle '" + path + "': " + e.Message);
            return null;
        }
    }

    string find(string name) {
        if (unloaded || name == null) {
            return null;
        }
        foreach (string entry in entries) {
            if (string.Equals(entry, name, StringComparison.OrdinalIgnoreCase)) {
                return entry;
            }
        }
        return null;
    }

    public bool Contains(string name) => find(name) != null;

    public EngineObject LoadAsset(string name) => LoadAsset<EngineObject>(name);

    public T LoadAsset<T>(string name) where T : EngineObject {
        string entry = find(name);
        if (entry == null) {
            return null;
        }
        const string prefix = "Assets/Resources/";
        string assetName = entry.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? entry.Substring(prefix.Length) : entry;
        int dot = assetName.LastIndexOf('.');
        if (dot > assetName.LastIndexOf('/')) {
            assetName = assetName.Substring(0, dot);
        }
        return AssetFiles.load(Path.GetFileName(entry), assetName, count => {
            using (ZipArchive zip = ZipFile.OpenRead(path)) {
                return AssetFiles.head(zip.GetEntry(entry).Open(), count);
            }
        }) as T;
    }

    /// <summary>
    /// Ignores unloadAllLoadedObjects, so assets already loaded stay usable, whereas Unity destroys
    /// them when it is true; later loads from this bundle give null.
    /// </summary>
    public void Unload(bool unloadAllLoadedObjects) {
        unloaded = true;
    }
}

// A download: http(s) runs in the background and isDone tells when it is over; files are read at once.
public sealed class WWW : IDisposable {
    static readonly HttpClient client = new HttpClient();
    // http transfers not finished yet; while there are any, frames take real time
    internal static int inFlight;
    readonly Task task;
    byte[] data;
    string failure;
    long received;
    long length = -1;

    public string url { get; }

    public WWW(string url) {
        this.url = url;
        if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
            || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) {
            Interlocked.Increment(ref inFlight);
            task = Task.Run(fetch);
            return;
        }
        string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
        try {
            data = File.ReadAllBytes(path);
        } catch (Exception) {
            data = new byte[0];
            failure = "Couldn't open file " + path;
        }
    }

    async Task fetch() {
        try {
            using (HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead)) {
                length = response.Content.Headers.ContentLength ?? -1;
                MemoryStream body = new MemoryStream();
                using (Stream stream = await response.Content.ReadAsStreamAsync()) {
                    byte[] chunk = new byte[65536];
                    int n;
                    while ((n = await stream.ReadAsync(chunk, 0, chunk.Length)) > 0) {
                        body.Write(chunk, 0, n);
                        Interlocked.Add(ref received, n);
                    }
                }
                data = body.ToArray();
                if (!response.IsSuccessStatusCode) {
                    // with the standard reason phrase, e.g. "404 Not Found"
                    failure = (int)response.StatusCode + " " + new HttpResponseMessage(response.StatusCode).ReasonPhrase;
                }
            }
        } catch (Exception e) {
            data = new byte[0];
            failure = e.InnerException != null ? e.Message + " (" + e.InnerException.Message + ")" : e.Message;
        } finally {
            Interlocked.Decrement(ref inFlight);
        }
    }

    public bool isDone => task == null || task.IsCompleted;

    // null on success
    public string error => isDone ? failure : null;

    public byte[] bytes => isDone ? data : new byte[0];

    public string text {
        get {
            byte[] b = bytes;
            int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, skip, b.Length - skip);
        }
    }

    public int bytesDownloaded => isDone ? data.Length : (int)Interlocked.Read(ref received);

    public float progress {
        get {
            if (isDone) {
                return 1f;
            }
            long total = Interlocked.Read(ref length);
            return total > 0 ? Math.Min(0.99f, (float)Interlocked.Read(ref received) / total) : 0f;
        }
    }

    /// <summary>
    /// Does nothing and leaves a running transfer going, unlike Unity, which aborts a download in
    /// progress when the WWW is disposed.
    /// </summary>
    public void Dispose() { }
}

public sealed class WWWForm {
    readonly List<KeyValuePair<string, string>> fieldList = new List<KeyValuePair<string, string>>();

    public void AddField(string fieldName, string value) =>
        fieldList.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));

    // the fields added, by name (the last one of a name wins)
    public Dictionary<string, string> fields {
        get {
            Dictionary<string, string> all = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> pair in fieldList) {
                all[pair.Key] = pair.Value;
            }
            return all;
        }
    }

    // the url-encoded body, as in a=b&c=d
    public byte[] data {
        get {
            StringBuilder body = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in fieldList) {
                if (body.Length > 0) {
                    body.Append('&');
                }
                body.Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(Uri.EscapeDataString(pair.Value));
            }
            return Encoding.UTF8.GetBytes(body.ToString());
        }
    }
}
