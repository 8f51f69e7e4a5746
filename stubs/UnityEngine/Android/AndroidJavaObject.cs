// Stands in for Unity's bridge to Android plug-ins (UnityEngine.AndroidJavaObject, AndroidJavaClass):
// objects hold their Java class name and pass their calls to the plug-in stand-in for that class
// (AndroidPlugins); a class with no stand-in does nothing. A call that returns an object gives an
// object of the same class, the way a plug-in's getInstance does.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args) { ClassName = className; }

        public string ClassName { get; }

        public void Call(string methodName, params object[] args) { AndroidPlugins.Call(ClassName, methodName, args); }

        public void CallStatic(string methodName, params object[] args) { AndroidPlugins.Call(ClassName, methodName, args); }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            if (typeof(ReturnType) == typeof(AndroidJavaObject))
                return (ReturnType)(object)new AndroidJavaObject(ClassName);
            object result = AndroidPlugins.Call(ClassName, methodName, args);
            return result is ReturnType ? (ReturnType)result : default(ReturnType);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
