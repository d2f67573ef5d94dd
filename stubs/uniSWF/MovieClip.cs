// Stand-in for uniSWF's MovieClip: a blank placeholder, since the swf art is missing. It has 40
// frames; any label stands on the last one.
using System;
using System.Collections.Generic;
using pumpkin.events;

namespace pumpkin.display
{
	public class MovieClip : DisplayObjectContainer
	{
		readonly List<(string label, Action<CEvent> handler)> frameScripts = new List<(string, Action<CEvent>)>();
		string label;

		public MovieClip() : this(null)
		{
		}

		// symbol, e.g. "Flash/prokicker.swf:mcIngameClass", is only kept for display.
		public MovieClip(string symbol)
		{
			this.symbol = symbol;
			baseWidth = baseHeight = BlankClip.Size;
		}

		public string symbol { get; private set; }
		public int totalFrames { get { return BlankClip.Frames; } }
		// 1-based.
		public int currentFrame { get; private set; } = 1;
		public bool isPlaying { get; private set; }

		// On the last frame: the label last gone to, else the last one a frame script was hung on.
		// Elsewhere null.
		public string currentLabel
		{
			get { return currentFrame == totalFrames ? label : null; }
		}

		public void gotoAndStop(int frame) { GoTo(frame, false); }
		public void gotoAndStop(string label) { GoTo(label, false); }
		public void gotoAndPlay(int frame) { GoTo(frame, true); }
		public void gotoAndPlay(string label) { GoTo(label, true); }
		public void play() { isPlaying = true; }
		public void stop() { isPlaying = false; }

		// The script runs when the playing clip reaches the label's frame (the last one); one
		// script per label, a new one replaces it, null removes it.
		public void addFrameScript(string label, Action<CEvent> handler)
		{
			Remember(label);
			frameScripts.RemoveAll(s => s.label == label);
			if (handler != null)
				frameScripts.Add((label, handler));
		}

		// One frame of play: a playing clip moves on a frame; on its last frame it stops and runs the
		// frame scripts of that frame (while it is still there: a script may move it).
		public void Advance()
		{
			if (!isPlaying)
				return;
			if (currentFrame < totalFrames)
				currentFrame++;
			if (currentFrame < totalFrames)
				return;
			isPlaying = false;
			foreach (var s in frameScripts.ToArray())
			{
				if (currentFrame != totalFrames)
					break;
				s.handler(new CEvent(s.label) { currentTarget = this, target = this });
			}
		}

		void GoTo(int frame, bool playing)
		{
			currentFrame = Math.Max(1, Math.Min(frame, totalFrames));
			isPlaying = playing;
		}

		void GoTo(string label, bool playing)
		{
			if (label == null)
				throw new ArgumentNullException(nameof(label));
			this.label = label;
			GoTo(totalFrames, playing);
		}

		void Remember(string label)
		{
			if (this.label == null)
				this.label = label;
		}
	}
}
