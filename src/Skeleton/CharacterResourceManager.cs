using Microsoft.Xna.Framework.Content;

namespace Skeleton
{
    public static class CharacterResourceManager
    {
        public static void Initialize(ContentManager content) { }
        public static Cutscene.Cutscene LoadCutscene(string name) { return new Cutscene.Cutscene(); }
    }
}
