/*
 * Runs the level sequence as a screen that draws nothing, reads no input and updates nothing; it
 * acts only in OnRegainFocus, on the string it is given when focus returns. The constructor builds
 * RoundData indexed by level number, records its null entries as special levels and calls
 * PlayCutscene. That leads to ChooseUnits and then StartRound as focus returns with CutsceneEnded
 * and UnitsChosen. StartRound runs a regular round from RoundData, the tutorial or a meteor or
 * jetpack game for the special indices, or a filler round past the end of the list. Within this
 * class only a won round advances m_iCurrentLevel.
 */
using PrototypeDefense;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Renderer;

namespace Screens
{
    public class RoundManager : Screen
    {
        private int m_iCurrentLevel;
        /// <summary>
        /// The weapon list passed to RoundStartScreen and then to the round screen; it is cleared
        /// before each selection.
        /// </summary>
        private List<WeaponTypes> m_weapRef;
        private List<int> m_noSelectLevels;
        /// <summary>
        /// Index passed to Game1's item counts; 0 means no item is used.
        /// </summary>
        private int armor;

        private bool m_bIsLatest;//Make true for the most recent version of the block (ie.beta testers)

        // To make a new level 
        private List<GlobalEditorData> RoundData = new List<GlobalEditorData>();

        public RoundManager(int levelNum, bool isLatest) : base(false, false, false)
        {
            m_bIsLatest = isLatest;
            armor = 0;
            m_iCurrentLevel = levelNum;            
            m_weapRef = new List<WeaponTypes>();

            // So that levels can be skipped in the list by adding null in RoundData
            List<int> skip = new List<int>();

            //STAGE 1 tutorial: (1 valid level (1) + 3 tutorial levels)
            RoundData.Add(null);
            // Index 0 is the tutorial, so skip starts with 0; the later null entries add 7, 13, 20
            // and 27.
            skip.Add(RoundData.Count - 1);

            //1
            RoundData.Add(new GlobalEditorData("enemies01", "music/audionaughtix/techtalk", "music/techtalk", 1));

            //STAGE 2 night (5 valid)
            RoundData.Add(new GlobalEditorData("enemies02", "music/audionaughtix/NipTheSlipple80perc", "music/NipTheSlipple80perc", 2));
            RoundData.Add(new GlobalEditorData("enemies03", "music/incompletech/Rocket", "music/Rocket", 4));
            RoundData.Add(new GlobalEditorData("enemies04", "music/audionaughtix/GetAMoveOn", "music/GetAMoveOn", -100));
            RoundData.Add(new GlobalEditorData("enemies05", "music/audionaughtix/techtalk", "music/techtalk", -100));
            RoundData.Add(new GlobalEditorData("enemies06", "music/incompletech/Rocket", "music/Rocket", 3));

            //mp3  
            RoundData.Add(null);
            skip.Add(RoundData.Count - 1);
            RoundData.Add(new GlobalEditorData("enemies15", "music/audionaughtix/ecstasyX", "music/ecstasyX", -100));

            //STAGE 3 jungle (5 valid)
            RoundData.Add(new GlobalEditorData("enemies07", "music/audionaughtix/NipTheSlipple80perc", "music/NipTheSlipple80perc", 6));
            RoundData.Add(new GlobalEditorData("enemies08", "music/audionaughtix/GetAMoveOn", "music/GetAMoveOn", 7));
            RoundData.Add(new GlobalEditorData("enemies09", "music/audionaughtix/vanishinghorizon", "music/vanishinghorizon", 8));
            RoundData.Add(new GlobalEditorData("enemies10", "music/incompletech/Rocket", "music/Rocket", 5));

            //mp3
            RoundData.Add(null);
            skip.Add(RoundData.Count - 1);
            RoundData.Add(new GlobalEditorData("enemies16", "music/audionaughtix/quirkyjerk", "music/quirkyjerk", -100));
            RoundData.Add(new GlobalEditorData("enemies11", "music/audionaughtix/ecstasyX", "music/ecstasyX", -100));

            //STAGE 4 city (6 valid)
            RoundData.Add(new GlobalEditorData("enemies12", "music/audionaughtix/NipTheSlipple80perc", "music/NipTheSlipple80perc", 9));
            RoundData.Add(new GlobalEditorData("enemies17", "music/audionaughtix/nightrave", "music/nightrave", -100));
            RoundData.Add(new GlobalEditorData("enemies18", "music/audionaughtix/vanishinghorizon", "music/vanishinghorizon", 17));
            RoundData.Add(new GlobalEditorData("enemies13", "music/audionaughtix/GetAMoveOn", "music/GetAMoveOn", -100));

            //mp3
            RoundData.Add(null);
            skip.Add(RoundData.Count - 1);
            RoundData.Add(new GlobalEditorData("enemies19", "music/incompletech/Rocket", "music/Rocket", 10));
            RoundData.Add(new GlobalEditorData("enemies20", "music/audionaughtix/quirkyjerk", "music/quirkyjerk", -100));
            RoundData.Add(new GlobalEditorData("enemies21", "music/audionaughtix/ecstasyX", "music/ecstasyX", 11));
            RoundData.Add(new GlobalEditorData("enemies22", "music/audionaughtix/nightrave", "music/nightrave", -100));
            RoundData.Add(new GlobalEditorData("enemies23", "music/audionaughtix/GetAMoveOn", "music/GetAMoveOn", -100));
            RoundData.Add(new GlobalEditorData("enemies24", "music/audionaughtix/NipTheSlipple80perc", "music/NipTheSlipple80perc", 12));

            RoundData.Add(null);
            skip.Add(RoundData.Count - 1);

            // The result is [0, 7, 13, 20, 27], and RoundData has 28 entries. StartRound ties each
            // position in this list to a specific game, so adding or removing a level before a
            // null entry shifts every later level number and changes which special game runs.
            m_noSelectLevels = skip;
            PlayCutscene();
        }

