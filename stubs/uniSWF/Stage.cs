// Stand-in for uniSWF's Stage: the root of the clips that the overlay camera shows.
namespace pumpkin.display
{
	public class Stage : DisplayObjectContainer
	{
	}
}
