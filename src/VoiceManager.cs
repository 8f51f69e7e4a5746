/*
 * Starts speech recognition through an Android Java plugin, passing it the receiving object's
 * name, a cap of three results and the prompt text before showing the prompt.
 */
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
        AndroidJavaClass speechPlugin = new AndroidJavaClass("com.plugin.speech.pluginlibrary.TestPlugin");

        speechPlugin.CallStatic("setReturnObject", new object[] { "VoiceManager" });
        speechPlugin.CallStatic("setMaxResults", new object[] { 3 });
        speechPlugin.CallStatic("changeQuestion", new object[] { "Fire at? (e.g. A3, C6, D10)" });
        speechPlugin.CallStatic("promptSpeechInput");
    }
}
