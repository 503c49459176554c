/*
 * Plays short sound files for camera, rescan and alert cues through the platform IAudio service.
 * The constructor copies three bundled sounds out of embedded resources into the IFileSystem
 * folder. It then picks the camera and rescan file names in three layers: the built-in defaults,
 * replaced by non-empty settings values, replaced again by non-empty order parameter values. Play
 * resolves every name against that same folder, so configured names must be file names inside it.
 */
using Xamarin.Forms;
using Shared.ServiceInterfaces;
using Shared.Setup;
using Shared.Ordering.Auxiliary;

namespace Shared.Audio
{
    public enum AudioPlayerSound
    {
        Camera,
        Rescan,
        Alert
    }

    public class AudioPlayer
    {
        /// <summary>
        /// These defaults match the files the constructor copies; the alert name has no settings or
        /// parameter override.
        /// </summary>
        private string cameraFileName = "camera.mp3";
        private string rescanFileName = "double_beep.mp3";
        private string alertFileName = "alert_beep.mp3";

        private Settings settings;
        private SettingsReader settingsReader;

        IAudio audioService;
        IFileSystem fileSystem;

        /// <summary>
        /// parameterReader may be null, and then only the settings values apply. Each construction
        /// repeats the three resource copies.
        /// </summary>
        public AudioPlayer(Settings settings, ParameterReader parameterReader)
        {
            this.settings = settings;
            settingsReader = new SettingsReader(settings);

            audioService = DependencyService.Get<IAudio>();
            fileSystem = DependencyService.Get<IFileSystem>();

            fileSystem.CopyResourceToFile("Shared.Resources.Audio.alert_beep.mp3", fileSystem.Path + "/alert_beep.mp3", true);

            fileSystem.CopyResourceToFile("Shared.Resources.Audio.camera.mp3", fileSystem.Path + "/camera.mp3", true);

            fileSystem.CopyResourceToFile("Shared.Resources.Audio.double_beep.mp3", fileSystem.Path + "/double_beep.mp3", true);

            // Example: a settings camera sound of "x.mp3" with an empty parameter value leaves
            // cameraFileName as "x.mp3"; a non-empty parameter value would win instead.
            string sound = settingsReader.CameraSound;
            if ( !string.IsNullOrEmpty(sound) )
            {
                cameraFileName = sound;
            }

            sound = settingsReader.RescanSound;
            if ( !string.IsNullOrEmpty(sound) )
            {
                rescanFileName = sound;
            }

            if ( parameterReader != null )
            {
                sound = parameterReader.CameraSound;
                if ( !string.IsNullOrEmpty(sound) )
                {
                    cameraFileName = sound;
                }

                sound = parameterReader.RescanSound;
                if ( !string.IsNullOrEmpty(sound) )
                {
                    rescanFileName = sound;
                }
            }
        }

        public void Play(AudioPlayerSound sound)
        {
            // Values outside the three listed members match no case and play nothing.
            switch (sound)
            {
                case AudioPlayerSound.Camera:
                    Play(cameraFileName);
                    break;
                case AudioPlayerSound.Rescan:
                    Play(rescanFileName);
                    break;
                case AudioPlayerSound.Alert:
                    Play(alertFileName);
                    break;
            }
        }

        /// <summary>
        /// The full path is the folder plus "/" plus the given name, so the name is taken as
        /// relative to fileSystem.Path.
        /// </summary>
        public void Play(string file)
        {
            audioService.Play(fileSystem.Path + "/" + file);
        }
    }
}
