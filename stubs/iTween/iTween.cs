// Stand-in for the tweening plug-in (iTween): a small working replacement written from its callers.
// ValueTo sends the value by name each frame and the completion once; the path functions follow a
// smooth curve through the path's points; DrawPath is editor drawing and does nothing.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
    }

    private Hashtable m_Args;
    private float m_Elapsed;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        target.AddComponent<iTween>().m_Args = args;
    }

    private void Update()
    {
        float from = System.Convert.ToSingle(m_Args["from"]), to = System.Convert.ToSingle(m_Args["to"]);
        float time = m_Args.ContainsKey("time") ? System.Convert.ToSingle(m_Args["time"]) : 1f;
        m_Elapsed += Time.deltaTime;
        float t = time > 0f ? Mathf.Clamp01(m_Elapsed / time) : 1f;
        if (m_Args["onupdate"] is string onUpdate) gameObject.SendMessage(onUpdate, from + (to - from) * t);
        if (t < 1f) return;
        if (m_Args["oncomplete"] is string onComplete)
        {
            (m_Args["oncompletetarget"] as GameObject ?? gameObject).SendMessage(onComplete);
        }
        Destroy(this);
    }

    public static void PutOnPath(Transform target, Transform[] path, float percent)
    {
        target.position = PointOnPath(path, percent);
    }

    // A Catmull-Rom curve through the points, the end points doubled; percent 0..1 runs it evenly
    // by segment.
    public static Vector3 PointOnPath(Transform[] path, float percent)
    {
        int segments = path.Length - 1;
        if (segments < 1) return path[0].position;
        float f = Mathf.Clamp01(percent) * segments;
        int i = Mathf.Clamp(Mathf.FloorToInt(f), 0, segments - 1);
        float u = f - i;
        Vector3 p0 = path[Mathf.Max(i - 1, 0)].position, p1 = path[i].position;
        Vector3 p2 = path[i + 1].position, p3 = path[System.Math.Min(i + 2, segments)].position;
        return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u)
            + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
    }

    public static void DrawPath(Transform[] path, Color color) { }
}
