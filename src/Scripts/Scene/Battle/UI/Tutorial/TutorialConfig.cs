/*
 * Serializable tutorial data edited in the inspector: a list of steps, each with a title and its
 * action messages, plus a colour for each step status.
 */
using System;
using System.Linq;
using UnityEngine;

namespace App.Scene.Battle.UI.Tutorial
{
    [Serializable]
    public class TutorialConfig
    {
        [Serializable]
        public class StatusColor
        {
            public StepStatus status;
            public Color color;
        }
        public StatusColor[] statusColors;
        public Step[] steps;

        public Color GetStatusColor(StepStatus status)
        {
            // Returns the colour of the first entry with that status, and throws
            // InvalidOperationException if no entry has it.
            return statusColors.First(x => x.status == status).color;
        }
    }

    [Serializable]
    public class Step
    {
        public string title;
        public ActionMessage[] actionMessages;
        /// <summary>
        /// Hidden from the inspector but still serialized.
        /// </summary>
        [HideInInspector]
        public StepStatus status;
    }

    [Serializable]
    public class ActionMessage
    {
        public string message;
        public EffectType effectType;
        public ActionSkip actionSkip;
    }
}
