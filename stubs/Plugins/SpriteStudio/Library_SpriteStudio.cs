// Stands in for the rest of SpriteStudio 5's Library_SpriteStudio: user data of an animation key, the finding of a root part and the core of XorShift32.
using UnityEngine;

public static partial class Library_SpriteStudio
{
	public static partial class Data
	{
		public class AttributeUserData
		{
			public int Number;
			public string Text;
		}
	}

	public static partial class Utility
	{
		public static partial class Parts
		{
			// The root part on the control object or under it.
			public static Script_SpriteStudio_Root RootGetChild(GameObject gameObjectParent)
			{
				Script_SpriteStudio_Root root = gameObjectParent.GetComponentInChildren<Script_SpriteStudio_Root>();
				return root != null ? root : gameObjectParent.GetComponent<Script_SpriteStudio_Root>();
			}
		}

		public static partial class Random
		{
			// Marsaglia's xorshift generator (shifts 13, 17, 5).
			public partial class XorShift32
			{
				private uint state = 2463534242;

				private void init_genrand(uint seed) { this.state = seed != 0 ? seed : 2463534242; }

				private uint genrand_uint32()
				{
					uint x = this.state;
					x ^= x << 13;
					x ^= x >> 17;
					x ^= x << 5;
					return this.state = x;
				}
			}
		}
	}
}
