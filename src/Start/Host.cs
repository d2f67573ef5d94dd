using System;
using System.Globalization;
using System.Text;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;

/// <summary>
/// The player's keyboard, mouse and screen: runs the game's frames and turns typed commands into
/// keys and clicks.
/// </summary>
public class Host
{
    /// <summary>Runs the game for the given seconds of 50 frames each.</summary>
    public void Wait(float seconds)
    {
        int frames = Mathf.RoundToInt(seconds / Time.deltaTime);
        for (int i = 0; i < frames; ++i)
        {
            Engine.Frame();
        }
    }

    /// <summary>Presses a key for one frame and releases it on the next.</summary>
    public void Press(string key)
    {
        Hold(key, Time.deltaTime);
    }

    public void Hold(string key, float seconds)
    {
        Input.SetKey(key, true);
        Wait(Mathf.Max(seconds, Time.deltaTime));
        Input.SetKey(key, false);
        Engine.Frame();
    }

    /// <summary>
    /// The mouse enters, presses, releases and clicks the topmost visible clip of that name, then a
    /// frame runs. False when there is none.
    /// </summary>
    public bool Click(string name)
    {
        MovieClip clip = Find(MovieClipOverlayCameraBehaviour.instance.stage, name);
        if (clip == null)
        {
            return false;
        }
        foreach (string type in new string[] { MouseEvent.MOUSE_ENTER, MouseEvent.MOUSE_DOWN, MouseEvent.MOUSE_UP, MouseEvent.CLICK })
        {
            clip.dispatchEvent(new MouseEvent(type));
        }
        Engine.Frame();
        return true;
    }

    static MovieClip Find(DisplayObjectContainer container, string name)
    {
        for (int i = container.numChildren - 1; i >= 0; --i)
        {
            DisplayObject child = container.getChildAt<DisplayObject>(i);
            if (!child.visible)
            {
                continue;
            }
            MovieClip found = child is DisplayObjectContainer inner ? Find(inner, name) : null;
            if (found != null)
            {
                return found;
            }
            if (child is MovieClip clip && clip.name == name)
            {
                return clip;
            }
        }
        return null;
    }

    /// <summary>What the screen shows: each visible clip with its label or frame, each visible text field with its text (an empty one by its name alone).</summary>
    public string Show()
    {
        StringBuilder text = new StringBuilder();
        Describe(MovieClipOverlayCameraBehaviour.instance.stage, "", text);
        return text.ToString();
    }

    static void Describe(DisplayObjectContainer container, string indent, StringBuilder text)
    {
        for (int i = 0; i < container.numChildren; ++i)
        {
            DisplayObject child = container.getChildAt<DisplayObject>(i);
            if (!child.visible)
            {
                continue;
            }
            if (child is TextField field)
            {
                text.Append(indent).Append(field.name).Append(field.text == "" ? ":" : ": " + field.text).Append('\n');
            }
            else if (child is MovieClip clip)
            {
                string label = clip.currentLabel ?? clip.currentFrame.ToString(CultureInfo.InvariantCulture);
                text.Append(indent).Append(clip.name ?? clip.symbol).Append(" [").Append(label).Append("]\n");
                Describe(clip, indent + "  ", text);
            }
        }
    }

    /// <summary>Runs one command line; returns what it prints.</summary>
    public string Run(string line)
    {
        string[] words = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return "";
        }
        try
        {
            switch (words[0])
            {
                case "wait":
                    Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                    return "";
                case "press":
                    Press(words[1]);
                    return "";
                case "hold":
                    Hold(words[1], float.Parse(words[2], CultureInfo.InvariantCulture));
                    return "";
                case "click":
                    return Click(words[1]) ? "" : "no visible clip named " + words[1] + "\n";
                case "show":
                    return Show();
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            return "usage: wait S | press KEY | hold KEY S | click NAME | show\n";
        }
        return "unknown command: " + words[0] + "\n";
    }
}
