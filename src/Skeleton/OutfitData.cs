using System.Collections.Generic;
using System.Xml.Serialization;

namespace Skeleton
{
    /// <summary>
    /// An outfit file (Content/outfits/.../outfit.xml, root element OutfitData): the joints of a
    /// character, each with the part drawn at it, and its animations. Parents come before their
    /// children in the joint list.
    /// </summary>
    public class OutfitData
    {
        [XmlElement("Joint")]
        public List<OutfitJoint> Joints = new List<OutfitJoint>();
        [XmlElement("Animation")]
        public List<OutfitAnimation> Animations = new List<OutfitAnimation>();
    }

    /// <summary>
    /// A joint: its rest offset (px) and rotation (radians) from its parent (-1 = from the feet), and
    /// the part drawn at it, if Texture is set: a source rectangle of that texture whose centre sits
    /// at (SpriteX, SpriteY) from the joint, drawn at the character's depth plus Depth.
    /// </summary>
    public class OutfitJoint
    {
        [XmlAttribute] public int Index;
        [XmlAttribute] public int Parent = -1;
        [XmlAttribute] public float X;
        [XmlAttribute] public float Y;
        [XmlAttribute] public float Rotation;
        [XmlAttribute] public string Texture;
        [XmlAttribute] public int SrcX;
        [XmlAttribute] public int SrcY;
        [XmlAttribute] public int SrcW;
        [XmlAttribute] public int SrcH;
        [XmlAttribute] public float SpriteX;
        [XmlAttribute] public float SpriteY;
        [XmlAttribute] public float Depth;
    }

    /// <summary>
    /// An animation chosen by Index: keyframes in ms over Length ms. A looping animation goes from its
    /// last key back to its first at Length; one that does not loop holds its last key.
    /// </summary>
    public class OutfitAnimation
    {
        [XmlAttribute] public int Index;
        [XmlAttribute] public int Length;
        [XmlAttribute] public bool Loop = true;
        [XmlElement("Key")]
        public List<OutfitKey> Keys = new List<OutfitKey>();
    }

    /// <summary>
    /// A keyframe: the pose of the joints it names at Time ms; joints it leaves out are at rest.
    /// </summary>
    public class OutfitKey
    {
        [XmlAttribute] public int Time;
        [XmlElement("Pose")]
        public List<OutfitPose> Poses = new List<OutfitPose>();
    }

    /// <summary>
    /// A joint's offset (px) and rotation (radians) added to its rest values.
    /// </summary>
    public class OutfitPose
    {
        [XmlAttribute] public int Joint;
        [XmlAttribute] public float X;
        [XmlAttribute] public float Y;
        [XmlAttribute] public float Rotation;
    }
}
