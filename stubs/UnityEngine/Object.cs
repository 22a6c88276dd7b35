// Stands in for UnityEngine.Object, the root of the engine's object model.
namespace UnityEngine
{
	public class Object
	{
	}
}
