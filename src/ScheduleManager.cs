using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Timed and repeating calls. They are run by an object of the current scene, so the calls still
/// waiting end when the scene is unloaded.
/// </summary>
public class ScheduleManager : MonoBehaviour
{
    private class Entry
    {
        public Action action;
        public float time;
        public bool repeat;
        public float interval;
    }

    private static ScheduleManager current;

    private readonly List<Entry> entries = new List<Entry>();

    /// <summary>
    /// Calls action after delay seconds; with repeat, again every interval seconds after that.
    /// </summary>
    public static void Schedule(Action action, float delay, bool repeat = false, float interval = 0f)
    {
        if (current == null)
        {
            current = new GameObject("ScheduleManager").AddComponent<ScheduleManager>();
        }
        current.entries.Add(new Entry { action = action, time = Time.time + delay, repeat = repeat, interval = interval });
    }

    void Update()
    {
        foreach (Entry entry in entries.ToArray())
        {
            if (Time.time < entry.time)
            {
                continue;
            }
            if (entry.repeat)
            {
                entry.time += Mathf.Max(entry.interval, Time.deltaTime);
            }
            else
            {
                entries.Remove(entry);
            }
            entry.action();
        }
    }
}
