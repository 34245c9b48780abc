// Stand-in for the game engine: Application, Android bridge, Input, Camera, Time and Debug.
using System;
using System.IO;

namespace UnityEngine;

public enum RuntimePlatform {
    OSXEditor,
    OSXPlayer,
    OSXDashboardPlayer,
    IPhonePlayer,
    Android,
    LinuxPlayer
}

public static class Application {
    static string streamingPath;
    static string persistentPath;

    // settable here, for the start and the tests
    public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
    public static int targetFrameRate { get; set; } = -1;

    // Assets/StreamingAssets of the checkout unless set.
    public static string streamingAssetsPath {
        get => streamingPath ?? Path.Combine(assetsFolder, "StreamingAssets");
        set => streamingPath = value;
    }

    // A SlidingBlocks folder in the user's local application data unless set; created when read.
    public static string persistentDataPath {
        get {
            string path = persistentPath ?? Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                Environment.SpecialFolderOption.DoNotVerify), "SlidingBlocks");
            try {
                Directory.CreateDirectory(path);
            } catch (Exception) {
            }
            return path;
        }
        set => persistentPath = value;
    }

    // The first folder holding Assets/, going up from the program's folder and then from the current one.
    internal static string assetsFolder {
        get {
            foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() }) {
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent) {
                    string assets = Path.Combine(dir.FullName, "Assets");
                    if (Directory.Exists(assets)) {
                        return assets;
                    }
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        }
    }

    internal static void reset() {
        platform = RuntimePlatform.LinuxPlayer;
        targetFrameRate = -1;
        streamingPath = null;
        persistentPath = null;
    }
}

// The Android bridge. The activity is not rebuilt: every Call goes to activityHandler.
public class AndroidJavaObject : IDisposable {
    // set by the start: receives the name of each method called on a Java object
    public static Action<string> activityHandler;

    public AndroidJavaObject(string className, params object[] args) {
    }

    public T GetStatic<T>(string fieldName) {
        if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) {
            return (T)(object)new AndroidJavaObject(fieldName);
        }
        return default;
    }

    public void Call(string methodName, params object[] args) {
        activityHandler?.Invoke(methodName);
    }

    public void Dispose() { }
}

public class AndroidJavaClass : AndroidJavaObject {
    public AndroidJavaClass(string className) : base(className) { }
}

public static class Input {
    static bool held;
    static bool pressed;
    static bool released;
    static bool down;
    static bool up;

    // settable here, for the start and the tests
    public static Vector3 mousePosition { get; set; }

    // Holds or lets go of the left mouse button; the next frame sees it go down or up.
    public static void setMouseButton(bool isHeld) {
        if (isHeld && !held) {
            pressed = true;
        } else if (!isHeld && held) {
            released = true;
        }
        held = isHeld;
    }

    public static bool GetMouseButtonDown(int button) => button == 0 && down;
    public static bool GetMouseButton(int button) => button == 0 && held;
    public static bool GetMouseButtonUp(int button) => button == 0 && up;

    internal static void beginFrame() {
        down = pressed;
        up = released;
        pressed = false;
        released = false;
    }

    internal static void reset() {
        held = pressed = released = down = up = false;
        mousePosition = new Vector3();
    }
}

// A fixed orthographic camera: a 720x1280 screen, 100 pixels to a unit, world (0,0) at the centre.
public sealed class Camera : Behaviour {
    static Camera mainCamera;

    public static Camera main {
        get {
            if (mainCamera == null) {
                mainCamera = new GameObject("Main Camera", true).AddComponent<Camera>();
            }
            return mainCamera;
        }
    }

    public Vector3 ScreenToWorldPoint(Vector3 position) =>
        new Vector3((position.x - 360f) / 100f, (position.y - 640f) / 100f, 0);

    public Vector3 WorldToScreenPoint(Vector3 position) =>
        new Vector3(position.x * 100f + 360f, position.y * 100f + 640f, 0);

    internal static void reset() {
        mainCamera = null;
    }
}

public static class Time {
    public static float deltaTime => Engine.frameTime;
    public static float time => (float)Engine.clock;
}

public static class Debug {
    public static void Log(object message) => Console.WriteLine(message == null ? "Null" : message.ToString());
    public static void LogError(object message) => Log(message);

    // the exception's type, message and stack, without the frames of the engine's own reflection calls
    public static void LogException(Exception exception) {
        string stack = exception.StackTrace ?? "";
        int cut = stack.IndexOf("\n   at InvokeStub_", StringComparison.Ordinal);
        if (cut < 0) {
            cut = stack.IndexOf("\n   at System.Reflection.", StringComparison.Ordinal);
        }
        Console.WriteLine(exception.GetType().Name + ": " + exception.Message + "\n" + (cut < 0 ? stack : stack.Substring(0, cut)));
    }
}
