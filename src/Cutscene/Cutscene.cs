namespace Cutscene
{
    public class Cutscene
    {
        public void Update(TimeTracker gameTime) { }
        public void Draw(TimeTracker gameTime) { }
        public void HandleInput(TimeTracker gameTime) { }
        public bool IsWaitingInput() { return false; }
        public int GetTime() { return 0; }
    }
}
