// Stand-in for uniSWF's CEvent: an event with its type and the object it was dispatched from.
namespace pumpkin.events
{
	public class CEvent
	{
		public string type { get; private set; }
		// The dispatcher whose listener is running, and the one the event was dispatched on.
		public object currentTarget { get; set; }
		public object target { get; set; }

		public CEvent(string type)
		{
			this.type = type;
		}

		public override string ToString()
		{
			return "[CEvent type=\"" + type + "\"]";
		}
	}
}
