/*
 * Defines camera choice by side and a scan quality level in four steps starting at None.
 */
namespace CameraScan
{
    public enum CameraOptions
    {
        Rear = 0,
        Front = 1
    }

    public enum ScanConfigurationQuality
    {
        None = 0,
        Low = 1,
        Medium = 2,
        High = 3
    }
}
