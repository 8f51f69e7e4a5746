// Stands in for Unity's bridge to Android plug-ins (UnityEngine.AndroidJavaObject, AndroidJavaClass):
// objects hold their Java class name; calls reach no plug-in. A call that returns an object gives
// an object of the same class, the way a plug-in's getInstance does.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args) { ClassName = className; }

        public string ClassName { get; }

        public void Call(string methodName, params object[] args) { }

        public void CallStatic(string methodName, params object[] args) { }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            if (typeof(ReturnType) == typeof(AndroidJavaObject))
                return (ReturnType)(object)new AndroidJavaObject(ClassName);
            return default(ReturnType);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
