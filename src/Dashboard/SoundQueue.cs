using System;
using System.Collections.Generic;
using System.IO;
using System.Media;
using System.Text;
using System.Threading;

namespace Dashboard
{
    // One background worker plays the queued WAV files in order, at the saved volume, and ends when the
    // queue is empty; the next sound starts a new one.
    internal static class SoundQueue
    {
        private static readonly Queue<string> Pending = new Queue<string>();
        private static bool playing;

        public static void Enqueue(string sound, string folder)
        {
            lock (Pending)
            {
                Pending.Enqueue(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder, sound));
                if (playing)
                    return;
                playing = true;
            }
            new Thread(PlayQueued) { IsBackground = true, Name = "SoundQueue" }.Start();
        }

        private static void PlayQueued()
        {
            while (true)
            {
                string path;
                lock (Pending)
                {
                    if (Pending.Count == 0)
                    {
                        playing = false;
                        return;
                    }
                    path = Pending.Dequeue();
                }
                try
                {
                    using (MemoryStream stream = new MemoryStream(ApplyVolume(File.ReadAllBytes(path), VolumeSettings.GetVolume())))
                    using (SoundPlayer player = new SoundPlayer(stream))
                        player.PlaySync();
                }
                catch
                {
                }
            }
        }

        // Scales the samples of the data chunk; the shipped sounds are 16-bit PCM.
        private static byte[] ApplyVolume(byte[] wave, int volume)
        {
            int position = 12;
            while (position + 8 <= wave.Length)
            {
                int size = BitConverter.ToInt32(wave, position + 4);
                if (Encoding.ASCII.GetString(wave, position, 4) == "data")
                {
                    int end = Math.Min(wave.Length, position + 8 + size);
                    for (int index = position + 8; index + 1 < end; index += 2)
                    {
                        short sample = (short)(BitConverter.ToInt16(wave, index) * volume / 100);
                        wave[index] = (byte)sample;
                        wave[index + 1] = (byte)(sample >> 8);
                    }
                    break;
                }
                position += 8 + size + (size & 1);
            }
            return wave;
        }
    }
}