        public void SetArmor(int i)
        {
            armor = i;
        }

        public override void Draw(TimeTracker gameTime)
        {
            return;
        }
        public override void HandleInput(TimeTracker gameTime)
        {
            return;
        }
        public override void Update(TimeTracker gameTime)
        {
            return;
        }
        /// <summary>
        /// Unrecognised strings are ignored. Restart, a lost round and a finished cutscene all
        /// return to unit selection and keep the level number.
        /// </summary>
        public override void OnRegainFocus(string applicatorInfo)
        {
            if (applicatorInfo.Equals("UnitsChosen"))
            {
                StartRound();
            }
            else if (applicatorInfo.Equals("WonRoundContinue"))
            {
                // The level advances before the cutscene, so the cutscene name and the RoundData
                // lookup both use the next level.
                m_iCurrentLevel++;
                PlayCutscene();
            }
            else if (applicatorInfo.Equals("Exit"))
            {
                Game1.PopScreen("");
                // This screen is popped first, and then a level selector is built for the level
                // just played.
                new LevelSelector(Game1.GetCurrentLevel(), m_iCurrentLevel);
            }
            else if (applicatorInfo.Equals("Restart") || applicatorInfo.Equals("LostRestart") || applicatorInfo.Equals("CutsceneEnded"))
            {
                ChooseUnits();
            }
        }
        public void PlayCutscene()
        {
            // Only level 0, the tutorial, has no cutscene here; its tutorial cutscenes are given
            // as phases in StartRound.
            List<int> noCutsceneLevels = new List<int>();
            noCutsceneLevels.Add(0);

            if (noCutsceneLevels.Contains(m_iCurrentLevel))
            {
                // Go straight there
                ChooseUnits();
                return;
            }
            else 
            {
                // The path follows the level number; for example, level 3 loads
                // cutscenes/cutscene3.
                new StartupAnimScreen("cutscenes/cutscene" + m_iCurrentLevel, 3000);
            }
        }

        public int WeaponEnableIndex(WeaponTypes type)
        {
            // First level to have that weapon
            switch (type)
            {
                case WeaponTypes.WEAP_LASER:
                    return 0;
                case WeaponTypes.WEAP_MORTAR:
                    return 1;
                case WeaponTypes.WEAP_LIGHTNING:
                    return 2;
                case WeaponTypes.WEAP_PUSH:
                    return 3;
                case WeaponTypes.WEAP_FIRE:
                    return 5;
                case WeaponTypes.WEAP_EXPLOSIVE:
                    return 9;
                case WeaponTypes.WEAP_STICKY:
                    return 12;
                case WeaponTypes.WEAP_MEDIC:
                    return 16;
                case WeaponTypes.WEAP_PUNCTURE:
                    return 19;
                case WeaponTypes.WEAP_CHARGER:
                    // Charger and blind unlock at 100, beyond every RoundData index (0 to 27), so
                    // only filler levels that far along offer them.
                    return 100;
                case WeaponTypes.WEAP_BLIND:
                    return 100;
                default:
                    // Any weapon not listed here throws, so a new WeaponTypes value needs a case
                    // before ChooseUnits can run.
                    throw new ArgumentOutOfRangeException("type");
            }
        }

