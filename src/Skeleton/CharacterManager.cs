using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Renderer;

namespace Skeleton
{
    /// <summary>
    /// A character built from an outfit file: a tree of joints, each drawing its part through
    /// SpriteManager at the character's depth, posed by the outfit's animations. WorldPosition is the
    /// feet; rotation, scale, mirroring and the tint apply to every part.
    /// </summary>
    public class CharacterManager
    {
        private string m_sOutfit;
        private OutfitData m_data;
        private List<Joint> m_lJoints;
        private Dictionary<int, Joint> m_dJoints;
        private Dictionary<int, List<CharacterManager>> m_dChildren;
        private OutfitAnimation m_animation;
        private float m_fAnimTime;
        private float m_fBlendTime;
        private int m_iBlendMs;
        private float m_fScale;
        private TimeSpan m_tsLastFrame;

        public Vector2 WorldPosition { get; set; }
        public float WorldRotation { get; set; }
        public float Depth { get; set; }
        public bool Mirror { get; set; }
        public float AnimSpeed { get; set; }
        public Color Color { get; set; }

        public CharacterManager(string outfit)
        {
            m_sOutfit = outfit;
            m_data = SceneRenderer.GetContentManager().Load<OutfitData>(outfit);
            m_lJoints = new List<Joint>();
            m_dJoints = new Dictionary<int, Joint>();
            m_dChildren = new Dictionary<int, List<CharacterManager>>();
            foreach (OutfitJoint data in m_data.Joints)
            {
                Joint joint = new Joint(data, data.Parent < 0 ? null : m_dJoints[data.Parent]);
                if (data.Texture != null)
                {
                    joint.m_sprite = new CharacterSprite(SpriteManager.GetSprite(data.Texture,
                        new Rectangle(data.SrcX, data.SrcY, data.SrcW, data.SrcH), Vector2.Zero, 0));
                }
                m_lJoints.Add(joint);
                m_dJoints.Add(data.Index, joint);
            }
            m_animation = m_data.Animations[0];
            m_fScale = 1;
            m_tsLastFrame = TimeSpan.MinValue;
            AnimSpeed = 1;
            Color = Color.White;
            RecalcPos();
        }

        public void SetAnimation(int index)
        {
            SetAnimation(index, 0);
        }

        /// <summary>
        /// Starts animation index from its beginning, blending from the current pose over blendMs.
        /// An index the outfit lacks plays its first animation.
        /// </summary>
        public void SetAnimation(int index, int blendMs)
        {
            m_animation = m_data.Animations.Find(a => a.Index == index) ?? m_data.Animations[0];
            m_fAnimTime = 0;
            m_fBlendTime = 0;
            m_iBlendMs = blendMs;
            foreach (Joint joint in m_lJoints)
            {
                joint.m_vBlendFrom = joint.m_vPose;
                joint.m_fBlendFrom = joint.m_fPose;
            }
        }

        public void SetWorldScale(float scale) { m_fScale = scale; }
        public float GetWorldScale() { return m_fScale; }

        /// <summary>
        /// Poses the joints for the current animation time and places every part, then the child
        /// skeletons on their joints.
        /// </summary>
        public void RecalcPos()
        {
            Pose();
            float sign = Mirror ? -1 : 1;
            foreach (Joint joint in m_lJoints)
            {
                Vector2 offset = (new Vector2(joint.m_data.X, joint.m_data.Y) + joint.m_vPose) * m_fScale;
                float rotation = joint.m_data.Rotation + joint.m_fPose;
                if (joint.m_parent == null)
                {
                    joint.m_vLocal = offset;
                    joint.m_fLocalRotation = rotation;
                }
                else
                {
                    joint.m_vLocal = joint.m_parent.m_vLocal + Rotate(offset, joint.m_parent.m_fLocalRotation);
                    joint.m_fLocalRotation = joint.m_parent.m_fLocalRotation + rotation;
                }
                joint.m_vWorld = ToWorld(joint.m_vLocal);

                if (joint.m_sprite != null)
                {
                    RenderSprite sprite = joint.m_sprite.GetSprite();
                    Vector2 centre = new Vector2(joint.m_data.SpriteX, joint.m_data.SpriteY) * m_fScale;
                    sprite.Position = ToWorld(joint.m_vLocal + Rotate(centre, joint.m_fLocalRotation));
                    // A mirrored part is flipped and turns the other way.
                    sprite.Rotation = sign * (WorldRotation + joint.m_fLocalRotation);
                    sprite.SurfaceScale = new Vector2(sign * joint.m_data.SrcW, joint.m_data.SrcH) * m_fScale;
                    sprite.Depth = Depth + joint.m_data.Depth;
                    sprite.Color = new Color(Color.R, Color.G, Color.B);
                    sprite.Alpha = Color.A / 255f;
                }
            }

            foreach (KeyValuePair<int, List<CharacterManager>> children in m_dChildren)
            {
                Joint joint = m_dJoints[children.Key];
                foreach (CharacterManager child in children.Value)
                {
                    child.WorldPosition = joint.m_vWorld;
                    child.WorldRotation = WorldRotation + joint.m_fLocalRotation;
                    child.Mirror = Mirror;
                    child.SetWorldScale(m_fScale);
                    child.RecalcPos();
                }
            }
        }

        public void Update(TimeTracker gameTime)
        {
            Advance(gameTime);
        }

        /// <summary>
        /// Advances the animation at AnimSpeed; callers skip it while the game is paused.
        /// </summary>
        public void DrawUpdater(TimeTracker gameTime)
        {
            Advance(gameTime);
        }

        /// <summary>
        /// Queues every part and the child skeletons.
        /// </summary>
        public void Draw(TimeTracker gameTime)
        {
            RecalcPos();
            QueueParts(gameTime);
        }

