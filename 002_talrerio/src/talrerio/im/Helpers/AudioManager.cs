/*
 * Plays short sounds plus vibration as user feedback. Success gives a beep and a double buzz,
 * scans give a separate scanner beep, and errors give an error sound with a long buzz. A single
 * lazily created shared instance owns two audio players. Every play call reloads its clip from an
 * embedded resource stream before playing it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Plugin.SimpleAudioPlayer;
using Plugin.Vibrate;

namespace talrerio.im.Helpers
{
    public class AudioManager
    {
        private static AudioManager _instance;
        private static readonly object padlock = new object();

        /// <summary>
        /// Separate players let an error sound load without replacing the success clip; the success
        /// and scanner beeps share SuccessPlayer, so each call reloads it.
        /// </summary>
        private ISimpleAudioPlayer SuccessPlayer = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();
        private ISimpleAudioPlayer ErrorPlayer = CrossSimpleAudioPlayer.CreateSimpleAudioPlayer();

        public static AudioManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (padlock)
                    {
                        if (_instance == null)
                        {
                            _instance = new AudioManager();
                        }
                    }
                }
                return _instance;
            }
        }

        Stream GetStreamFromFile(string filename)
        {
            var assembly = typeof(App).GetTypeInfo().Assembly;
            // The resource name is the fixed prefix plus the folder-dotted path, e.g. prefix +
            // "Audio.beep.mp3" for the success clip.
            return assembly.GetManifestResourceStream("QuasaLio." + filename);
        }

        void PlaySuccess()
        {
            SuccessPlayer.Load(GetStreamFromFile("Audio.beep.mp3"));
            SuccessPlayer.Play();
        }

        void Vibrate(long ms)
        {
            CrossVibrate.Current.Vibration(TimeSpan.FromMilliseconds(ms));
        }

        public void PlayError()
        {
            ErrorPlayer.Load(GetStreamFromFile("Audio.error.mp3"));
            ErrorPlayer.Play();
            Vibrate(500);
        }

        /// <summary>
        /// async void, so callers cannot await it: the beep and the first 30 ms buzz start at once,
        /// and the second buzz follows 180 ms later.
        /// </summary>
        public async void Notify()
        {
            PlaySuccess();
            Vibrate(30);
            await Task.Delay(180);
            Vibrate(30);
        }

        public void NotifyWhenScan()
        {
            PlaySuccessWhenScan();
        }

        void PlaySuccessWhenScan()
        {
            SuccessPlayer.Load(GetStreamFromFile("Audio.scannerbeep.mp3"));
            SuccessPlayer.Play();
        }
    }
}
