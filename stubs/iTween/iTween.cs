// Stand-in for the iTween tweening library (written for this project): MoveTo and ValueTo run as an iTween component on
// the target, over time on the frame loop (Time.deltaTime), with the Hash keys position, time, delay, easetype, islocal,
// from, to, onupdate(target/params) and oncomplete(target/params), looked up without regard to case. A new MoveTo on an
// object replaces the one it is running. ValueTo hands its value to the onupdate method in the type that method takes
// (ints rounded), or else in the type of "from".
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad,
        easeInCubic, easeOutCubic, easeInOutCubic,
        easeInQuart, easeOutQuart, easeInOutQuart,
        easeInQuint, easeOutQuint, easeInOutQuint,
        easeInSine, easeOutSine, easeInOutSine,
        easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc,
        linear, spring,
        easeInBounce, easeOutBounce, easeInOutBounce,
        easeInBack, easeOutBack, easeInOutBack,
        easeInElastic, easeOutElastic, easeInOutElastic
    }

    string kind;
    Hashtable args;
    float time = 1f, delayLeft, elapsed;
    EaseType ease = EaseType.easeOutExpo;
    bool isLocal, started, stopped;
    Vector3 moveFrom, moveTo;
    object valFrom, valTo;
    bool updateTypeKnown;
    Type updateType;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        // With an odd count this logs the error and still returns the table, keeping each complete
        // pair and dropping the last key; iTween's own Hash logs the error and returns null
        // instead.
        if (args.Length % 2 != 0) Debug.LogError("iTween.Hash: odd number of arguments");
        return h;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        foreach (iTween old in target.GetComponents<iTween>())
            if (old.kind == "move") old.Kill();
        Launch(target, "move", args);
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, "value", args);
    }

    static void Launch(GameObject target, string kind, Hashtable args)
    {
        Hashtable h = new Hashtable(StringComparer.OrdinalIgnoreCase);
        foreach (DictionaryEntry e in args) h[e.Key] = e.Value;
        iTween tw = target.AddComponent<iTween>();
        tw.kind = kind;
        tw.args = h;
        if (h.Contains("time")) tw.time = Convert.ToSingle(h["time"]);
        if (h.Contains("delay")) tw.delayLeft = Convert.ToSingle(h["delay"]);
        if (h.Contains("islocal")) tw.isLocal = Convert.ToBoolean(h["islocal"]);
        if (h.Contains("easetype"))
        {
            object e = h["easetype"];
            tw.ease = e is EaseType ? (EaseType)e : (EaseType)Enum.Parse(typeof(EaseType), e.ToString(), true);
        }
        if (kind == "move")
        {
            object p = h["position"];
            tw.moveTo = p is Transform ? ((Transform)p).position : (Vector3)p;
        }
        else
        {
            tw.valFrom = h["from"];
            tw.valTo = h["to"];
        }
    }

    void Kill()
    {
        if (stopped) return;
        stopped = true;
        enabled = false;
        Destroy(this);
    }

    void Update()
    {
        if (stopped) return;
        float dt = Time.deltaTime;
        if (!started)
        {
            if (delayLeft > 0f)
            {
                delayLeft -= dt;
                if (delayLeft > 0f) return;
                dt = -delayLeft;
            }
            started = true;
            if (kind == "move") moveFrom = isLocal ? transform.localPosition : transform.position;
        }
        elapsed += dt;
        float p = time > 0f ? Math.Min(1f, Math.Max(0f, elapsed / time)) : 1f;
        Apply(p >= 1f ? 1f : Ease(ease, p), p >= 1f);
        if (p >= 1f)
        {
            Kill();
            if (args.Contains("oncomplete"))
                Send(args["oncomplete"] as string, "oncompletetarget", args.Contains("oncompleteparams"), args["oncompleteparams"]);
        }
    }

    void Apply(float e, bool last)
    {
        if (kind == "move")
        {
            Vector3 pos = last ? moveTo : moveFrom + (moveTo - moveFrom) * e;
            if (isLocal) transform.localPosition = pos;
            else transform.position = pos;
            if (args.Contains("onupdate"))
                Send(args["onupdate"] as string, "onupdatetarget", args.Contains("onupdateparams"), args["onupdateparams"]);
        }
        else if (args.Contains("onupdate"))
        {
            Send(args["onupdate"] as string, "onupdatetarget", true, Value(e));
        }
    }

    object Value(float e)
    {
        if (valFrom is Vector3 || valTo is Vector3)
        {
            Vector3 a = (Vector3)valFrom, b = (Vector3)valTo;
            return a + (b - a) * e;
        }
        if (valFrom is Vector2 || valTo is Vector2)
        {
            Vector2 a = (Vector2)valFrom, b = (Vector2)valTo;
            return a + (b - a) * e;
        }
        if (valFrom is Color || valTo is Color)
        {
            Color a = (Color)valFrom, b = (Color)valTo;
            return new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
        }
        float fa = Convert.ToSingle(valFrom), fb = Convert.ToSingle(valTo);
        float f = fa + (fb - fa) * e;
        if (!updateTypeKnown)
        {
            updateTypeKnown = true;
            updateType = ParameterType(Target("onupdatetarget"), args["onupdate"] as string);
        }
        Type t = updateType;
        if (t == null || t == typeof(object)) t = valFrom is int ? typeof(int) : typeof(float);
        if (t == typeof(int)) return Mathf.RoundToInt(f);
        if (t == typeof(long)) return (long)Math.Round(f);
        if (t == typeof(double)) return (double)f;
        return f;
    }

    GameObject Target(string key)
    {
        GameObject go = args.Contains(key) ? args[key] as GameObject : null;
        return go != null ? go : gameObject;
    }

    void Send(string method, string targetKey, bool withArg, object arg)
    {
        if (string.IsNullOrEmpty(method)) return;
        GameObject go = Target(targetKey);
        if (go == null) return;
        if (withArg) go.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
        else go.SendMessage(method, SendMessageOptions.DontRequireReceiver);
    }

    static Type ParameterType(GameObject go, string method)
    {
        if (go == null || method == null) return null;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
        {
            for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(flags))
                    if (m.Name == method && m.GetParameters().Length == 1) return m.GetParameters()[0].ParameterType;
        }
        return null;
    }

    static float Ease(EaseType type, float t)
    {
        switch (type)
        {
            case EaseType.linear: return t;
            case EaseType.easeInQuad: return Pow(t, 2);
            case EaseType.easeOutQuad: return Out(Pow, t, 2);
            case EaseType.easeInOutQuad: return InOut(Pow, t, 2);
            case EaseType.easeInCubic: return Pow(t, 3);
            case EaseType.easeOutCubic: return Out(Pow, t, 3);
            case EaseType.easeInOutCubic: return InOut(Pow, t, 3);
            case EaseType.easeInQuart: return Pow(t, 4);
            case EaseType.easeOutQuart: return Out(Pow, t, 4);
            case EaseType.easeInOutQuart: return InOut(Pow, t, 4);
            case EaseType.easeInQuint: return Pow(t, 5);
            case EaseType.easeOutQuint: return Out(Pow, t, 5);
            case EaseType.easeInOutQuint: return InOut(Pow, t, 5);
            case EaseType.easeInSine: return Sine(t, 0);
            case EaseType.easeOutSine: return Out(Sine, t, 0);
            case EaseType.easeInOutSine: return InOut(Sine, t, 0);
            case EaseType.easeInExpo: return Expo(t, 0);
            case EaseType.easeOutExpo: return Out(Expo, t, 0);
            case EaseType.easeInOutExpo: return InOut(Expo, t, 0);
            case EaseType.easeInCirc: return Circ(t, 0);
            case EaseType.easeOutCirc: return Out(Circ, t, 0);
            case EaseType.easeInOutCirc: return InOut(Circ, t, 0);
            case EaseType.easeInBounce: return Bounce(t, 0);
            case EaseType.easeOutBounce: return Out(Bounce, t, 0);
            case EaseType.easeInOutBounce: return InOut(Bounce, t, 0);
            case EaseType.easeInBack: return Back(t, 0);
            case EaseType.easeOutBack: return Out(Back, t, 0);
            case EaseType.easeInOutBack: return InOut(Back, t, 0);
            case EaseType.easeInElastic: return Elastic(t, 0);
            case EaseType.easeOutElastic: return Out(Elastic, t, 0);
            case EaseType.easeInOutElastic: return InOut(Elastic, t, 0);
            // This spring is a damped cosine, 1 − cos(4.5πt)·e^(−6t)·(1 − t); iTween's own spring
            // uses a different, sine-based curve, so the path in between differs, though both end
            // at 1.
            case EaseType.spring: return 1f - (float)Math.Cos(4.5f * (float)Math.PI * t) * (float)Math.Exp(-6f * t) * (1f - t);
        }
        return t;
    }

    // Each "in" curve goes from 0 to 1; the "out" curve is its mirror, "in-out" the two halves joined.
    static float Out(Func<float, int, float> f, float t, int n) { return 1f - f(1f - t, n); }
    static float InOut(Func<float, int, float> f, float t, int n)
    {
        return t < 0.5f ? f(2f * t, n) / 2f : 1f - f(2f - 2f * t, n) / 2f;
    }
    static float Pow(float t, int n) { return (float)Math.Pow(t, n); }
    static float Sine(float t, int n) { return 1f - (float)Math.Cos(t * (float)Math.PI / 2f); }
    static float Expo(float t, int n) { return t <= 0f ? 0f : (float)Math.Pow(2f, 10f * (t - 1f)); }
    static float Circ(float t, int n) { return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t)); }
    static float Back(float t, int n) { const float s = 1.70158f; return t * t * ((s + 1f) * t - s); }
    static float Elastic(float t, int n)
    {
        if (t <= 0f || t >= 1f) return t;
        return -(float)Math.Pow(2f, 10f * (t - 1f)) * (float)Math.Sin((t - 1.075f) * 2f * (float)Math.PI / 0.3f);
    }
    static float Bounce(float t, int n)
    {
        float u = 1f - t, r;
        if (u < 1f / 2.75f) r = 7.5625f * u * u;
        else if (u < 2f / 2.75f) { u -= 1.5f / 2.75f; r = 7.5625f * u * u + 0.75f; }
        else if (u < 2.5f / 2.75f) { u -= 2.25f / 2.75f; r = 7.5625f * u * u + 0.9375f; }
        else { u -= 2.625f / 2.75f; r = 7.5625f * u * u + 0.984375f; }
        return 1f - r;
    }
}
