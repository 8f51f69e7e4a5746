using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace GarraRel.Utility.Extensions
{
    public static class AnimatorExtensions
    {
        /// <summary>
        /// Trigger names are cached per Animator on the first query and reused for every later
        /// query on that Animator; an entry goes once its Animator is no longer referenced.
        /// </summary>
        private static readonly ConditionalWeakTable<Animator, HashSet<string>> s_AnimatorTriggerNames = new ConditionalWeakTable<Animator, HashSet<string>>();

        public static bool HasTrigger(this Animator aAnimator, string aName)
        {
            if (aAnimator == null)
            {
                return false;
            }

            HashSet<string> triggerNames;
            if (!s_AnimatorTriggerNames.TryGetValue(aAnimator, out triggerNames))
            {
                triggerNames = new HashSet<string>();
                for (int i = 0; i < aAnimator.parameterCount; i++)
                {
                    if (aAnimator.GetParameter(i).type == AnimatorControllerParameterType.Trigger)
                    {
                        triggerNames.Add(aAnimator.GetParameter(i).name);
                    }
                }
                s_AnimatorTriggerNames.Add(aAnimator, triggerNames);
            }

            return triggerNames.Contains(aName);
        }
    }
}
