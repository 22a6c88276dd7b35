using UnityEngine;

namespace App.Util
{
	public class MonsumUIUtils
	{
		public MonsumUIUtils ()
		{
		}
	    public static Vector3 GetLocalPosRelativeParent(Transform target, Transform relativeTarget)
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
