using System;

namespace GarraRel.Utility.Extensions
{
    /// <summary>
    /// Contains extension methods to make working with Action and Func easier.
    /// </summary>
    public static class ActionExtensions
    {
        /// <summary>
        /// Call an Action's delegate "Invoke()" method only if it's not null.
        /// </summary>
        /// <param name="aAction">The Action instance to call Invoke on.</param>
        public static void SafeInvoke(this System.Action aAction)
        {
            // The delegate is read once into the parameter. An event passed in therefore cannot
            // turn null between the check and the call. Exceptions from handlers propagate to the
            // caller.
            if (aAction == null)
            {
                return;
            }
            aAction();
        }

        /// <summary>
        /// Call an Action's delegate "Invoke()" method only if it's not null.
        /// </summary>
        /// <param name="aAction">The Action instance to call Invoke on.</param>
        public static void SafeInvoke<T1>(this System.Action<T1> aAction, T1 aArg1)
        {
            // Same null rule as the parameterless overload.
            if (aAction == null)
            {
                return;
            }
            aAction(aArg1);
        }

        /// <summary>
        /// Call an Action's delegate "Invoke()" method only if it's not null.
        /// </summary>
        /// <param name="aAction">The Action instance to call Invoke on.</param>
        public static void SafeInvoke<T1, T2>(this System.Action<T1, T2> aAction, T1 aArg1, T2 aArg2)
        {
            // Same null rule as the parameterless overload.
            if (aAction == null)
            {
                return;
            }
            aAction(aArg1, aArg2);
        }

        /// <summary>
        /// Call an Action's delegate "Invoke()" method only if it's not null.
        /// </summary>
        /// <param name="aAction">The Action instance to call Invoke on.</param>
        public static void SafeInvoke<T1, T2, T3>(this System.Action<T1, T2, T3> aAction, T1 aArg1, T2 aArg2, T3 aArg3)
        {
            // Same null rule as the parameterless overload.
            if (aAction == null)
            {
                return;
            }
            aAction(aArg1, aArg2, aArg3);
        }
    }
}
