// Stand-in for Xam.Plugin.Media (not served here): this machine has no camera, so none is available and no photo can be taken.
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MachineMedia();
    }

    class MachineMedia : IMedia
    {
        public bool IsCameraAvailable => false;
        public bool IsTakePhotoSupported => false;
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
    }
}
