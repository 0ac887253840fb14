/*
 * Collects every asset name that the game's source spells out in full as a quoted literal, adds
 * every font named by the fonts enum, and tries to load each one from the built Content folder.
 * Load failures are gathered into a list and asserted empty only at the end, so a single run
 * reports every missing or broken asset at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Renderer;
using Xunit;

namespace PrototypeDefense.Tests
{
    [Collection("Game")]
    public class ContentTests
    {
        /// <summary>
        /// Every texture, sound, song and beat-data name that src spells out as a literal, and every font,
        /// loads from the built Content folder (a fresh ContentManager each, whose cache ignores case).
        /// </summary>
        [Fact]
        public void EveryLiteralAssetNameInSrcAndEveryFontLoads()
        {
            // Five levels up from the test binaries' folder, then into src.
            string src = Path.Combine(AppContext.BaseDirectory, "../../../../../src");
            // The pattern takes a quoted string that starts with images/, sounds/ or music/ and
            // continues with word characters, slashes and spaces, or is exactly "blackzone". The
            // lookahead drops a literal followed by a plus sign, because that is only the prefix
            // of a name built at run time. Distinct stops a name used in several places from being
            // loaded more than once.
            IEnumerable<string> names = Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories)
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), "\"((?:images|sounds|music)/[\\w/ ]+|blackzone)\"(?!\\s*\\+)"))
                .Select(m => m.Groups[1].Value)
                .Concat(Enum.GetNames(typeof(fonts)).Select(f => "fonts/" + f))
                .Distinct();
            List<string> failed = new List<string>();
            using (GameHarness h = new GameHarness())
            {
                foreach (string name in names)
                {
                    using (ContentManager content = new ContentManager(h.Game.Services, "Content"))
                    {
                        try
                        {
                            // Names under images/ and blackzone must load as textures; any other
                            // name loads as object, which accepts whatever type the built file
                            // holds.
                            object asset = name.StartsWith("images/") || name == "blackzone" ? content.Load<Texture2D>(name) : content.Load<object>(name);
                        }
                        catch (ContentLoadException e)
                        {
                            // Only ContentLoadException is caught, so any other exception ends the
                            // test at once.
                            failed.Add(name + ": " + e.Message);
                        }
                    }
                }
            }
            Assert.Empty(failed);
        }
    }
}
