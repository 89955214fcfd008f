// Stand-in for Unity's UnityEditor: the game's editor helpers (GUILayoutx, IconGizmos) import the namespace but call only UnityEngine GUI code.
namespace UnityEditor
{
	// a namespace of another assembly exists for `using` only through a type in it: this one carries it
	public static class EditorGUIUtility
	{
	}
}
