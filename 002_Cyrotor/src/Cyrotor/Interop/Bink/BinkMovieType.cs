/*
 * Three movie output kinds. With no explicit values, Overlay is 0 and is the default.
 */
namespace Cyrotor.Interop.Bink
{
    public enum BinkMovieType
    {
        Overlay,
        CPUTexture,
        GPUTexture
    }
}