        public void ChooseUnits()
        {
            // Special levels get four lasers and no armour and go straight to StartRound, skipping
            // RoundStartScreen and the music change.
            if (m_noSelectLevels.Contains(m_iCurrentLevel))
            {
                m_weapRef.Clear();
                m_weapRef.Add(WeaponTypes.WEAP_LASER);
                m_weapRef.Add(WeaponTypes.WEAP_LASER);
                m_weapRef.Add(WeaponTypes.WEAP_LASER);
                m_weapRef.Add(WeaponTypes.WEAP_LASER);

                SetArmor(0);

                StartRound();
                return;
            }

            MusicPlayer.Mp3MusicPlayer.Initialize("music/incompletech/Vibe Ace", true, false);

            m_weapRef.Clear();
            // enabled collects each weapon whose first level is at or below the current one, in
            // the order tested here rather than unlock order. At level 9 that is explosive, fire,
            // laser, lightning, mortar and push; puncture (19), medic (16) and sticky (12) stay
            // locked.
            List<WeaponTypes> enabled = new List<WeaponTypes>();
            if (m_iCurrentLevel >= WeaponEnableIndex(WeaponTypes.WEAP_PUNCTURE))
            {
                enabled.Add(WeaponTypes.WEAP_PUNCTURE);
            }
            if (m_iCurrentLevel >= WeaponEnableIndex(WeaponTypes.WEAP_EXPLOSIVE))
            {
                enabled.Add(WeaponTypes.WEAP_EXPLOSIVE);
            }
            if (m_iCurrentLevel >= WeaponEnableIndex(WeaponTypes.WEAP_FIRE))
            {
                enabled.Add(WeaponTypes.WEAP_FIRE);
            }
            if (m_iCurrentLevel >= WeaponEnableIndex(WeaponTypes.WEAP_LASER))
            {
                enabled.Add(WeaponTypes.WEAP_LASER);
            }
            if (m_iCurrentLevel >= WeaponEnableIndex(WeaponTypes.WEAP_LIGHTNING))
            {
                enabled.Add(WeaponTypes.WEAP_LIGHTNING);
            }
            if (m_iCurrentLevel >= WeaponEnableIndex(WeaponTypes.WEAP_MEDIC))
            {
                enabled.Add(WeaponTypes.WEAP_MEDIC);
            }
            if (m_iCurrentLevel >= WeaponEnableIndex(WeaponTypes.WEAP_MORTAR))
            {
                enabled.Add(WeaponTypes.WEAP_MORTAR);
            }
            if (m_iCurrentLevel >= WeaponEnableIndex(WeaponTypes.WEAP_PUSH))
            {
                enabled.Add(WeaponTypes.WEAP_PUSH);
            }
            if (m_iCurrentLevel >= WeaponEnableIndex(WeaponTypes.WEAP_STICKY))
            {
                enabled.Add(WeaponTypes.WEAP_STICKY);
            }
            if (m_iCurrentLevel >= WeaponEnableIndex(WeaponTypes.WEAP_CHARGER))
            {
                enabled.Add(WeaponTypes.WEAP_CHARGER);
            }
            if (m_iCurrentLevel >= WeaponEnableIndex(WeaponTypes.WEAP_BLIND))
            {
                enabled.Add(WeaponTypes.WEAP_BLIND);
            }
     
            SetArmor(0);
            // The selection screen gets the shared m_weapRef list and this manager; the round
            // starts only when focus returns with UnitsChosen.
            new RoundStartScreen(m_weapRef, enabled, this);
        }

