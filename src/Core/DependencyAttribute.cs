/*
 * Class attribute that stores the types given to its constructor and returns that same array
 * through Dependencies; with no arguments the array is empty.
 */
using System;

namespace Core
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DependencyAttribute : Attribute
    {
        private readonly Type[] mDependency;
        public DependencyAttribute(params Type[] aDependencyList)
        {
            mDependency = aDependencyList;
        }

        public Type[] Dependencies
        {
            get
            {
                return mDependency;
            }
        }
    }
}
