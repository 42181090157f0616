/*
 * Declares an internal class whose only member is an empty constructor.
 */
namespace ReasonLauncher
{
    using FabricGUI;

    internal class Rendering
    {
        public Rendering()
        { }
    }
}
