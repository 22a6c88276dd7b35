// Stands in for UnityEngine.EventSystems (uGUI's event system: none runs here) and GUIUtility's clipboard.
namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour
	{
		public static EventSystem current { get; set; }
		public bool IsPointerOverGameObject() { return false; }
		public bool IsPointerOverGameObject(int pointerId) { return false; }
	}
}

namespace UnityEngine
{
	public static class GUIUtility
	{
		public static string systemCopyBuffer { get; set; }
	}
}
