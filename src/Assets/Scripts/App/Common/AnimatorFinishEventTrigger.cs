/*
 * Raises OnFinishAnimation with a clip's name whenever a clip of the attached Animator reaches its
 * end. In Awake it adds an animation event at each clip's length. An Animator with a controller
 * must be on the same GameObject.
 */
using System;
using UnityEngine;

namespace App.Common
{
    public class AnimatorFinishEventTrigger : MonoBehaviour
    {
        public event Action<string> OnFinishAnimation;

        void Awake()
        {
            var controller = GetComponent<Animator>().runtimeAnimatorController;
            var name = new Action<string>(OnFinishAnimationTrigger).Method.Name;

            foreach (var clip in controller.animationClips)
            {
                // Skips clips that already carry this event for their own name, so clips visited
                // again do not get a second one.
                if (Array.Exists(clip.events, x => x.functionName == name && x.stringParameter == clip.name)) continue;
                var e = new AnimationEvent();
                e.functionName = name;
                e.stringParameter = clip.name;
                e.time = clip.length;
                clip.AddEvent(e);
            }
        }

        private void OnFinishAnimationTrigger(string name)
        {
            if (OnFinishAnimation != null)
            {
                OnFinishAnimation(name);
            }
        }
    }
}
