/*
 * Implemented by anything that draws its own debug output when asked.
 */
namespace Cyrotor.Unity.Debug
{
    public interface IDebugDisplayer
    {
        void DrawDebug();
    }
}