        public void StartRound()
        {
            int itemCount;
            // An armour item is used up only if one is in stock, and the new count is saved at
            // once.
            if (armor != 0)
            {
                itemCount = Game1.GetItemCount(armor);
                if (itemCount > 0)
                {
                    Game1.SetItemCount(armor, itemCount - 1);
                    Game1.SaveGlobalOptions();
                }
            }

            // Regular spawner files come from this folder; for example, level 3 reads
            // EnemySpawners/Normal/enemies03.
            string diff = "EnemySpawners/Normal/";

            int roundNum = m_iCurrentLevel;

            // Make sure array won't run out, also null means it's skipped.
            if (m_iCurrentLevel < RoundData.Count && RoundData[m_iCurrentLevel] != null)
            {
                // In a regular round the spawner file, track, markers and trophy index all come
                // from that level's GlobalEditorData entry.
                new GlobalEditorScreen(roundNum, -1, m_weapRef, "cutscenes/blank", 
                    diff + RoundData[m_iCurrentLevel].spawners, RoundData[m_iCurrentLevel].audioTrack, 
                    RoundData[m_iCurrentLevel].audioMarkers, 0, true, armor, RoundData[m_iCurrentLevel].trophyIndex, m_bIsLatest);
            }
            else if (m_noSelectLevels[0] == m_iCurrentLevel) // We can reuse the index now!
            {
                // The tutorial cutscenes depend on the controller: Xbox and XboxOmni use guitar,
                // drum and keyboard use their own tags, and any other controller falls back to
                // controller.
                string tutorialTag = "controller";
                if (ControlManager.ControllerType() == ControllerTypes.CONT_XBOX ||
                    ControlManager.ControllerType() == ControllerTypes.CONT_XBOXOMNI)
                {
                    tutorialTag = "guitar";
                }
                else if (ControlManager.ControllerType() == ControllerTypes.CONT_XBOXDRUM)
                {
                    tutorialTag = "drum";
                }
                else if (ControlManager.ControllerType() == ControllerTypes.CONT_XBOXKEYBOARD)
                {
                    tutorialTag = "keyboard";
                }

                // The tutorial is one screen with three phases; the first and third cutscenes use
                // the controller tag, and the second is shared.
                GlobalEditorScreen scr1 = new GlobalEditorScreen(roundNum, -1, m_weapRef, "cutscenes/tutorial1" + tutorialTag,
                    "EnemySpawners/tutorial1enemies", "music/incompletech/Rocket", "music/Rocket", 1500, false, 0, 0, m_bIsLatest);

                scr1.AddPhase("cutscenes/tutorial2",
                    "EnemySpawners/tutorial2enemies", "music/incompletech/Rocket", "music/Rocket", 5500);


                scr1.AddPhase("cutscenes/tutorial3" + tutorialTag,
                    "EnemySpawners/tutorial3enemies", "music/incompletech/Rocket", "music/Rocket", 3500);
            }
            else if (m_noSelectLevels[1] == m_iCurrentLevel)
            {
                // Index 7 is a meteor game with 30; index 20 below uses 45.
                new MeteorGame(roundNum, -1, "cutscenes/blank", "music/audionaughtix/techtalk", "music/techtalk", m_bIsLatest, 30);
            }
            else if (m_noSelectLevels[2] == m_iCurrentLevel)
            {
                // Index 13 is a jetpack game whose starting altitude rises with difficulty: 150 on
                // easy, 300 on medium and 480 otherwise.
                int startingAltitude = 150;
                if (Game1.GetDifficulty() == Game1.DIFFICULTY_EASY)
                {
                    startingAltitude = 150;
                }
                else if (Game1.GetDifficulty() == Game1.DIFFICULTY_MEDIUM)
                {
                    startingAltitude = 300;
                }
                else
                {
                    startingAltitude = 480;
                }

                new JetpackGame(roundNum, -1, "cutscenes/blank", "music/audionaughtix/techtalk", "music/techtalk", m_bIsLatest, startingAltitude);
            }
            else if (m_noSelectLevels[3] == m_iCurrentLevel)
            {
                new MeteorGame(roundNum, -1, "cutscenes/blank", "music/audionaughtix/techtalk", "music/techtalk", m_bIsLatest, 45);
            }
            else if (m_noSelectLevels[4] == m_iCurrentLevel)
            {
                // Index 27 is the same jetpack game with higher starts: 200, 400 and 520.
                int startingAltitude = 200;
                if (Game1.GetDifficulty() == Game1.DIFFICULTY_EASY)
                {
                    startingAltitude = 200;
                }
                else if (Game1.GetDifficulty() == Game1.DIFFICULTY_MEDIUM)
                {
                    startingAltitude = 400;
                }
                else
                {
                    startingAltitude = 520;
                }

                new JetpackGame(roundNum, -1, "cutscenes/blank", "music/audionaughtix/techtalk", "music/techtalk", m_bIsLatest, startingAltitude);
            }
            else
            {
                // Levels 28 and above reach this branch and get the filler spawner, the Rocket
                // track and trophy index -100.
                new GlobalEditorScreen(roundNum, -1, m_weapRef, 
                    "cutscenes/blank", diff + "filler", "music/incompletech/Rocket", "music/Rocket", 
                    0, true, armor, -100, m_bIsLatest);
            }
        }

        /// <summary>
        /// One regular level: the spawner file name (added to the Normal folder path), the audio
        /// track, its marker file and the trophy index, all passed unchanged to GlobalEditorScreen.
        /// </summary>
        private class GlobalEditorData
        {
            public string spawners;
            public string audioTrack;
            public string audioMarkers;
            public int trophyIndex;

            public GlobalEditorData(string spawn, string track, string markers, int trophy)
            {
                spawners = spawn;
                audioTrack = track;
                audioMarkers = markers;
                trophyIndex = trophy;
            }
        }
    }
}
