using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves the texture offset of added materials by a step every period seconds of master time.
/// </summary>
public class TexShiftManager : MonoBehaviour
{
    protected class Entry
    {
        public Material material;
        public float period;
        public Vector2 step;
        public bool scroll;
        public Vector2 startOffset;
        public float nextTime;
    }

    protected List<Entry> entries = new List<Entry>();

    /// <summary>
    /// scroll true moves the offset smoothly by step per period; false steps it once a period.
    /// The offset is wrapped into 0..1.
    /// </summary>
    public void AddMaterial(Material material, float period, Vector2 step, bool scroll)
    {
        Entry entry = entries.Find(e => e.material == material);
        if (entry == null)
        {
            entry = new Entry { material = material, startOffset = material.mainTextureOffset };
            entries.Add(entry);
        }
        entry.period = period;
        entry.step = step;
        entry.scroll = scroll;
        entry.nextTime = TimeManager.Instance.MasterSource.TotalTime + period;
    }

    /// <summary>
    /// Stops the material and puts its offset back to its value when it was added.
    /// </summary>
    public void RemoveMaterial(Material material)
    {
        Entry entry = entries.Find(e => e.material == material);
        if (entry != null)
        {
            material.mainTextureOffset = entry.startOffset;
            entries.Remove(entry);
        }
    }

    void Update()
    {
        TimeSource master = TimeManager.Instance.MasterSource;
        foreach (Entry entry in entries)
        {
            if (entry.scroll)
            {
                Shift(entry, entry.step * (master.DeltaTime / entry.period));
            }
            else if (master.TotalTime >= entry.nextTime)
            {
                entry.nextTime += entry.period;
                Shift(entry, entry.step);
            }
        }
    }

    protected void Shift(Entry entry, Vector2 step)
    {
        Vector2 offset = entry.material.mainTextureOffset + step;
        entry.material.mainTextureOffset = new Vector2(offset.x - Mathf.Floor(offset.x), offset.y - Mathf.Floor(offset.y));
    }
}
