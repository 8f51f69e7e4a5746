using GarraRel;
using UnityEngine;

public class VoiceManager : MonoSingleton<VoiceManager>
{
    public void ActivateVoice()
    {
        ActivateVoiceAndroid();
    }

    private void ActivateVoiceAndroid()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.plugin.speech.pluginlibrary.TestPlugin");

        jc.CallStatic("setReturnObject", new object[] { "VoiceManager" });
        jc.CallStatic("setMaxResults", new object[] { 3 });
        jc.CallStatic("changeQuestion", new object[] { "Fire at? (e.g. A3, C6, D10)" });
        jc.CallStatic("promptSpeechInput");
    }
}
