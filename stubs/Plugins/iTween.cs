// Stand-in for iTween: MoveTo with the Hash arguments the scripts pass ("position", "islocal", "time", "delay").
// Like iTween, the tween is a component added to the target that moves it in Update with the default ease
// (easeOutExpo), lands exactly on the end value and removes itself; a new MoveTo replaces a running one.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    Vector3 from, to;
    bool isLocal, started;
    float time = 1, delay, elapsed;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        foreach (var old in target.GetComponents<iTween>()) { old.enabled = false; Destroy(old); }
        var t = target.AddComponent<iTween>();
        t.to = (Vector3)args["position"];
        t.isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
        if (args.ContainsKey("time")) t.time = System.Convert.ToSingle(args["time"]);
        if (args.ContainsKey("delay")) t.delay = System.Convert.ToSingle(args["delay"]);
    }

    Vector3 Position
    {
        get => isLocal ? transform.localPosition : transform.position;
        set { if (isLocal) transform.localPosition = value; else transform.position = value; }
    }

    void Update()
    {
        if (delay > 0) { delay -= Time.deltaTime; return; }
        if (!started) { started = true; from = Position; }
        elapsed += Time.deltaTime;
        if (elapsed >= time)
        {
            Position = to;
            Destroy(this);
            return;
        }
        float p = 1 - Mathf.Pow(2, -10 * elapsed / time);    // easeOutExpo
        Position = from + (to - from) * p;
    }
}
