/*
 * Sums localPosition from target up through each parent to relativeTarget, including
 * relativeTarget's own; rotation and scale are ignored.
 */
using UnityEngine;

namespace App.Util
{
	public static class MonsumUIUtils
	{
	    public static Vector3 GetLocalPosRelativeParent(this Transform target, Transform relativeTarget)
	    {
	        var localPos = target.localPosition;

	        if(target != relativeTarget)
	        {
	            localPos += GetLocalPosRelativeParent(target.parent, relativeTarget);
	        }

	        return localPos;
	    }
	}
}
