namespace CameraScan
{
    /// <summary>
    /// One code read by the camera scanner; passed as the parameter of its ValueScannedCommand.
    /// </summary>
    public class ScanResult
    {
        public string Value { get; set; }
    }
}
