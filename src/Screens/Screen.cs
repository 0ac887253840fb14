using PrototypeDefense;

namespace Screens
{
    /// <summary>
    /// A screen on Game1's stack. Making one pushes it; the flags tell Game1 whether the screen
    /// below is also updated, drawn and given input.
    /// </summary>
    public abstract class Screen
    {
        public bool UpdateParent { get; private set; }
        public bool DrawParent { get; private set; }
        public bool HandleInputParent { get; private set; }

        public Screen(bool updateParent, bool drawParent, bool handleInputParent)
        {
            UpdateParent = updateParent;
            DrawParent = drawParent;
            HandleInputParent = handleInputParent;
            Game1.PushScreen(this);
        }

        public abstract void Draw(TimeTracker gameTime);
        public abstract void Update(TimeTracker gameTime);
        public abstract void HandleInput(TimeTracker gameTime);

        /// <summary>
        /// Called when the screen above is popped, with the string it was popped with.
        /// </summary>
        public virtual void OnRegainFocus(string s)
        {
        }
    }
}
