// Stand-in for uniSWF's MovieClipOverlayCameraBehaviour: holds the stage and plays its clips one
// frame per engine frame; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using pumpkin.display;
using UnityEngine;

namespace pumpkin.swf
{
	public class MovieClipOverlayCameraBehaviour : MonoBehaviour
	{
		public static string overlayCameraName;
		static MovieClipOverlayCameraBehaviour _instance;
		Stage _stage;

		// Made on first use (and again once destroyed) on a new GameObject named overlayCameraName.
		public static MovieClipOverlayCameraBehaviour instance
		{
			get
			{
				if (_instance == null)
					_instance = new GameObject(overlayCameraName ?? "UICamera").AddComponent<MovieClipOverlayCameraBehaviour>();
				return _instance;
			}
		}

		public Stage stage
		{
			get { return _stage ?? (_stage = new Stage()); }
		}

		// Moves every playing clip on the stage on one frame. The tree is walked from a snapshot,
		// parents first; a clip that a frame script took off the stage meanwhile is skipped. An
		// exception in a frame script doesn't hold up the other clips; the first is rethrown after.
		void Update()
		{
			var clips = new List<MovieClip>();
			Collect(stage, clips);
			Exception first = null;
			foreach (var mc in clips)
			{
				if (!mc.isPlaying || !IsOnStage(mc))
					continue;
				try { mc.Advance(); }
				catch (Exception e) { if (first == null) first = e; }
			}
			if (first != null)
				ExceptionDispatchInfo.Capture(first).Throw();
		}

		static void Collect(DisplayObjectContainer container, List<MovieClip> into)
		{
			for (int i = 0; i < container.numChildren; i++)
			{
				var child = container.getChildAt<DisplayObject>(i);
				if (child is MovieClip mc)
					into.Add(mc);
				if (child is DisplayObjectContainer c)
					Collect(c, into);
			}
		}

		bool IsOnStage(DisplayObject d)
		{
			for (; d != null; d = d.parent)
				if (d == _stage)
					return true;
			return false;
		}
	}
}
