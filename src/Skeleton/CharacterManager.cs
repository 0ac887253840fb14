using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Renderer;

namespace Skeleton
{
    public class CharacterManager
    {
        public Vector2 WorldPosition { get; set; }
        public float WorldRotation { get; set; }
        public float Depth { get; set; }
        public bool Mirror { get; set; }
        public float AnimSpeed { get; set; }
        public Color Color { get; set; }

        public CharacterManager(string outfit) { }
        public void SetAnimation(int index) { }
        public void SetAnimation(int index, int blendMs) { }
        public void SetWorldScale(float scale) { }
        public float GetWorldScale() { return 1; }
        public void RecalcPos() { }
        public void Update(TimeTracker gameTime) { }
        public void DrawUpdater(TimeTracker gameTime) { }
        public void Draw(TimeTracker gameTime) { }
        public Joint GetJoint(int i) { return new Joint(); }
        public CharacterSprite GetFirstCharacterSprite(int joint) { return new CharacterSprite(); }
        public void AddChildSkeleton(CharacterManager child, int joint) { }
        public List<CharacterManager> GetChildSkeleton(int joint) { return null; }
        public string GetResourceFilename() { return ""; }
    }

    public class Joint
    {
        public Vector2 GetPosition() { return Vector2.Zero; }
    }

    public class CharacterSprite
    {
        public RenderSprite GetSprite() { return new RenderSprite(); }
    }
}
