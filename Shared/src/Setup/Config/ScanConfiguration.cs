/*
 * Builds the camera scanner configuration for an order by laying values over a blank instance in
 * which every value is unset. Get starts from the app settings. It then lays the order's
 * parameters and the user's saved setup on top, in an order that CameraOverrideUserSetup decides.
 * Each layer is first copied into a fresh instance by one of the read overloads and merged by
 * apply, which copies only the values that layer sets, so a later layer wins field by field. The
 * user's setup is loaded from and saved to an XML file through the nested serializer.
 */
using CameraScan;
using Shared.FileSystem;
using Shared.Ordering.Auxiliary;
using Shared.Ordering.Headers;
using Shared.ServiceInterfaces;
using Xamarin.Forms;

namespace Shared.Setup.Config
{

    /// <summary>
    /// Camera scanner tuning. A value of -1 (None for quality, null for text) is unset and leaves
    /// the scanner's own default. The configuration in effect for an order layers the settings, the
    /// order parameters and the user's own setup from CameraConfig.
    /// </summary>
    public class ScanConfiguration
    {
        /// <summary>
        /// apply treats a float or int as set whenever it is greater than -1. So 0 is a real value
        /// that overrides an earlier layer, while -1 or anything lower is skipped.
        /// </summary>
        public float ScannerWindowHeight { get; set; } = -1f;
        public float MarginLeft { get; set; } = -1f;
        public float MarginRight { get; set; } = -1f;
        public float MarginTop { get; set; } = -1f;
        public float MarginBottom { get; set; } = -1f;
        public float TargetRadius { get; set; } = -1f;
        public int MillisBetweenCapture { get; set; } = -1;
        public int DuplicateRejectionMillis { get; set; } = -1;
        public int ReadRedundancy { get; set; } = -1;
        public int MinimumLength { get; set; } = -1;
        public int CaptureHeightPixels { get; set; } = -1;
        /// <summary>
        /// Quality counts as set whenever it differs from None, and any other member overrides an
        /// earlier layer.
        /// </summary>
        public ScanConfigurationQuality ScanCameraQuality { get; set; } = ScanConfigurationQuality.None;
        public int PureBarcode { get; set; } = -1;
        public int TryHarder { get; set; } = -1;
        /// <summary>
        /// The string values count as set only when they are neither null nor empty, so no layer
        /// can clear a string that an earlier layer set.
        /// </summary>
        public string AllowedLengths { get; set; }
        public int FocusMode { get; set; } = -1;
        public string CharacterSet { get; set; }
        public string PossibleFormats { get; set; }
        public int UseCode39Extended { get; set; } = -1;
        public int UseCode39RelaxedExtended { get; set; } = -1;
        public int AssumeCode39CheckDigit { get; set; } = -1;
        public int ReturnCodabarStartEnd { get; set; } = -1;
        public int AssumeGS1 { get; set; } = -1;
        public int AssumeMSICheckDigit { get; set; } = -1;

        /// <summary>
        /// The file path is built on each Load or Save call from the platform IFileSystem service's
        /// Path, so that service must be registered with DependencyService before the user setup is
        /// read or written.
        /// </summary>
        private class Serializer : FileSerializer<ScanConfiguration>
        {
            protected override string Path => DependencyService.Get<IFileSystem>().Path + "/scanconfig.xml";
        }

        /// <summary>
        /// The user's own setup, or null when none was saved.
        /// </summary>
        public static ScanConfiguration GetUser()
        {
            return new Serializer().Load();
        }

        public static void Save(ScanConfiguration configuration)
        {
            // Whatever is saved here is what GetUser returns next, and Get lays it over the
            // settings on every later call.
            new Serializer().Save(configuration);
        }

        /// <summary>
        /// Settings first, then the order's parameters, then the user's setup; the order's
        /// parameters win over the user's setup when they say "override user camera setup".
        /// </summary>
        public static ScanConfiguration Get(Order order)
        {
            // Every field starts unset, so the settings layer fills only what it sets and the rest
            // stay unset for the scanner's defaults.
            var configuration = new ScanConfiguration();
            configuration.apply(read(new SettingsReader(Settings.Instance)));

            // A null order gives null parameters, leaving only the settings and the user setup.
            ParameterReader parameters = order?.ParameterReader;
            ScanConfiguration user = GetUser();
            bool orderWins = parameters != null && parameters.CameraOverrideUserSetup;

            // Example: settings MarginLeft 10, order 20, user 30. Without the override the order
            // goes before the user and the result is 30; with it, the order is applied last and
            // the result is 20. If the user leaves MarginLeft unset, the result is 20 either way.
            if (parameters != null && !orderWins) configuration.apply(read(parameters));
            if (user != null) configuration.apply(user);
            // Applied after the user layer only when the override holds, so the order's set values
            // replace the user's, while fields the order leaves unset keep the user's values.
            if (orderWins) configuration.apply(read(parameters));

            return configuration;
        }

