// Stand-in for the game engine: the tween add-on's MoveTo and MoveBy, as a component that moves its object each frame.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
    // every ease type moves linearly here
    public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInExpo, easeOutExpo, easeInOutExpo, spring }

    public enum LoopType { none, loop, pingPong }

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
    bool backwards;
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
        Vector3 position = target.transform.position;
        object given = args["position"];
        if (given is Transform t) {
            position = t.position;
        } else if (given is Vector3 v3) {
            position = v3;
        } else if (given is Vector2 v2) {
            position = v2;
        }
        position = new Vector3(number(args, "x", position.x), number(args, "y", position.y), number(args, "z", position.z));
        start(target, false, position, args);
    }

    // Moves target by args["x"] (and "y", "z") along its own axes over args["time"] seconds;
    // with "looptype" loop it starts again from where it began, forever.
    public static void MoveBy(GameObject target, Hashtable args) {
        Vector3 amount = args["amount"] is Vector3 v ? v : new Vector3(number(args, "x", 0), number(args, "y", 0), number(args, "z", 0));
        start(target, true, amount, args);
    }

    // Stops every tween on target.
    public static void Stop(GameObject target) {
        foreach (iTween tween in target.GetComponents<iTween>()) {
            tween.stop();
        }
    }

    static void start(GameObject target, bool moveBy, Vector3 value, Hashtable args) {
        iTween tween = target.AddComponent<iTween>();
        tween.configured = true;
        tween.moveBy = moveBy;
        tween.target = value;
        tween.duration = number(args, "time", 1f);
        tween.loop = args["looptype"] is LoopType l ? l
            : Enum.TryParse(args["looptype"] as string, out LoopType loopNamed) ? loopNamed : LoopType.none;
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
        float share = backwards ? 1f - progress : progress;
        if (moveBy) {
            transform.localPosition = from + offset * share;
        } else {
            transform.position = from + (target - from) * share;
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
        backwards = loop == LoopType.pingPong && !backwards;
    }
}
