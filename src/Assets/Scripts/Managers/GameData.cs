/*
 * Forwards GameData.GlobalsBridge.Instance to the global GlobalsBridge instance, so code inside
 * this namespace reaches it under the same name.
 */
namespace GameData
{
	public static class GlobalsBridge
	{
		public static global::GlobalsBridge.GlobalsBridgeImpl Instance { get { return global::GlobalsBridge.Instance; } }
	}
}
