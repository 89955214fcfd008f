// Stand-in for the iTween plug-in: the name UnityEngine.iTween, which some game files use for the same API.
namespace UnityEngine
{
	public class iTween : global::iTween
	{
	}
}
