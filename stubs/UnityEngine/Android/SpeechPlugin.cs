// Stands in for the Android speech plug-in (Java class ...speech.pluginlibrary.TestPlugin) that
// VoiceManager calls: "promptSpeechInput" asks the device's speech recognizer, and what it heard goes
// back to the object named in "setReturnObject", method onActivityResult, as the recognized texts
// joined by '~'. Here the recognizer hears the words last typed with the host's "say"; each prompt
// takes them once, and a prompt with nothing said gives no result, as when the recognizer hears
// nothing.
namespace UnityEngine
{
    internal sealed class SpeechPlugin : AndroidPlugin
    {
        string mReturnObject;
        string mQuestion;

        internal override object Call(string methodName, object[] args)
        {
            switch (methodName)
            {
                case "setReturnObject":
                    mReturnObject = (string)args[0];
                    break;
                case "setMaxResults":
                    // The typed words are a single result, within any maximum.
                    break;
                case "changeQuestion":
                    mQuestion = (string)args[0];
                    break;
                case "promptSpeechInput":
                    string words = Host.SpokenWords;
                    Host.SpokenWords = null;
                    Debug.Log("Speech prompt: " + mQuestion + (string.IsNullOrEmpty(words) ? " (nothing heard)" : " heard: " + words));
                    if (!string.IsNullOrEmpty(words))
                        AndroidPlugins.SendMessage(mReturnObject, "onActivityResult", words);
                    break;
            }
            return null;
        }
    }
}
