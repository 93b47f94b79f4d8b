/*
 * Declares a single parameterless call that requests a camera image; nothing is returned.
 */
namespace JalbeNex.Interfaces
{
    public interface IMediaCamera
    {
        void GetCameraImage();
    }
}
