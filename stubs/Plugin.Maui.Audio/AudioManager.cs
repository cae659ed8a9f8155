// Stands in for Plugin.Maui.Audio's AudioManager, IAudioManager and IAudioPlayer. There is no
// sound device here: CreatePlayer reads the whole sound stream to its end and closes it (so a
// stream that cannot be read still fails where it would on a phone) and Play() plays nothing.
namespace Plugin.Maui.Audio
{
    public interface IAudioManager
    {
        IAudioPlayer CreatePlayer(Stream audioStream);
    }

    public interface IAudioPlayer : IDisposable
    {
        void Play();
    }

    public sealed class AudioManager : IAudioManager
    {
        public static IAudioManager Current { get; } = new AudioManager();

        public IAudioPlayer CreatePlayer(Stream audioStream)
        {
            ArgumentNullException.ThrowIfNull(audioStream);
            using MemoryStream copy = new();
            audioStream.CopyTo(copy);
            audioStream.Dispose();
            return new SilentPlayer(copy.Length);
        }

        private sealed class SilentPlayer(long length) : IAudioPlayer
        {
            /// <summary>Bytes of sound read; nothing is played.</summary>
            public long Length { get; } = length;

            public void Play()
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
