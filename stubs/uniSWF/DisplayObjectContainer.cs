// Stand-in for uniSWF's DisplayObjectContainer: children in draw order (later = on top); a named
// child that the missing swf art would hold is made blank on first ask.
using System;
using System.Collections.Generic;

namespace pumpkin.display
{
	public class DisplayObjectContainer : DisplayObject
	{
		readonly List<DisplayObject> children = new List<DisplayObject>();

		public int numChildren
		{
			get { return children.Count; }
		}

		public DisplayObject addChild(DisplayObject child)
		{
			return addChildAt(child, int.MaxValue);
		}

		// Puts child at index (clamped to 0..numChildren), taking it first from where it was.
		public DisplayObject addChildAt(DisplayObject child, int index)
		{
			if (child == null)
				throw new ArgumentNullException(nameof(child));
			for (DisplayObject d = this; d != null; d = d.parent)
				if (d == child)
					throw new ArgumentException("A display object can't be added to itself or to its own child.");
			if (child.parent != null)
				child.parent.removeChild(child);
			index = Math.Max(0, Math.Min(index, children.Count));
			children.Insert(index, child);
			child.parent = this;
			return child;
		}

		// A child that isn't there is left alone.
		public DisplayObject removeChild(DisplayObject child)
		{
			if (child != null && children.Remove(child))
				child.parent = null;
			return child;
		}

		// The child at index (0 = bottom) as T, or null when it isn't a T; out of range throws.
		public T getChildAt<T>(int index) where T : DisplayObject
		{
			return children[index] as T;
		}

		// The first child of that name that is a T; if none, a blank T is made with that name and
		// added on top, as the swf's named instance would be.
		public T getChildByName<T>(string name) where T : DisplayObject, new()
		{
			foreach (var c in children)
				if (c.name == name && c is T found)
					return found;
			var made = new T();
			made.name = name;
			addChild(made);
			return made;
		}
	}
}
