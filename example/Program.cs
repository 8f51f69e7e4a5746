// Stands in for Unity's player starting the boot scene: the scene's one object is the boot prefab
// from Resources; then the engine stand-in runs the frames and reads the user's typed input.
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        Object.Instantiate(Resources.Load<GameObject>("Boot"));
        return Host.Run(System.Console.In, System.Console.Out);
    }
}
