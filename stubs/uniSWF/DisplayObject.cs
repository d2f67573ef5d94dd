// Stand-in for uniSWF's DisplayObject: where a thing stands on the stage, its scale, size and
// visibility; nothing is drawn.
using pumpkin.events;

namespace pumpkin.display
{
	public class DisplayObject : EventDispatcher
	{
		// The size at scale 1.
		protected float baseWidth, baseHeight;

		public string name { get; set; }
		public float x { get; set; }
		public float y { get; set; }
		public float scaleX { get; set; } = 1f;
		public float scaleY { get; set; } = 1f;
		public bool visible { get; set; } = true;
		public DisplayObjectContainer parent { get; internal set; }

		// Size at the current scale; setting it changes the scale.
		public virtual float width
		{
			get { return baseWidth * scaleX; }
			set { if (baseWidth != 0f) scaleX = value / baseWidth; }
		}

		public virtual float height
		{
			get { return baseHeight * scaleY; }
			set { if (baseHeight != 0f) scaleY = value / baseHeight; }
		}
	}
}
