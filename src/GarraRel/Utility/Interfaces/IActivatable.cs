namespace GarraRel.Utility.Interfaces
{
    /// <summary>
    /// Two-step activation: the Pre calls start an activation or deactivation, the others finish
    /// it once any transition has played.
    /// </summary>
    public interface IActivatable
    {
        void PreActivate();

        void Activate();

        void PreDeactivate();

        void Deactivate();
    }
}
