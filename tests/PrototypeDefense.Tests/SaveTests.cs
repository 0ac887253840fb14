/*
 * Checks that progress and options written by SaveGlobalOptions come back through
 * LoadGlobalOptions. Each of those calls is followed by HandleSaveLoadOptions on the game.
 */
using System.IO;
using MusicPlayer;
using Xunit;

namespace PrototypeDefense.Tests
{
    [Collection("Game")]
    public class SaveTests
    {
        [Fact]
        public void ProgressSavedComesBackOnLoad()
        {
            using (GameHarness h = new GameHarness())
            {
                Game1.SetCurrentLevel(5);
                Game1.SetTrophy(3);
                Game1.SetWonLevel(2, 1);
                Game1.SetItemCount(2, 4);
                Game1.SetDifficulty(2);
                Mp3MusicPlayer.SecondaryOffset = 40;
                Game1.SaveGlobalOptions();
                h.Game.HandleSaveLoadOptions();
                // Exactly one save file exists once the save is handled.
                Assert.Single(h.SaveFiles());

                // Everything is cleared first, so the asserts below can only pass through the
                // load.
                Game1.SetOptionsDefault();
                Game1.ResetProgress();
                Mp3MusicPlayer.SecondaryOffset = 0;
                Game1.LoadGlobalOptions();
                h.Game.HandleSaveLoadOptions();

                Assert.True(Game1.CanSave());
                Assert.Equal(5, Game1.GetCurrentLevel());
                Assert.True(Game1.GetTrophies()[3]);
                Assert.False(Game1.GetTrophies()[4]);
                Assert.Equal(1, Game1.GetLevelsWon()[2]);
                Assert.Equal(4, Game1.GetItemCount(2));
                Assert.Equal(2, Game1.GetDifficulty());
                Assert.Equal(40, Mp3MusicPlayer.SecondaryOffset);
            }
        }

        [Fact]
        public void SaveOfAnotherVersionLoadsTheDefaults()
        {
            using (GameHarness h = new GameHarness())
            {
                Game1.SetCurrentLevel(5);
                Game1.SetDifficulty(2);
                Game1.SaveGlobalOptions();
                h.Game.HandleSaveLoadOptions();
                string file = Assert.Single(h.SaveFiles());
                // The stored version goes from 1 to 2, and nothing else in the file changes.
                File.WriteAllText(file, File.ReadAllText(file).Replace("<SaveVersion>1<", "<SaveVersion>2<"));

                Game1.LoadGlobalOptions();
                h.Game.HandleSaveLoadOptions();

                // A level of -1 and difficulty 0 are what loading the mismatched version leaves.
                Assert.Equal(-1, Game1.GetCurrentLevel());
                Assert.Equal(0, Game1.GetDifficulty());
            }
        }
    }
}
