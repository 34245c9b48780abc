// Stand-in for the game engine: the tween add-on's MoveTo and MoveBy, as a component that moves its object each frame.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
    // every ease type moves linearly here
    public enum EaseType { linear, easeOutExpo }

    public enum LoopType { none, loop }

    // false on a copy made by Instantiate, which has nothing to play
    bool configured;
    bool moveBy;
    // MoveTo: the world target; MoveBy: the amount along the object's own axes
    Vector3 target;
    float duration = 1f;
    LoopType loop = LoopType.none;
    string oncomplete;
    float elapsed;
    bool begun;
    bool finished;
    // MoveTo: the world start; MoveBy: the local start
    Vector3 from;
    // MoveBy: the amount turned by the object's rotation
    Vector3 offset;

    // A table from name, value, name, value...; names are lower-cased.
    public static Hashtable Hash(params object[] args) {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) {
            table[args[i].ToString().ToLowerInvariant()] = args[i + 1];
        }
        return table;
    }

    // Moves target to args["position"] (world) over args["time"] seconds, then sends args["oncomplete"]
    // to it. Replaces a MoveTo already running on it.
    public static void MoveTo(GameObject target, Hashtable args) {
        foreach (iTween old in target.GetComponents<iTween>()) {
            if (!old.moveBy) {
                old.stop();
            }
        }
        start(target, false, (Vector3)args["position"], args);
    }

    // Moves target by args["x"] along its own x axis over args["time"] seconds;
    // with "looptype" loop it starts again from where it began, forever.
    public static void MoveBy(GameObject target, Hashtable args) {
        start(target, true, new Vector3(number(args, "x", 0), 0, 0), args);
    }

    static void start(GameObject target, bool moveBy, Vector3 value, Hashtable args) {
        iTween tween = target.AddComponent<iTween>();
        tween.configured = true;
        tween.moveBy = moveBy;
        tween.target = value;
        tween.duration = number(args, "time", 1f);
        tween.loop = args["looptype"] is LoopType l ? l : LoopType.none;
        tween.oncomplete = args["oncomplete"] as string;
    }

    static float number(Hashtable args, string key, float fallback) =>
        args[key] == null ? fallback : Convert.ToSingle(args[key]);

    void stop() {
        finished = true;
        Destroy(this);
    }

    void Update() {
        if (finished) {
            return;
        }
        if (!configured) {
            stop();
            return;
        }
        if (!begun) {
            begun = true;
            from = moveBy ? transform.localPosition : transform.position;
            double angle = transform.eulerAngles.z * Math.PI / 180;
            offset = new Vector3((float)(target.x * Math.Cos(angle) - target.y * Math.Sin(angle)),
                (float)(target.x * Math.Sin(angle) + target.y * Math.Cos(angle)), target.z);
        }
        elapsed += Time.deltaTime;
        float progress = duration <= 0 ? 1f : Mathf.Clamp01(elapsed / duration);
        if (moveBy) {
            transform.localPosition = from + offset * progress;
        } else {
            transform.position = from + (target - from) * progress;
        }
        if (progress < 1f) {
            return;
        }
        if (loop == LoopType.none) {
            stop();
            if (oncomplete != null) {
                gameObject.SendMessage(oncomplete);
            }
            return;
        }
        elapsed = Math.Max(0f, elapsed - duration);
    }
}
