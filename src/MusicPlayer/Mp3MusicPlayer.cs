using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Renderer;

namespace MusicPlayer
{
    /// <summary>
    /// Plays one song at a time through MediaPlayer. PlayPosition comes from a clock of its own,
    /// advanced by frame time, because MediaPlayer.PlayPosition only moves in half-second steps.
    /// </summary>
    public static class Mp3MusicPlayer
    {
        /// <summary>
        /// Milliseconds a fade in or out takes from silence to full volume.
        /// </summary>
        private const float FadeMilli = 1000f;

        private static string sm_sSongAsset;
        private static Song sm_song;
        private static bool sm_bLoop;
        private static bool sm_bPaused;
        private static int sm_iPosition;
        private static float sm_fVolume;
        private static int sm_iFadeDir;

        /// <summary>
        /// The player's beat offset in ms (positive when they hear the music and press late); it is
        /// taken off PlayPosition.
        /// </summary>
        public static int SecondaryOffset { get; set; }

        /// <summary>
        /// Plays the song at "music/..." from the start at full volume; loop repeats it. Unless
        /// restart is set, a call for the song already playing leaves it running where it is, so
        /// the menu screens that follow one another keep one song going.
        /// </summary>
        public static void Initialize(string songAsset, bool loop, bool restart = false)
        {
            sm_fVolume = 1f;
            sm_iFadeDir = 0;
            MediaPlayer.Volume = sm_fVolume;
            if (!restart && songAsset == sm_sSongAsset)
            {
                Unpause();
                return;
            }
            sm_sSongAsset = songAsset;
            sm_song = SceneRenderer.GetContentManager().Load<Song>(songAsset);
            sm_bLoop = loop;
            sm_bPaused = false;
            sm_iPosition = 0;
            MediaPlayer.IsRepeating = loop;
            MediaPlayer.Play(sm_song);
        }

        /// <summary>
        /// Advances the clock and any fade by this frame's time. The flag is not used (its only
        /// caller passes false).
        /// </summary>
        public static void Update(TimeTracker gameTime, bool b)
        {
            if (sm_song == null)
            {
                return;
            }
            if (sm_iFadeDir != 0)
            {
                sm_fVolume = MathHelper.Clamp(sm_fVolume + sm_iFadeDir * gameTime.ElapsedMilli / FadeMilli, 0f, 1f);
                MediaPlayer.Volume = sm_fVolume;
                if (sm_fVolume == 0f || sm_fVolume == 1f)
                {
                    sm_iFadeDir = 0;
                }
            }
            if (!sm_bPaused)
            {
                sm_iPosition += gameTime.ElapsedMilli;
                int duration = (int)sm_song.Duration.TotalMilliseconds;
                if (sm_bLoop && duration > 0 && sm_iPosition >= duration)
                {
                    sm_iPosition %= duration;
                }
            }
        }

        /// <summary>
        /// Brings the volume up from silence.
        /// </summary>
        public static void FadeIn()
        {
            sm_fVolume = 0f;
            MediaPlayer.Volume = sm_fVolume;
            sm_iFadeDir = 1;
        }

        /// <summary>
        /// Takes the volume down to silence; the song and its clock keep running.
        /// </summary>
        public static void FadeOut()
        {
            sm_iFadeDir = -1;
        }

        public static void Pause()
        {
            sm_bPaused = true;
            MediaPlayer.Pause();
        }

        public static void Unpause()
        {
            sm_bPaused = false;
            MediaPlayer.Resume();
        }

        /// <summary>
        /// Milliseconds into the song, less SecondaryOffset.
        /// </summary>
        public static int PlayPosition()
        {
            return sm_iPosition - SecondaryOffset;
        }
    }
}
