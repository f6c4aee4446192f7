// Stand-in for the iTween animation plug-in: tweens of position, rotation and plain values that run
// frame by frame on their target (one component per tween), and points on paths through given points.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInSine, easeOutSine, easeInOutSine,
        easeInExpo, easeOutExpo, easeInOutExpo
    }

    enum Kind { Move, Rotate, Value }

    Kind kind;
    bool isLocal;
    float duration;
    float elapsed;
    EaseType easeType;
    string onUpdate;
    string onComplete;
    GameObject onUpdateTarget;
    GameObject onCompleteTarget;
    bool started;
    bool finished;
    Vector3 from;
    Vector3 to;
    float fromValue;
    float toValue;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        // Only a Vector3 is read from "position". iTween also accepts a Transform there, and that
        // fails this cast.
        Add(target, Kind.Move, args).to = (Vector3)args["position"];
    }

    // "rotation" is a set of Euler angles; each angle turns the shorter way.
    public static void RotateTo(GameObject target, Hashtable args)
    {
        Add(target, Kind.Rotate, args).to = (Vector3)args["rotation"];
    }

    // Calls "onupdate" on the target, or on "onupdatetarget", with each value (callbacks need no
    // receiver there).
    public static void ValueTo(GameObject target, Hashtable args)
    {
        iTween tween = Add(target, Kind.Value, args);
        // Only numbers are read from "from" and "to". iTween also tweens vectors, colours and
        // rects through ValueTo.
        tween.fromValue = Convert.ToSingle(args["from"]);
        tween.toValue = Convert.ToSingle(args["to"]);
    }

    // Arguments are read now, so the caller may change and reuse its Hashtable.
    static iTween Add(GameObject target, Kind kind, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        // Only "time", "islocal", "easetype", "onupdate", "oncomplete" and the two target keys are
        // read. iTween's other keys, such as "delay", "speed", "looptype" and "oncompleteparams",
        // are ignored here, so a tween starts on the next Update and a callback gets no parameter.
        tween.duration = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween.isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
        tween.easeType = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
        tween.onUpdate = args["onupdate"] as string;
        tween.onComplete = args["oncomplete"] as string;
        tween.onUpdateTarget = args["onupdatetarget"] as GameObject ?? target;
        tween.onCompleteTarget = args["oncompletetarget"] as GameObject ?? target;
        return tween;
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.finished = true;
            tween.enabled = false;
            Destroy(tween);
        }
    }

    void Update()
    {
        if (finished) return;
        if (!started)
        {
            started = true;
            if (kind == Kind.Move) from = isLocal ? transform.localPosition : transform.position;
            if (kind == Kind.Rotate) from = isLocal ? transform.localEulerAngles : transform.eulerAngles;
        }
        elapsed += Time.deltaTime;
        if (elapsed < duration)
        {
            Apply(Ease(elapsed / duration));
            return;
        }
        finished = true;
        if (kind == Kind.Move) SetVector(to);
        if (kind == Kind.Rotate) SetVector(to);
        if (kind == Kind.Value && onUpdate != null) onUpdateTarget.SendMessage(onUpdate, toValue, SendMessageOptions.DontRequireReceiver);
        if (onComplete != null) onCompleteTarget.SendMessage(onComplete, null, SendMessageOptions.DontRequireReceiver);
        Destroy(this);
    }

    void Apply(float k)
    {
        if (kind == Kind.Move) SetVector(from + (to - from) * k);
        if (kind == Kind.Rotate)
        {
            SetVector(new Vector3(from.x + DeltaAngle(from.x, to.x) * k, from.y + DeltaAngle(from.y, to.y) * k,
                from.z + DeltaAngle(from.z, to.z) * k));
        }
        if (kind == Kind.Value && onUpdate != null) onUpdateTarget.SendMessage(onUpdate, fromValue + (toValue - fromValue) * k, SendMessageOptions.DontRequireReceiver);
    }

    void SetVector(Vector3 v)
    {
        if (kind == Kind.Move && isLocal) transform.localPosition = v;
        else if (kind == Kind.Move) transform.position = v;
        else if (isLocal) transform.localEulerAngles = v;
        else transform.eulerAngles = v;
    }

    static float DeltaAngle(float a, float b)
    {
        return ((b - a) % 360f + 540f) % 360f - 180f;
    }

    float Ease(float t)
    {
        switch (easeType)
        {
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return t * (2f - t);
            case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
            case EaseType.easeInSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
            case EaseType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
            case EaseType.easeInOutSine: return (1f - (float)Math.Cos(t * Math.PI)) / 2f;
            case EaseType.easeInExpo: return (float)Math.Pow(2, 10 * (t - 1));
            case EaseType.easeOutExpo: return 1f - (float)Math.Pow(2, -10 * t);
            case EaseType.easeInOutExpo:
                return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2f;
            default: return t;
        }
    }

    // Puts the target at that share of the path.
    public static void PutOnPath(GameObject target, Vector3[] path, float percent)
    {
        target.transform.position = PointOnPath(path, percent);
    }

    public static void PutOnPath(GameObject target, Transform[] path, float percent)
    {
        target.transform.position = PointOnPath(path, percent);
    }

    public static Vector3 PointOnPath(Transform[] path, float percent)
    {
        Vector3[] points = new Vector3[path.Length];
        for (int i = 0; i < path.Length; i++) points[i] = path[i].position;
        return PointOnPath(points, percent);
    }

    // A Catmull-Rom curve through the points, each section an equal share of the path; the ends
    // are extended straight, so 0 gives the first point and 1 the last.
    public static Vector3 PointOnPath(Vector3[] path, float percent)
    {
        int last = path.Length - 1;
        if (last == 0 || percent <= 0f) return path[0];
        if (percent >= 1f) return path[last];
        float t = percent * last;
        int i = Math.Min((int)t, last - 1);
        float u = t - i;
        Vector3 b = path[i];
        Vector3 c = path[i + 1];
        Vector3 a = i > 0 ? path[i - 1] : b + (b - c);
        Vector3 d = i + 2 <= last ? path[i + 2] : c + (c - b);
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (c - a) * u + 2f * b);
    }

    // Drawing in the editor: nothing is drawn.
    public static void DrawPath(Transform[] path, Color color)
    {
    }
}
