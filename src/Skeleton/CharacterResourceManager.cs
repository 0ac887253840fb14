using Microsoft.Xna.Framework.Content;

namespace Skeleton
{
    public static class CharacterResourceManager
    {
        public static void Initialize(ContentManager content) { }

        /// <summary>
        /// Loads the cutscene file "name" (Content/name.xml, a Cutscene.CutsceneData) and starts it
        /// from time 0.
        /// </summary>
        public static Cutscene.Cutscene LoadCutscene(string name)
        {
            return new Cutscene.Cutscene(Renderer.SceneRenderer.GetContentManager().Load<Cutscene.CutsceneData>(name));
        }
    }
}
