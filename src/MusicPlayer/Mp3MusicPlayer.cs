namespace MusicPlayer
{
    public static class Mp3MusicPlayer
    {
        public static int SecondaryOffset { get; set; }
        public static void Initialize(string songAsset, bool loop, bool b = false) { }
        public static void Update(TimeTracker gameTime, bool b) { }
        public static void FadeIn() { }
        public static void FadeOut() { }
        public static void Pause() { }
        public static void Unpause() { }
        public static int PlayPosition() { return 0; }
    }
}
