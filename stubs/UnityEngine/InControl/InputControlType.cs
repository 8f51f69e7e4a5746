// Stands in for the InControl input asset: the controller button names the app sends to the console.
namespace InControl
{
    public enum InputControlType
    {
        None = 0,
        LeftTrigger = 1,
        Action1 = 2,
        Action2 = 3,
        Action3 = 4,
        Action4 = 5,
        Options = 6
    }
}
