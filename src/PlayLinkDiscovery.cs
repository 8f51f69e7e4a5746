using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class PlayLinkDiscovery
{
#if !UNITY_EDITOR && UNITY_ANDROID
    static AndroidJavaClass NativeClass;

    static AndroidJavaObject NativeObjectInstance
    {
        get { return NativeClass.CallStatic<AndroidJavaObject>("getInstance"); }
    }
#endif

    public static void Init()
    {
#if !UNITY_EDITOR && UNITY_ANDROID
        NativeClass = new AndroidJavaClass("com.allalor.battleshipplaylink.ps4companionutilplugin.PS4Discovery");
        NativeClass.CallStatic("start", MonoSingleton<PlayLinkManager>.Instance.name.Replace("(Clone)", string.Empty));
#endif
    }

    public static IEnumerator Discover()
    {
#if !UNITY_EDITOR && UNITY_ANDROID
        yield return new WaitForSeconds(1.0f);
        NativeObjectInstance.Call("initDiscovery");
#endif
        yield return null;
    }
}