        public Joint GetJoint(int i) { return m_dJoints[i]; }

        public CharacterSprite GetFirstCharacterSprite(int joint) { return m_dJoints[joint].m_sprite; }

        /// <summary>
        /// Attaches child at joint: it follows the joint's position, rotation, mirroring and scale.
        /// </summary>
        public void AddChildSkeleton(CharacterManager child, int joint)
        {
            if (!m_dChildren.ContainsKey(joint))
            {
                m_dChildren.Add(joint, new List<CharacterManager>());
            }
            m_dChildren[joint].Add(child);
        }

        public List<CharacterManager> GetChildSkeleton(int joint)
        {
            List<CharacterManager> children;
            m_dChildren.TryGetValue(joint, out children);
            return children;
        }

        public string GetResourceFilename() { return m_sOutfit; }

        /// <summary>
        /// Queues the parts as the last RecalcPos placed them, then the child skeletons' parts.
        /// </summary>
        private void QueueParts(TimeTracker gameTime)
        {
            foreach (Joint joint in m_lJoints)
            {
                if (joint.m_sprite != null)
                {
                    joint.m_sprite.GetSprite().Draw(gameTime);
                }
            }
            foreach (List<CharacterManager> children in m_dChildren.Values)
            {
                foreach (CharacterManager child in children)
                {
                    child.QueueParts(gameTime);
                }
            }
        }

        /// <summary>
        /// Update and DrawUpdater may both run in one frame; the clock moves once per frame. The
        /// children are placed by this character's RecalcPos.
        /// </summary>
        private void Advance(TimeTracker gameTime)
        {
            if (AdvanceClock(gameTime))
            {
                RecalcPos();
            }
        }

        private bool AdvanceClock(TimeTracker gameTime)
        {
            if (gameTime.GameTime.TotalGameTime == m_tsLastFrame)
            {
                return false;
            }
            m_tsLastFrame = gameTime.GameTime.TotalGameTime;
            m_fAnimTime += gameTime.ElapsedMilli * AnimSpeed;
            m_fBlendTime += gameTime.ElapsedMilli * AnimSpeed;
            foreach (List<CharacterManager> children in m_dChildren.Values)
            {
                foreach (CharacterManager child in children)
                {
                    child.AdvanceClock(gameTime);
                }
            }
            return true;
        }

        /// <summary>
        /// Sets each joint's pose from the animation's keys at the current time, blended from the
        /// pose the previous animation left.
        /// </summary>
        private void Pose()
        {
            List<OutfitKey> keys = m_animation.Keys;
            float time = m_animation.Loop ? m_fAnimTime % m_animation.Length : Math.Min(m_fAnimTime, m_animation.Length);
            int from = keys.Count - 1;
            while (from > 0 && keys[from].Time > time)
            {
                from--;
            }
            OutfitKey next = from + 1 < keys.Count ? keys[from + 1] : (m_animation.Loop ? keys[0] : keys[from]);
            float nextTime = from + 1 < keys.Count ? keys[from + 1].Time : m_animation.Length;
            float amount = nextTime > keys[from].Time ? (time - keys[from].Time) / (nextTime - keys[from].Time) : 0;
            float blend = m_iBlendMs > 0 ? Math.Min(1, m_fBlendTime / m_iBlendMs) : 1;

            foreach (Joint joint in m_lJoints)
            {
                OutfitPose a = keys[from].Poses.Find(p => p.Joint == joint.m_data.Index);
                OutfitPose b = next.Poses.Find(p => p.Joint == joint.m_data.Index);
                Vector2 offset = Vector2.Lerp(a == null ? Vector2.Zero : new Vector2(a.X, a.Y),
                    b == null ? Vector2.Zero : new Vector2(b.X, b.Y), amount);
                float rotation = MathHelper.Lerp(a == null ? 0 : a.Rotation, b == null ? 0 : b.Rotation, amount);
                joint.m_vPose = Vector2.Lerp(joint.m_vBlendFrom, offset, blend);
                joint.m_fPose = MathHelper.Lerp(joint.m_fBlendFrom, rotation, blend);
            }
        }

        /// <summary>
        /// From the character's own space (feet at the origin, facing +X) to the world.
        /// </summary>
        private Vector2 ToWorld(Vector2 v)
        {
            v = Rotate(v, WorldRotation);
            if (Mirror)
            {
                v.X = -v.X;
            }
            return WorldPosition + v;
        }

        private static Vector2 Rotate(Vector2 v, float angle)
        {
            float cos = (float)Math.Cos(angle);
            float sin = (float)Math.Sin(angle);
            return new Vector2(v.X * cos - v.Y * sin, v.X * sin + v.Y * cos);
        }
    }

    /// <summary>
    /// A joint of a character; its position is in the world, as of the last RecalcPos.
    /// </summary>
    public class Joint
    {
        internal OutfitJoint m_data;
        internal Joint m_parent;
        internal CharacterSprite m_sprite;
        internal Vector2 m_vPose;
        internal float m_fPose;
        internal Vector2 m_vBlendFrom;
        internal float m_fBlendFrom;
        internal Vector2 m_vLocal;
        internal float m_fLocalRotation;
        internal Vector2 m_vWorld;

        internal Joint(OutfitJoint data, Joint parent)
        {
            m_data = data;
            m_parent = parent;
        }

        public Vector2 GetPosition() { return m_vWorld; }
    }

    /// <summary>
    /// The part drawn at a joint.
    /// </summary>
    public class CharacterSprite
    {
        private RenderSprite m_sprite;

        internal CharacterSprite(RenderSprite sprite)
        {
            m_sprite = sprite;
        }

        public RenderSprite GetSprite() { return m_sprite; }
    }
}
