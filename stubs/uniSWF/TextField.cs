// Stand-in for uniSWF's TextField: holds its text; nothing is drawn.
namespace pumpkin.text
{
	public class TextField : pumpkin.display.DisplayObject
	{
		string _text = "";

		public TextField()
		{
			baseWidth = 100f;
			baseHeight = 20f;
		}

		public string text
		{
			get { return _text; }
			set { _text = value ?? ""; }
		}

		public bool multiline { get; set; }

		// Setting the width sizes the field itself, not its scale.
		public override float width
		{
			get { return baseWidth * scaleX; }
			set { baseWidth = scaleX != 0f ? value / scaleX : value; }
		}
	}
}
