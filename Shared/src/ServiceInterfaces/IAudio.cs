/*
 * Platform audio hooks: a keyboard click sound and playback of a named file.
 */
namespace Shared.ServiceInterfaces
{
    public interface IAudio
    {
        void KeyboardClick();
        void Play(string file);
    }
}
