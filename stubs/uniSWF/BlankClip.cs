// Stand-in for uniSWF's pumpkin namespace: the size and length of a blank placeholder clip,
// since the swf art is missing.
namespace pumpkin
{
	public static class BlankClip
	{
		// A blank clip is 10 × 10 at scale 1 (a 10-wide fill) and has 40 frames.
		public const float Size = 10f;
		public const int Frames = 40;
	}
}
