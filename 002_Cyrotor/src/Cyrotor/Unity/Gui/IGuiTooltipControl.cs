/*
 * Internal service that loads and unloads tooltips.
 */
namespace Cyrotor.Unity.Gui
{
    using Cyrotor.Unity.Framework;

    internal interface IGuiTooltipControl : IService
    {
        void LoadTooltips();

        void UnloadTooltips();
    }
}
