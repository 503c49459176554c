/*
 * Implements a camera scanner settings page and its view model. For each scan option the page can
 * show a row with the value in effect for the order and an editable user override. The constructor
 * loads the effective configuration with ScanConfiguration.Get(order) and picks which rows appear
 * by looking for keywords in the CameraConfigOptions setting. It then pre-fills the edit fields
 * from the stored user configuration, skipping values that mark "unset". When the user leaves,
 * BackMethod turns every edit field back into a number or string, using -1 for blank, and saves a
 * new user configuration before the base back navigation runs.
 */
using System;
using System.Linq;
using Shared.Controls.Pages;
using Shared.Ordering.Headers;
using Shared.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Shared.ViewPopups.Scanners
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraConfig : MOBIContentPage
    {
        /// <summary>
        /// Builds the page for one order and binds it to a view model created with this page's
        /// Navigation, so the view model's back handling runs against this page's navigation stack.
        /// </summary>
        public CameraConfig(Order order)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // Leaving the page saves the user's scanner overrides.
            BindingContext = new CameraConfigViewModel(Navigation, order);
        }
    }

    // View Model

    public class CameraConfigViewModel : BaseViewModel
    {
        /// <summary>
        /// Effective configuration for the order, read once in the constructor. Every *Current
        /// property reads from it, and nothing here reloads it, so those values stay as they were
        /// when the page opened even after BackMethod saves new overrides.
        /// </summary>
        private Setup.Config.ScanConfiguration currentScanConfiguration;

        /// <summary>
        /// Each option has three members: a Visible flag set once in the constructor, an editable
        /// string holding the user override (null or blank means unset), and a read-only *Current
        /// string showing the effective value from currentScanConfiguration.
        /// </summary>
        public bool FrameHeightVisible { get; set; }
        public string FrameHeight { get; set; }
        /// <summary>
        /// The *Current getters format their value with ToString under the current culture, so the
        /// numbers display in the same format the user types into the matching edit field.
        /// </summary>
        public string FrameHeightCurrent
        {
            get
            {
                return currentScanConfiguration.ScannerWindowHeight.ToString();
            }
        }

        public bool MarginLeftVisible { get; set; }
        public string MarginLeft { get; set; }
        public string MarginLeftCurrent
        {
            get
            {
                return currentScanConfiguration.MarginLeft.ToString();
            }
        }

        public bool MarginRightVisible { get; set; }
        public string MarginRight { get; set; }
        public string MarginRightCurrent
        {
            get
            {
                return currentScanConfiguration.MarginRight.ToString();
            }
        }

        public bool MarginTopVisible { get; set; }
        public string MarginTop { get; set; }
        public string MarginTopCurrent
        {
            get
            {
                return currentScanConfiguration.MarginTop.ToString();
            }
        }

        public bool MarginBottomVisible { get; set; }
        public string MarginBottom { get; set; }
        public string MarginBottomCurrent
        {
            get
            {
                return currentScanConfiguration.MarginBottom.ToString();
            }
        }

        public bool TargetRadiusVisible { get; set; }
        public string TargetRadius { get; set; }
        public string TargetRadiusCurrent
        {
            get
            {
                return currentScanConfiguration.TargetRadius.ToString();
            }
        }

        public bool ReadIntervalVisible { get; set; }
        public string ReadInterval { get; set; }
        public string ReadIntervalCurrent
        {
            get
            {
                return currentScanConfiguration.MillisBetweenCapture.ToString();
            }
        }

        public bool DuplicateIntervalVisible { get; set; }
        public string DuplicateInterval { get; set; }
        public string DuplicateIntervalCurrent
        {
            get
            {
                return currentScanConfiguration.DuplicateRejectionMillis.ToString();
            }
        }

        public bool RedundancyVisible { get; set; }
        public string Redundancy { get; set; }
        public string RedundancyCurrent
        {
            get
            {
                return currentScanConfiguration.ReadRedundancy.ToString();
            }
        }

        public bool MinimumLengthVisible { get; set; }
        public string MinimumLength { get; set; }
        public string MinimumLengthCurrent
        {
            get
            {
                return currentScanConfiguration.MinimumLength.ToString();
            }
        }

        public bool PixelHeightVisible { get; set; }
        public string PixelHeight { get; set; }
        public string PixelHeightCurrent
        {
            get
            {
                return currentScanConfiguration.CaptureHeightPixels.ToString();
            }
        }

        public bool QualityVisible { get; set; }
        public string Quality { get; set; }
        public string QualityCurrent
        {
            get
            {
                // The quality enum is cast to int so the current value is shown as a number, the
                // same form the Quality field takes and BackMethod parses back with toConfigInt.
                return ((int)currentScanConfiguration.ScanCameraQuality).ToString();
            }
        }

        public bool PureBarcodeVisible { get; set; }
        public string PureBarcode { get; set; }
        public string PureBarcodeCurrent
        {
            get
            {
                return currentScanConfiguration.PureBarcode.ToString();
            }
        }

        public bool TryHarderVisible { get; set; }
        public string TryHarder { get; set; }
        public string TryHarderCurrent
        {
            get
            {
                return currentScanConfiguration.TryHarder.ToString();
            }
        }

        public bool AllowedLengthsVisible { get; set; }
        public string AllowedLengths { get; set; }
        public string AllowedLengthsCurrent
        {
            get
            {
                // Returned as-is, so a null AllowedLengths reaches the binding as null, unlike
                // CharacterSet and PossibleFormats below, which map null to an empty string.
                return currentScanConfiguration.AllowedLengths;
            }
        }

        public bool FocusModeVisible { get; set; }
        public string FocusMode { get; set; }
        public string FocusModeCurrent
        {
            get
            {
                return currentScanConfiguration.FocusMode.ToString();
            }
        }

        public bool CharacterSetVisible { get; set; }
        public string CharacterSet { get; set; }
        public string CharacterSetCurrent
        {
            get
            {
                // A null character set is shown as empty text instead of calling ToString on null.
                return currentScanConfiguration.CharacterSet == null ? "" : currentScanConfiguration.CharacterSet.ToString();
            }
        }

        public bool PossibleFormatsVisible { get; set; }
        public string PossibleFormats { get; set; }
        public string PossibleFormatsCurrent
        {
            get
            {
                return currentScanConfiguration.PossibleFormats == null ? "" : currentScanConfiguration.PossibleFormats.ToString();
            }
        }


        public bool Code39ExtendedVisible { get; set; }
        public string Code39Extended { get; set; }
        public string Code39ExtendedCurrent
        {
            get
            {
                return currentScanConfiguration.UseCode39Extended.ToString();
            }
        }

        public bool Code39RelaxedVisible { get; set; }
        public string Code39Relaxed { get; set; }
        public string Code39RelaxedCurrent
        {
            get
            {
                return currentScanConfiguration.UseCode39RelaxedExtended.ToString();
            }
        }

        public bool Code39CDVisible { get; set; }
        public string Code39CD { get; set; }
        public string Code39CDCurrent
        {
            get
            {
                return currentScanConfiguration.AssumeCode39CheckDigit.ToString();
            }
        }

        public bool CodabarSEVisible { get; set; }
        public string CodabarSE { get; set; }
        public string CodabarSECurrent
        {
            get
            {
                return currentScanConfiguration.ReturnCodabarStartEnd.ToString();
            }
        }

        public bool AssumeGS1Visible { get; set; }
        public string AssumeGS1 { get; set; }
        public string AssumeGS1Current
        {
            get
            {
                return currentScanConfiguration.AssumeGS1.ToString();
            }
        }

        public bool AssumeMSICDVisible { get; set; }
        public string AssumeMSICD { get; set; }
        public string AssumeMSICDCurrent
        {
            get
            {
                return currentScanConfiguration.AssumeMSICheckDigit.ToString();
            }
        }

        public CameraConfigViewModel(INavigation navigation, Order order) : base(navigation)
        {
            // Loaded first because every *Current getter dereferences this field.
            currentScanConfiguration = Setup.Config.ScanConfiguration.Get(order);

            var settingsReader = new Setup.SettingsReader(settings);
            // A missing options setting becomes an empty string, so each Contains call below
            // returns false and every option row stays hidden instead of throwing.
            var optionsString = settingsReader.CameraConfigOptions ?? "";

            // Each flag is a plain case-sensitive substring test with no delimiter parsing. For
            // example, an options string "frameheight,minlength,focus" shows only the frame
            // height, minimum length and focus mode rows, and any other text around a keyword
            // still matches.
            FrameHeightVisible = optionsString.Contains("frameheight");
            ReadIntervalVisible = optionsString.Contains("readinterval");
            DuplicateIntervalVisible = optionsString.Contains("dupeinterval");
            RedundancyVisible = optionsString.Contains("redundancy");
            MinimumLengthVisible = optionsString.Contains("minlength");
            PixelHeightVisible = optionsString.Contains("readheight");
            QualityVisible = optionsString.Contains("quality");
            PureBarcodeVisible = optionsString.Contains("purebarcode");
            TryHarderVisible = optionsString.Contains("tryhard");
            AllowedLengthsVisible = optionsString.Contains("lengths");
            FocusModeVisible = optionsString.Contains("focus");

            MarginLeftVisible = optionsString.Contains("marginleft");
            MarginRightVisible = optionsString.Contains("marginright");
            MarginTopVisible = optionsString.Contains("margintop");
            MarginBottomVisible = optionsString.Contains("marginbottom");
            TargetRadiusVisible = optionsString.Contains("targetradius");

            CharacterSetVisible = optionsString.Contains("characterset");
            PossibleFormatsVisible = optionsString.Contains("formats");

            Code39ExtendedVisible = optionsString.Contains("code39ext");
            Code39RelaxedVisible = optionsString.Contains("code39rel");
            Code39CDVisible = optionsString.Contains("code39cd");
            CodabarSEVisible = optionsString.Contains("codabarse");
            AssumeGS1Visible = optionsString.Contains("assumegs1");
            AssumeMSICDVisible = optionsString.Contains("assumemsicd");

            // When no user configuration is stored, every edit field stays null, and BackMethod
            // later saves each of them as -1 (unset).
            var userCameraConfig = Setup.Config.ScanConfiguration.GetUser();
            if (userCameraConfig != null)
            {
                // In the stored user configuration, -1 (or lower) marks a value the user never
                // set. Such values leave the field null so it shows blank rather than "-1". For
                // example, a stored ScannerWindowHeight of 0.4 gives "0.4", while -1 leaves
                // FrameHeight empty.
                if (userCameraConfig.ScannerWindowHeight > -1f) FrameHeight = userCameraConfig.ScannerWindowHeight.ToString();
                if (userCameraConfig.MarginLeft > -1f) MarginLeft = userCameraConfig.MarginLeft.ToString();
                if (userCameraConfig.MarginRight > -1f) MarginRight = userCameraConfig.MarginRight.ToString();
                if (userCameraConfig.MarginTop > -1f) MarginTop = userCameraConfig.MarginTop.ToString();
                if (userCameraConfig.MarginBottom > -1f) MarginBottom = userCameraConfig.MarginBottom.ToString();
                if (userCameraConfig.TargetRadius > -1f) TargetRadius = userCameraConfig.TargetRadius.ToString();
                if (userCameraConfig.MillisBetweenCapture > -1) ReadInterval = userCameraConfig.MillisBetweenCapture.ToString();
                if (userCameraConfig.DuplicateRejectionMillis > -1) DuplicateInterval = userCameraConfig.DuplicateRejectionMillis.ToString();
                if (userCameraConfig.ReadRedundancy > -1) Redundancy = userCameraConfig.ReadRedundancy.ToString();
                if (userCameraConfig.MinimumLength > -1) MinimumLength = userCameraConfig.MinimumLength.ToString();
                if (userCameraConfig.CaptureHeightPixels > -1) PixelHeight = userCameraConfig.CaptureHeightPixels.ToString();
                // Quality uses the enum's None member as its unset marker instead of -1.
                if (userCameraConfig.ScanCameraQuality != CameraScan.ScanConfigurationQuality.None) Quality = ((int)userCameraConfig.ScanCameraQuality).ToString();
                if (userCameraConfig.PureBarcode > -1) PureBarcode = userCameraConfig.PureBarcode.ToString();
                if (userCameraConfig.TryHarder > -1) TryHarder = userCameraConfig.TryHarder.ToString();
                // String options are copied without a check, because null already means unset for
                // them.
                AllowedLengths = userCameraConfig.AllowedLengths;
                if (userCameraConfig.FocusMode > -1) FocusMode = userCameraConfig.FocusMode.ToString();

                // more options
                CharacterSet = userCameraConfig.CharacterSet;
                PossibleFormats = userCameraConfig.PossibleFormats;
                if (userCameraConfig.UseCode39Extended > -1) Code39Extended = userCameraConfig.UseCode39Extended.ToString();
                if (userCameraConfig.UseCode39RelaxedExtended > -1) Code39Relaxed = userCameraConfig.UseCode39RelaxedExtended.ToString();
                if (userCameraConfig.AssumeCode39CheckDigit > -1) Code39CD = userCameraConfig.AssumeCode39CheckDigit.ToString();
                if (userCameraConfig.ReturnCodabarStartEnd > -1) CodabarSE = userCameraConfig.ReturnCodabarStartEnd.ToString();
                if (userCameraConfig.AssumeGS1 > -1) AssumeGS1 = userCameraConfig.AssumeGS1.ToString();
                if (userCameraConfig.AssumeMSICheckDigit > -1) AssumeMSICD = userCameraConfig.AssumeMSICheckDigit.ToString();
            }
        }

        /// <summary>
        /// Runs when the user leaves the page. It builds a fresh configuration from the edit fields
        /// only, so any ScanConfiguration member not assigned here keeps the default from its
        /// constructor. Save is called before base.BackMethod, so the overrides are stored before
        /// navigation moves on.
        /// </summary>
        public override void BackMethod()
        {
            // Save
            Setup.Config.ScanConfiguration newConfiguration = new Setup.Config.ScanConfiguration();
            newConfiguration.ScannerWindowHeight = toConfigFloat(FrameHeight);
            newConfiguration.MarginLeft = toConfigFloat(MarginLeft);
            newConfiguration.MarginRight = toConfigFloat(MarginRight);
            newConfiguration.MarginTop = toConfigFloat(MarginTop);
            newConfiguration.MarginBottom = toConfigFloat(MarginBottom);
            newConfiguration.TargetRadius = toConfigFloat(TargetRadius);
            newConfiguration.MillisBetweenCapture = toConfigInt(ReadInterval);
            newConfiguration.DuplicateRejectionMillis = toConfigInt(DuplicateInterval);
            newConfiguration.ReadRedundancy = toConfigInt(Redundancy);
            newConfiguration.MinimumLength = toConfigInt(MinimumLength);
            newConfiguration.CaptureHeightPixels = toConfigInt(PixelHeight);
            // Blank, zero, negative or unparseable text all end as None. For example, "" gives -1,
            // then None; "abc" parses to 0, then None; "2" gives enum value 2; "7" is clamped to 3
            // before the cast.
            int qualityInt = toConfigInt(Quality);
            if (qualityInt <= 0)
            {
                newConfiguration.ScanCameraQuality = CameraScan.ScanConfigurationQuality.None;
            } else
            {
                if (qualityInt < 1) qualityInt = 1;
                // Values above 3 are capped so the cast stays within the quality values this page
                // accepts.
                if (qualityInt > 3) qualityInt = 3;

                newConfiguration.ScanCameraQuality = (CameraScan.ScanConfigurationQuality)qualityInt;
            }
            newConfiguration.PureBarcode = toConfigInt(PureBarcode);
            newConfiguration.TryHarder = toConfigInt(TryHarder);
            // Free-text options are saved exactly as typed, with no trimming, so an emptied field
            // is stored as "" rather than null.
            newConfiguration.AllowedLengths = AllowedLengths;
            newConfiguration.FocusMode = toConfigInt(FocusMode);

            newConfiguration.CharacterSet = CharacterSet;
            newConfiguration.PossibleFormats = PossibleFormats;
            newConfiguration.UseCode39Extended = toConfigInt(Code39Extended);
            newConfiguration.UseCode39RelaxedExtended = toConfigInt(Code39Relaxed);
            newConfiguration.AssumeCode39CheckDigit = toConfigInt(Code39CD);
            newConfiguration.ReturnCodabarStartEnd = toConfigInt(CodabarSE);
            newConfiguration.AssumeGS1 = toConfigInt(AssumeGS1);
            newConfiguration.AssumeMSICheckDigit = toConfigInt(AssumeMSICD);

            Setup.Config.ScanConfiguration.Save(newConfiguration);

            base.BackMethod();
        }

        /// <summary>
        /// Turns an edit field into a stored integer. Null or whitespace-only text gives -1, the
        /// unset marker the constructor checks for. Any other text goes through int.TryParse, which
        /// yields 0 on failure, so "12.5" or "abc" saves as 0, not -1. Surrounding spaces are
        /// allowed, so " 42 " gives 42, and "-5" passes through as -5.
        /// </summary>
        private int toConfigInt(string value)
        {
            if (value == null) return -1;
            if (value.Trim() == "") return -1;

            int value2 = 0;
            int.TryParse(value, out value2);

            return value2;
        }

        /// <summary>
        /// Float version of toConfigInt: null or blank text gives -1f, and otherwise float.TryParse
        /// applies, with 0 on failure. Parsing follows the current culture, which matches the
        /// ToString calls in the constructor, so a value shown as "0.25" in a culture that uses a
        /// dot reads back as 0.25.
        /// </summary>
        private float toConfigFloat(string value)
        {
            if (value == null) return -1f;
            if (value.Trim() == "") return -1f;

            float value2 = 0.0f;
            float.TryParse(value, out value2);

            return value2;
        }
    }

}
