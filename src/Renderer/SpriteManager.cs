using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Renderer
{
    public static class SpriteManager
    {
        public static void Initialize(GraphicsDevice device, ContentManager content) { }
        public static RenderSprite GetSprite(string name) { return new RenderSprite(); }
        public static RenderSprite GetSprite(string name, Vector2 centre, float depth) { return new RenderSprite(); }
        public static RenderSprite GetSprite(string name, Rectangle source, Vector2 centre, float depth) { return new RenderSprite(); }
        public static SpriteImage GetImage(string name) { return new SpriteImage(); }
        public static SpriteImage GetImage(string name, Rectangle source) { return new SpriteImage(); }
        public static void Draw(GameTime gameTime) { }
    }

    public class SpriteImage
    {
        public float Width { get; set; }
        public float Height { get; set; }
    }

    public class RenderSprite
    {
        public Vector2 Position { get; set; }
        public Vector2 SurfaceScale { get; set; }
        public float WidthScale { get; set; }
        public Vector2 Origin { get; set; }
        public float Alpha { get; set; }
        public Color Color { get; set; }
        public float Depth { get; set; }
        public float Rotation { get; set; }
        public bool BlendAdditive { get; set; }
        public Texture2D Texture { get; set; }
        public SpriteImage GetSpriteImage() { return new SpriteImage(); }
        public void Draw(TimeTracker gameTime) { }
        public void Update(TimeTracker gameTime) { }
    }
}