        /// <summary>
        /// Takes every value that the other configuration sets.
        /// </summary>
        private void apply(ScanConfiguration other)
        {
            // Each line copies one value only when the other configuration sets it, using the same
            // markers as the property defaults. A property added to the class needs a line here
            // and in both read methods, or it never passes through the layers.
            if (other.ScannerWindowHeight > -1f) ScannerWindowHeight = other.ScannerWindowHeight;
            if (other.MarginLeft > -1f) MarginLeft = other.MarginLeft;
            if (other.MarginRight > -1f) MarginRight = other.MarginRight;
            if (other.MarginTop > -1f) MarginTop = other.MarginTop;
            if (other.MarginBottom > -1f) MarginBottom = other.MarginBottom;
            if (other.TargetRadius > -1f) TargetRadius = other.TargetRadius;
            if (other.MillisBetweenCapture > -1) MillisBetweenCapture = other.MillisBetweenCapture;
            if (other.DuplicateRejectionMillis > -1) DuplicateRejectionMillis = other.DuplicateRejectionMillis;
            if (other.ReadRedundancy > -1) ReadRedundancy = other.ReadRedundancy;
            if (other.MinimumLength > -1) MinimumLength = other.MinimumLength;
            if (other.CaptureHeightPixels > -1) CaptureHeightPixels = other.CaptureHeightPixels;
            if (other.ScanCameraQuality != ScanConfigurationQuality.None) ScanCameraQuality = other.ScanCameraQuality;
            if (other.PureBarcode > -1) PureBarcode = other.PureBarcode;
            if (other.TryHarder > -1) TryHarder = other.TryHarder;
            if (!string.IsNullOrEmpty(other.AllowedLengths)) AllowedLengths = other.AllowedLengths;
            if (other.FocusMode > -1) FocusMode = other.FocusMode;
            if (!string.IsNullOrEmpty(other.CharacterSet)) CharacterSet = other.CharacterSet;
            if (!string.IsNullOrEmpty(other.PossibleFormats)) PossibleFormats = other.PossibleFormats;
            if (other.UseCode39Extended > -1) UseCode39Extended = other.UseCode39Extended;
            if (other.UseCode39RelaxedExtended > -1) UseCode39RelaxedExtended = other.UseCode39RelaxedExtended;
            if (other.AssumeCode39CheckDigit > -1) AssumeCode39CheckDigit = other.AssumeCode39CheckDigit;
            if (other.ReturnCodabarStartEnd > -1) ReturnCodabarStartEnd = other.ReturnCodabarStartEnd;
            if (other.AssumeGS1 > -1) AssumeGS1 = other.AssumeGS1;
            if (other.AssumeMSICheckDigit > -1) AssumeMSICheckDigit = other.AssumeMSICheckDigit;
        }

        /// <summary>
        /// Copies the settings reader's camera values field for field; apply then decides from each
        /// copied value whether it is set.
        /// </summary>
        private static ScanConfiguration read(SettingsReader reader)
        {
            return new ScanConfiguration
            {
                ScannerWindowHeight = reader.CameraFrameHeight,
                MarginLeft = reader.CameraMarginLeft,
                MarginRight = reader.CameraMarginRight,
                MarginTop = reader.CameraMarginTop,
                MarginBottom = reader.CameraMarginBottom,
                TargetRadius = reader.CameraTargetRadius,
                MillisBetweenCapture = (int)reader.CameraInterscanDelay,
                DuplicateRejectionMillis = (int)reader.CameraRepeatDelay,
                ReadRedundancy = reader.CameraScanRedundancy,
                MinimumLength = reader.CameraScanMinimumLength,
                CaptureHeightPixels = reader.CameraReadHeight,
                ScanCameraQuality = reader.CameraQuality,
                PureBarcode = reader.CameraPureBarcode,
                TryHarder = reader.CameraTryHarder,
                AllowedLengths = reader.CameraLengths,
                FocusMode = reader.CameraFocusMode,
                CharacterSet = reader.CameraCharacterSet,
                PossibleFormats = reader.CameraPossibleFormats,
                UseCode39Extended = reader.CameraCode39Extended,
                UseCode39RelaxedExtended = reader.CameraCode39Relaxed,
                AssumeCode39CheckDigit = reader.CameraAssume39CD,
                ReturnCodabarStartEnd = reader.CameraCodabarSE,
                AssumeGS1 = reader.CameraAssumeGS1,
                AssumeMSICheckDigit = reader.CameraAssumeMSICD
            };
        }

        /// <summary>
        /// Maps the order's parameters with exactly the same field pairing as the settings
        /// overload, so both layers feed the same properties. A change to one mapping must be made
        /// in the other too.
        /// </summary>
        private static ScanConfiguration read(ParameterReader reader)
        {
            return new ScanConfiguration
            {
                ScannerWindowHeight = reader.CameraFrameHeight,
                MarginLeft = reader.CameraMarginLeft,
                MarginRight = reader.CameraMarginRight,
                MarginTop = reader.CameraMarginTop,
                MarginBottom = reader.CameraMarginBottom,
                TargetRadius = reader.CameraTargetRadius,
                MillisBetweenCapture = (int)reader.CameraInterscanDelay,
                DuplicateRejectionMillis = (int)reader.CameraRepeatDelay,
                ReadRedundancy = reader.CameraScanRedundancy,
                MinimumLength = reader.CameraScanMinimumLength,
                CaptureHeightPixels = reader.CameraReadHeight,
                ScanCameraQuality = reader.CameraQuality,
                PureBarcode = reader.CameraPureBarcode,
                TryHarder = reader.CameraTryHarder,
                AllowedLengths = reader.CameraLengths,
                FocusMode = reader.CameraFocusMode,
                CharacterSet = reader.CameraCharacterSet,
                PossibleFormats = reader.CameraPossibleFormats,
                UseCode39Extended = reader.CameraCode39Extended,
                UseCode39RelaxedExtended = reader.CameraCode39Relaxed,
                AssumeCode39CheckDigit = reader.CameraAssume39CD,
                ReturnCodabarStartEnd = reader.CameraCodabarSE,
                AssumeGS1 = reader.CameraAssumeGS1,
                AssumeMSICheckDigit = reader.CameraAssumeMSICD
            };
        }
    }

}
