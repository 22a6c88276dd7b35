/*
 * Adds to the XorShift32 generator conversions of its 32-bit output to doubles, floats and bounded
 * integers. It implements the Generator interface by delegating to genrand_uint32 and
 * init_genrand. The file also declares the SpriteStudio callback delegate signatures and the enums
 * that name part, collision, color, interpolation, vertex and texture kinds.
 */
using System;

public static partial class Library_SpriteStudio
{
	public static partial class Utility
	{
		public static partial class Random
		{
			public partial class XorShift32 : Generator
			{
				// Public Functions.
				public double genrand_real1()
				{
					// Divides by 2^32-1, so the range is [0, 1] and the largest output maps to
					// exactly 1.0.
					return (double)genrand_uint32() * (1.0 / 4294967295.0);   // 2^32-1
				}

				public double genrand_real2()
				{
					// Divides by 2^32, so the range is [0, 1), excluding 1.
					return (double)genrand_uint32() * (1.0 / 4294967296.0);   // 2^32
				}

				public int genrand_N(int iN)
				{
					// Scales into [0, iN) and truncates: with iN = 6, an output of 2^31 gives 0.5
					// * 6 = 3.
					return (int)((double)genrand_uint32() * ((double)iN / ((double)((uint)0xffffffff) + 1.0))); 
				}

				// Interface Function.
				public uint[] ListSeed
				{
					// This generator has no seed list and returns null.
					get { return (null); }
				}

				public void InitSeed(uint Seed)
				{
					init_genrand(Seed);
				}

				public uint RandomUint32()
				{
					return (genrand_uint32());
				}

				public double RandomDouble(double Limit)
				{
					// Same scaling as genrand_N but without truncation: [0, Limit).
					return ((double)genrand_uint32() * (Limit / ((double)((uint)0xffffffff) + 1.0)));
				}

				public float RandomFloat(float Limit)
				{
					// Computed in float; near the top of the uint range the value rounds to 2^32,
					// so the result can equal Limit.
					return ((float)genrand_uint32() * (Limit / ((float)((uint)0xffffffff) + 1.0f)));
				}

				public int RandomN(int Limit)
				{
					return (genrand_N(Limit));
				}
			}

			public interface Generator
			{
				uint[] ListSeed
				{
					get;
				}

				void InitSeed(uint Seed);
				uint RandomUint32();
				/// <summary>
				/// Default values come from the static type used at the call site: calls made
				/// through Generator get 1.0, while calls made directly on XorShift32 must pass
				/// Limit.
				/// </summary>
				double RandomDouble(double Limit=1.0f);
				float RandomFloat(float Limit=1.0f);
				int RandomN(int Limit);
			}
		}
	}

	public delegate void FunctionCallBackCollider(Script_SpriteStudio_Root InstanceRoot, string PartsName, int PartsID, UnityEngine.Collider Self, UnityEngine.Collider Pair);
	public delegate void FunctionCallBackCollision(Script_SpriteStudio_Root InstanceRoot, string PartsName, int PartsID, UnityEngine.Collider Self, UnityEngine.Collision Contacts);
	public delegate bool FunctionCallBackPlayEnd(Script_SpriteStudio_Root InstanceRoot, UnityEngine.GameObject ObjectControl);
	public delegate bool FunctionCallBackPlayEndEffect(Script_SpriteStudio_RootEffect InstanceRoot);
	public delegate void FunctionCallBackUserData(Script_SpriteStudio_Root InstanceRoot, string PartsName, int PartsID, int AnimationNo, int FrameNoDecode, int FrameNoKeyData, Library_SpriteStudio.Data.AttributeUserData Data, bool FlagWayBack);

	public enum KindCollision
	{
		NON = 0,
		SQUARE,
		AABB,
		CIRCLE,
		CIRCLE_SCALEMINIMUM,
		CIRCLE_SCALEMAXIMUM,
	}

	public enum KindColorBound
	{
		NON = 0,
		OVERALL,
		VERTEX,
	}

	public enum KindColorLabel
	{
		NON = 0,
		RED,
		ORANGE,
		YELLOW,
		GREEN,
		BLUE,
		VIOLET,
		GRAY,
	}

	public enum KindColorOperation
	{
		NON = 0,
		MIX,
		ADD,
		SUB,
		MUL,
		TERMINATOR,
	}

	public enum KindColorOperationEffect
	{
		NON = 0,
		MIX,
		ADD,
		ADD2,
		/// <summary>
		/// TERMINATOR_KIND shares the value 3 with ADD2, while TERMINATOR is 4.
		/// </summary>
		TERMINATOR_KIND = ADD2,
		TERMINATOR = 4,
	}

	public enum KindFilterTexture
	{
		NEAREST = 0,
		LINEAR,
	}

	public enum KindFormat
	{
		PLAIN = 0,
		FIX,
	}

	public enum KindInterpolation
	{
		NON = 0,
		LINEAR,
		HERMITE,
		BEZIER,
		ACCELERATE,
		DECELERATE,
	}

	public enum KindLabelAnimationReserved
	{
		START = 0,
		END,
		TERMINATOR,
		/// <summary>
		/// INDEX_RESERVED = 0x10000000 is kept well apart from START (0), END (1) and TERMINATOR
		/// (2).
		/// </summary>
		INDEX_RESERVED = 0x10000000,
	}

	public enum KindParts
	{
		NON = -1,
		ROOT = 0,
		NULL,
		NORMAL_TRIANGLE2,
		NORMAL_TRIANGLE4,
		INSTANCE,
		EFFECT,
		TERMINATOR,
		/// <summary>
		/// NORMAL shares the value 6 with TERMINATOR, after ROOT 0 through EFFECT 5.
		/// </summary>
		NORMAL = TERMINATOR,
	}

	public enum KindPartsEffect
	{
		NON = -1,
		ROOT = 0,
		EMITTER,
		PARTICLE,
		TERMINATOR,
	}

	public enum KindVertexNo
	{
		LU = 0,
		RU,
		RD,
		LD,
		C,
		TERMINATOR4,
		/// <summary>
		/// The corners LU to LD are 0 to 3; TERMINATOR2 equals C (4) and counts the corners only,
		/// while TERMINATOR4 (5) also counts the center.
		/// </summary>
		TERMINATOR2 = C,
	}

	public enum KindWrapTexture
	{
		CLAMP = 0,
		REPEAT,
		MIRROR,
	}
}
