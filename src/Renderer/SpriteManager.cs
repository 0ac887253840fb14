using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Renderer
{
    /// <summary>
    /// Hands out sprites of textures loaded once by name, and queues what is drawn in a frame so that
    /// Draw can put it on screen ordered by depth (larger depth in front) rather than by call order.
    /// </summary>
    public static class SpriteManager
    {
        /// <summary>
        /// One sprite as it was when it was queued, so a sprite drawn twice in a frame shows twice.
        /// </summary>
        private struct QueuedSprite
        {
            public Texture2D m_texture;
            public Rectangle m_rSource;
            public Vector2 m_vPosition;
            public Vector2 m_vSize;
            public Vector2 m_vOrigin;
            public float m_fRotation;
            public Color m_color;
            public float m_fDepth;
            public bool m_bAdditive;
        }

        private struct QueuedString
        {
            public fonts m_font;
            public string m_sText;
            public Vector2 m_vTopLeft;
            public Color m_color;
            public Vector2 m_vScale;
            public bool m_bPixelSpace;
        }

        private static ContentManager sm_content;
        private static List<QueuedSprite> sm_lSprites = new List<QueuedSprite>();
        private static List<QueuedString> sm_lStrings = new List<QueuedString>();

        public static void Initialize(GraphicsDevice device, ContentManager content)
        {
            sm_content = content;
            sm_lSprites.Clear();
            sm_lStrings.Clear();
        }

        /// <summary>
        /// The texture of that asset name; the ContentManager loads each name once.
        /// </summary>
        private static Texture2D GetTexture(string name)
        {
            return sm_content.Load<Texture2D>(name);
        }

        /// <summary>
        /// A sprite with no depth given goes in front (depth 1): the dialogs' buttons made this
        /// way sit over their 0.9 backing, as the 0.999 ones of the others do.
        /// </summary>
        public static RenderSprite GetSprite(string name)
        {
            RenderSprite spr = new RenderSprite(GetImage(name));
            spr.Depth = 1;
            return spr;
        }

        public static RenderSprite GetSprite(string name, Vector2 centre, float depth)
        {
            RenderSprite spr = GetSprite(name);
            spr.Position = centre;
            spr.Depth = depth;
            return spr;
        }

        public static RenderSprite GetSprite(string name, Rectangle source, Vector2 centre, float depth)
        {
            RenderSprite spr = new RenderSprite(GetImage(name, source));
            spr.Position = centre;
            spr.Depth = depth;
            return spr;
        }

        /// <summary>
        /// A new image of the whole texture, so the caller may crop it on its own.
        /// </summary>
        public static SpriteImage GetImage(string name)
        {
            Texture2D texture = GetTexture(name);
            return new SpriteImage(texture, texture.Bounds);
        }

        public static SpriteImage GetImage(string name, Rectangle source)
        {
            return new SpriteImage(GetTexture(name), source);
        }

        internal static void QueueSprite(RenderSprite spr)
        {
            SpriteImage image = spr.GetSpriteImage();
            if (image.Texture == null)
            {
                return;
            }
            QueuedSprite q = new QueuedSprite();
            q.m_texture = image.Texture;
            q.m_rSource = image.Source;
            q.m_vPosition = spr.Position;
            q.m_vSize = spr.SurfaceScale;
            q.m_vOrigin = spr.Origin;
            q.m_fRotation = spr.Rotation;
            q.m_color = spr.Color;
            q.m_color.A = (byte)(spr.Color.A * MathHelper.Clamp(spr.Alpha, 0f, 1f));
            q.m_fDepth = spr.Depth;
            q.m_bAdditive = spr.BlendAdditive;
            sm_lSprites.Add(q);
        }

        internal static void QueueString(fonts font, string s, Vector2 topLeft, Color c, Vector2 scale, bool pixelSpace)
        {
            QueuedString q = new QueuedString();
            q.m_font = font;
            q.m_sText = s;
            q.m_vTopLeft = topLeft;
            q.m_color = c;
            q.m_vScale = scale;
            q.m_bPixelSpace = pixelSpace;
            sm_lStrings.Add(q);
        }

        /// <summary>
        /// Draws everything queued since the last flush through the SpriteBatch Game1 began: the
        /// sprites from the smallest depth to the largest (equal depths in call order), each with its
        /// blend, then the text in front of them. The batch is left begun as Game1 began it.
        /// </summary>
        public static void Draw(GameTime gameTime)
        {
            SpriteBatch batch = SceneRenderer.GetSpriteBatch();
            SceneRenderer.UpdateCamera(gameTime);
            Vector2 vCamera = SceneRenderer.GetCameraPosition();
            float fZoom = SceneRenderer.GetCameraZoom();
            Vector2 vCentre = SceneRenderer.GetScreenDim() / 2f;

            // Nothing has been drawn into Game1's batch, so it can be ended and begun again with the
            // blend each run of sprites needs; wrapping lets a crop wider than its texture repeat it.
            batch.End();
            bool bAdditive = false;
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearWrap, null, null);
            foreach (QueuedSprite q in sm_lSprites.OrderBy(q => q.m_fDepth))
            {
                float fWidth = Math.Abs(q.m_vSize.X);
                float fHeight = Math.Abs(q.m_vSize.Y);
                if (fWidth == 0 || fHeight == 0 || q.m_rSource.Width == 0 || q.m_rSource.Height == 0)
                {
                    continue;
                }
                if (q.m_bAdditive != bAdditive)
                {
                    bAdditive = q.m_bAdditive;
                    batch.End();
                    batch.Begin(SpriteSortMode.Deferred, bAdditive ? BlendState.Additive : BlendState.NonPremultiplied, SamplerState.LinearWrap, null, null);
                }
                Vector2 vScale = new Vector2(fWidth / q.m_rSource.Width, fHeight / q.m_rSource.Height);
                SpriteEffects effects = SpriteEffects.None;
                if (q.m_vSize.X < 0)
                {
                    effects |= SpriteEffects.FlipHorizontally;
                }
                if (q.m_vSize.Y < 0)
                {
                    effects |= SpriteEffects.FlipVertically;
                }
                batch.Draw(q.m_texture, (q.m_vPosition - vCamera) * fZoom + vCentre, q.m_rSource, q.m_color, q.m_fRotation,
                    q.m_vOrigin / vScale, vScale * fZoom, effects, 0);
            }
            if (bAdditive)
            {
                batch.End();
                batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearWrap, null, null);
            }
            foreach (QueuedString q in sm_lStrings)
            {
                if (q.m_bPixelSpace)
                {
                    batch.DrawString(SceneRenderer.GetFont(q.m_font), q.m_sText, q.m_vTopLeft, q.m_color, 0, Vector2.Zero, q.m_vScale, SpriteEffects.None, 0);
                }
                else
                {
                    batch.DrawString(SceneRenderer.GetFont(q.m_font), q.m_sText, (q.m_vTopLeft - vCamera) * fZoom + vCentre, q.m_color, 0,
                        Vector2.Zero, q.m_vScale * fZoom, SpriteEffects.None, 0);
                }
            }
            batch.End();
            sm_lSprites.Clear();
            sm_lStrings.Clear();
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
        }
    }

    /// <summary>
    /// A texture and the rectangle of it that is shown.
    /// </summary>
    public class SpriteImage
    {
        private Texture2D m_texture;
        private Rectangle m_rSource;
        private float m_fWidth;
        private float m_fHeight;

        public SpriteImage()
        {
        }

        internal SpriteImage(Texture2D texture, Rectangle source)
        {
            m_texture = texture;
            m_rSource = source;
            m_fWidth = source.Width;
            m_fHeight = source.Height;
        }

        internal Texture2D Texture
        {
            get { return m_texture; }
        }

        /// <summary>
        /// The source rectangle, cropped to Width and Height from its top-left corner.
        /// </summary>
        internal Rectangle Source
        {
            get { return new Rectangle(m_rSource.X, m_rSource.Y, (int)Math.Round(m_fWidth), (int)Math.Round(m_fHeight)); }
        }

        /// <summary>
        /// Width of the shown part in texels; setting it crops (or, past the texture, repeats) the
        /// source from its left edge.
        /// </summary>
        public float Width
        {
            get { return m_fWidth; }
            set { m_fWidth = value; }
        }

        public float Height
        {
            get { return m_fHeight; }
            set { m_fHeight = value; }
        }

        internal SpriteImage Copy()
        {
            return (SpriteImage)MemberwiseClone();
        }
    }

    /// <summary>
    /// A drawable image: Position is where its Origin goes (by default the centre), SurfaceScale its
    /// drawn size in px (a negative X mirrors it).
    /// </summary>
    public class RenderSprite
    {
        private SpriteImage m_image;
        private Vector2 m_vSurfaceScale;
        private Vector2 m_vOrigin;
        private bool m_bOriginSet;

        public RenderSprite()
            : this(new SpriteImage())
        {
        }

        internal RenderSprite(SpriteImage image)
        {
            m_image = image;
            m_vSurfaceScale = new Vector2(image.Width, image.Height);
            Alpha = 1f;
            Color = Color.White;
        }

        public Vector2 Position { get; set; }

        /// <summary>
        /// Drawn size in px; starts at the size of the source.
        /// </summary>
        public Vector2 SurfaceScale
        {
            get { return m_vSurfaceScale; }
            set { m_vSurfaceScale = value; }
        }

        /// <summary>
        /// Drawn width in px; setting it sets the height to keep the image's aspect (and keeps a
        /// mirrored sprite mirrored).
        /// </summary>
        public float WidthScale
        {
            get { return Math.Abs(m_vSurfaceScale.X); }
            set
            {
                float fSign = m_vSurfaceScale.X < 0 ? -1f : 1f;
                m_vSurfaceScale = new Vector2(fSign * value, m_image.Width == 0 ? m_vSurfaceScale.Y : value * m_image.Height / m_image.Width);
            }
        }

        /// <summary>
        /// Px from the top-left of the drawn surface: the point placed at Position and turned about.
        /// Until set it is the centre of the surface, following SurfaceScale.
        /// </summary>
        public Vector2 Origin
        {
            get { return m_bOriginSet ? m_vOrigin : new Vector2(Math.Abs(m_vSurfaceScale.X), Math.Abs(m_vSurfaceScale.Y)) / 2f; }
            set
            {
                m_vOrigin = value;
                m_bOriginSet = true;
            }
        }

        public float Alpha { get; set; }
        public Color Color { get; set; }
        public float Depth { get; set; }
        public float Rotation { get; set; }
        public bool BlendAdditive { get; set; }

        /// <summary>
        /// Setting it shows the whole of the new texture, at the same SurfaceScale.
        /// </summary>
        public Texture2D Texture
        {
            get { return m_image.Texture; }
            set { m_image = new SpriteImage(value, value.Bounds); }
        }

        public SpriteImage GetSpriteImage()
        {
            return m_image;
        }

        /// <summary>
        /// Queues the sprite as it is now; SpriteManager.Draw puts it on screen.
        /// </summary>
        public void Draw(TimeTracker gameTime)
        {
            SpriteManager.QueueSprite(this);
        }

        public void Update(TimeTracker gameTime)
        {
        }
    }
}
