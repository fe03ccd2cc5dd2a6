// Stand-in for the MasterAudio plug-in (DarkTonic.MasterAudio): the audio device that the game's
// SoundManager plays through. Plain: it records the sounds asked for and keeps the playlist volume.
using System.Collections.Generic;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        /// <summary>Sound groups played, with their volume, oldest first.</summary>
        public static readonly List<KeyValuePair<string, float>> PlayedSounds = new List<KeyValuePair<string, float>>();

        /// <summary>Master volume of the music playlists.</summary>
        public static float PlaylistMasterVolume = 1f;

        /// <summary>Volume the playlists were last faded to, and over what time.</summary>
        public static float PlaylistVolume = 1f;
        public static float PlaylistFadeTime;

        public static void PlaySoundAndForget(string sType, float volumePercentage = 1f)
        {
            PlayedSounds.Add(new KeyValuePair<string, float>(sType, volumePercentage));
        }

        internal static void Reset()
        {
            PlayedSounds.Clear();
            PlaylistMasterVolume = 1f;
            PlaylistVolume = 1f;
            PlaylistFadeTime = 0f;
        }

        public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime)
        {
            PlaylistVolume = targetVolume;
            PlaylistFadeTime = fadeTime;
        }
    }
}
