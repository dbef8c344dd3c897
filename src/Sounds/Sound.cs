using System.IO;
using System.Media;

namespace HexaLines.Sounds
{
    /// <summary>
    /// One WAV sound, played from the bytes it was built with.
    /// </summary>
    public class Sound
    {
        private SoundPlayer player;

        public Sound(byte[] wavBytes)
        {
            player = new SoundPlayer(new MemoryStream(wavBytes));
        }

        public void Play()
        {
            player.Play();
        }
    }
}
