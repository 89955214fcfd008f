// Stand-in for Unity's UnityEditor: the game's editor helpers (GUILayoutx, IconGizmos) import the namespace but call only UnityEngine GUI code.
namespace UnityEditor
{
	public static class EditorGUIUtility
	{
	}
}
