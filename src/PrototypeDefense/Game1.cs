/*
 * Runs the game loop over a stack of screens and holds the game's shared static state: progress,
 * items, trophies, score and saved options. Update passes input and updates to the top screen and
 * on down through each screen that asks for its parent to get them too, and Draw renders that
 * parent chain before the top screen. SaveGlobalOptions and LoadGlobalOptions only set a request
 * flag; HandleSaveLoadOptions, polled every Update, waits for the storage device selector before
 * writing or reading GameOptions.sav as XML. Most state is static, so the constructor
 * reinitializes it.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

using Renderer;
using Skeleton;
using Screens;
using MusicPlayer;
using MathTools;
#endregion

namespace PrototypeDefense
{
  /// <summary>
  /// This is the main type for your game
  /// </summary>
  public class Game1 : Microsoft.Xna.Framework.Game
  {
    /// <summary>
    /// Separate trackers for the update and draw phases, each advanced from the GameTime passed to
    /// its own phase.
    /// </summary>
    TimeTracker m_tUpdateTracker, m_tDrawTracker;

    GraphicsDeviceManager graphics;
    SpriteBatch spriteBatch;

    /// <summary>
    /// The last element is the active screen; Update, Draw and PeekScreen call Last on it, so it
    /// must not be empty.
    /// </summary>
    private static List<Screen> m_stkScreens;

    private static BasicEffect basicEffect;
    private VertexDeclaration positionColorVertexDeclaration;
    private Matrix worldMatrix;
    private Matrix viewMatrix;
    /// <summary>
    /// Visible region in world units, 1280 wide; built in Initialize and shared with SceneRenderer.
    /// </summary>
    private static Rectangle projectionRect;
    private static Matrix projectionMatrix;

    private Vector2 cameraOffset;

    private RenderSprite m_fps;
    private List<int> Last60FramesDrawTimer;
    private double avgDrawRate;

    #region Load data globals
    private static IAsyncResult getDeviceResult = null;
    private static StorageDevice m_StorageDevice = null;
    private static bool m_bSaveOptionsRequested = false, m_bLoadOptionsRequested = false, m_bAdvancedOptions = false, m_bIsShowingDeviceSelector = false;

    /// <summary>
    /// Written and read with XmlSerializer; on load any SaveVersion other than 1 makes the loader
    /// fall back to defaults.
    /// </summary>
    public struct optionSet
    {
      public int SaveVersion;

      //Normal Options
      public int LevelNum;
      public int MusicVol;
      public int SFXVol;
      public int BeatOffset;

      //Advanced Options
      public int NumItem0, NumItem1, NumItem2, NumItem3, NumItem4;
      public int Difficulty;
      public bool[] Trophies;
      public int[] LevelsWon;
      public bool[] ChallengesWon;
      public bool MessageDisplayed;
      public int MessageDisplayMinute;
      public int TimePlayed;
    }
    #endregion

    #region Possible Items
    /// <summary>
    /// -1 means no level is selected; SetCurrentLevel resets the lose count whenever this value
    /// changes.
    /// </summary>
    private static int m_iCurrentLevel = -1;
    #endregion Possible Items

    private RenderSprite screenSprite;
    static bool m_bExit = false;
    static int m_iLoseCount = 0;
    /// <summary>
    /// Five entries; slot 0 is the level item and holds -1 instead of a count.
    /// </summary>
    private static List<int> m_itemCounts;
    private static int m_iDifficulty = DIFFICULTY_EASY;

    private static bool[] m_trophies;
    private static bool[] m_challengesWon;
    private static int[] m_levelsWon;
    /// <summary>
    /// Length of m_trophies; SetTrophy ignores indices outside 0 to 18.
    /// </summary>
    private const int TrophyCount = 19;
    public const int DIFFICULTY_EASY = 0, DIFFICULTY_MEDIUM = 1;

    private static bool m_bMessageDisplayed;
    private static int m_iMessageDisplayMinute;
    /// <summary>
    /// Both count milliseconds of elapsed game time.
    /// </summary>
    private static int m_iTimePlayed, m_iTrialTimePlayed;
    /// <summary>
    /// Set true once a load opens the save container, and false when a load finds no usable device.
    /// </summary>
    private static bool m_bCanSave;

    private static float score;
    private static bool sm_bIsDamaged;

    /// <summary>
    /// Arrays are sized for 19 trophies, 5 challenges and 10 levels, with every level starting at
    /// -1, below every difficulty value, so any win is recorded by SetWonLevel.
    /// </summary>
    public Game1()
    {
      m_iTrialTimePlayed = 0;
      m_bCanSave = false;
      m_trophies = new bool[TrophyCount];
      m_challengesWon = new bool[5];

      m_levelsWon = new int[10];
      ResetLevelsWon();

      m_iDifficulty = DIFFICULTY_EASY;

      m_iLoseCount = 0;

      m_bExit = false;
      m_iCurrentLevel = -1;

      getDeviceResult = null;
      m_StorageDevice = null;
      m_bSaveOptionsRequested = false;
      m_bLoadOptionsRequested = false;
      m_bAdvancedOptions = false;
      m_bIsShowingDeviceSelector = false;

      graphics = new GraphicsDeviceManager(this);
      graphics.PreferredBackBufferHeight = 720;
      graphics.PreferredBackBufferWidth = 1280;

      Content.RootDirectory = "Content";
    }

    /// <summary>
    /// Allows the game to perform any initialization it needs to before starting to run.
    /// This is where it can query for any required services and load any non-graphic
    /// related content.  Calling base.Initialize will enumerate through any components
    /// and initialize them as well.
    /// </summary>
    protected override void Initialize()
    {
      m_itemCounts = new List<int>();
      m_itemCounts.Add(-1); //Level item doesn't use the item count.
      m_itemCounts.Add(0);
      m_itemCounts.Add(0);
      m_itemCounts.Add(0);
      m_itemCounts.Add(0);

      m_tUpdateTracker = new TimeTracker();
      m_tDrawTracker = new TimeTracker();

      ControlManager.Initialize();
      VectorTools.Initialize();

      m_stkScreens = new List<Screen>();

      // Set up a new basic effect, and enable vertex colors.
      positionColorVertexDeclaration = VertexPositionColor.VertexDeclaration;

      // The effect is handed to SceneRenderer in LoadContent, which base.Initialize calls only
      // after this setup has run.
      basicEffect = new BasicEffect(graphics.GraphicsDevice)
      {
          VertexColorEnabled = true
      };

      //Create a view matrix - i.e. set up where the camera is in the scene
      viewMatrix = Matrix.CreateLookAt(new Vector3(0.0f, 0.0f, 1f), Vector3.Zero, Vector3.Up);

      // This is the viewport height in 1280-wide units. At 1280x720 it gives 720 with the rect
      // starting at y 0. At 640x480 it gives 960, so the rect starts at y -120 to keep the
      // 720-high scene centred vertically.
      float scaleHtoW = (1280.0f / GraphicsDevice.Viewport.Width) * GraphicsDevice.Viewport.Height;
      // Passing Bottom then Top to the off-center projection makes y grow downward, as in screen
      // coordinates.
      projectionRect = new Rectangle(0, (int)((720 - scaleHtoW) / 2f), 1280, (int)scaleHtoW);

      //Create a projection matrix - i.e. set up how the camera sees the world
      projectionMatrix = Matrix.CreateOrthographicOffCenter(projectionRect.Left,
                                                            projectionRect.Right,
                                                            projectionRect.Bottom,
                                                            projectionRect.Top,
                                                            1,
                                                            1000.0f);

      // SceneRenderer gets the same rectangle so its coordinates match the projection.
      SceneRenderer.SetProjectionRectSpace(projectionRect);
      cameraOffset = new Vector2(0, 0);

      //The world position of the camera we have set up before - make it the same as what we do for depth.
      worldMatrix = Matrix.CreateTranslation(0, 0, -1f);

      // Set up the required matrices.
      basicEffect.World = worldMatrix;
      basicEffect.View = viewMatrix;
      basicEffect.Projection = projectionMatrix;
      // Recreates the stack, leaving it empty until LoadContent constructs the first screens.
      m_stkScreens = new List<Screen>();


      Last60FramesDrawTimer = new List<int>();
      avgDrawRate = 0;
      SoundEffect.MasterVolume = 0.7f;
      // base.Initialize calls LoadContent, so the effect and matrices above are ready when the
      // renderer is set up.
      base.Initialize();
    }

    /// <summary>
    /// LoadContent will be called once per game and is the place to load
    /// all of your content.
    /// </summary>
    protected override void LoadContent()
    {
      MediaPlayer.IsRepeating = false;

      spriteBatch = new SpriteBatch(GraphicsDevice);
      // The renderer, sprite, sound and character managers receive the device and content manager
      // before any screen is constructed below.
      Renderer.SceneRenderer.SetGraphicsDevice(GraphicsDevice, basicEffect, spriteBatch, this.Content);
      Renderer.SpriteManager.Initialize(GraphicsDevice, this.Content);
      SoundManager.Initialize(this.Content);
      Skeleton.CharacterResourceManager.Initialize(this.Content);

      // Update and Draw need at least one screen on the stack by the first frame.
      new StartScreen(true);
      new SplashScreen(2000);

      m_fps = SpriteManager.GetSprite("images/menus/circleinner", new Vector2(100, 100), 1f);

      screenSprite = SpriteManager.GetSprite("images/menus/circleinner", new Rectangle(50, 50, 2, 2), new Vector2(0, 0), 0.9f);
      screenSprite.Alpha = 0.5f;

      ParticleManager.Initialize();
    }

    public static void ExitGame()
    {
      // Only sets a flag; Update calls Exit on its next run, so the current frame still finishes.
      m_bExit = true;
    }

    /// <summary>
    /// UnloadContent will be called once per game and is the place to unload
    /// all content.
    /// </summary>
    protected override void UnloadContent()
    {
    }

    public static bool TrialTimeUp()
    {
      // Seven minutes in milliseconds: 1000 * 60 * 7 = 420000.
      return m_iTrialTimePlayed > 1000 * 60 * 7;
    }

    /// <summary>
    /// Allows the game to run logic such as updating the world,
    /// checking for collisions, gathering input, and playing audio.
    /// </summary>
    /// <param name="gameTime">Provides a snapshot of timing values.</param>
    protected override void Update(GameTime gameTime)
    {
      // Play time stops counting once the message has been displayed.
      if (!m_bMessageDisplayed)
      {
        m_iTimePlayed += gameTime.ElapsedGameTime.Milliseconds;
      }
      // IsTrial always returns false, so trial time stays at zero.
      if (IsTrial())
      {
        m_iTrialTimePlayed += gameTime.ElapsedGameTime.Milliseconds;
      }

      // Allows the game to exit
      if (m_bExit)
      {
        Exit();
      }

      // Runs before any screen updates, so a save or load requested during the previous frame is
      // processed first.
      HandleSaveLoadOptions();

      m_tUpdateTracker.Update(gameTime);
      ControlManager.UpdateInput(gameTime);
      MusicPlayer.Mp3MusicPlayer.Update(m_tUpdateTracker, false);
      SoundManager.Update(m_tUpdateTracker);

      // Input goes to the top screen, then down while each screen sets HandleInputParent; the
      // bottom screen must not set it, or the index drops below zero.
      m_stkScreens.Last().HandleInput(m_tUpdateTracker);
      int EndIndex = m_stkScreens.Count() - 1;

      while (m_stkScreens[EndIndex].HandleInputParent)
      {
        EndIndex--;
        m_stkScreens[EndIndex].HandleInput(m_tUpdateTracker);
      }

      // Updates use the same top-down walk, driven by UpdateParent.
      m_stkScreens.Last().Update(m_tUpdateTracker);
      EndIndex = m_stkScreens.Count - 1;

      while (m_stkScreens[EndIndex].UpdateParent)
      {
        EndIndex--;
        m_stkScreens[EndIndex].Update(m_tUpdateTracker);
      }

      ParticleManager.Update(m_tUpdateTracker);

      base.Update(gameTime);
    }

    /// <summary>
    /// This is called when the game should draw itself.
    /// </summary>
    /// <param name="gameTime">Provides a snapshot of timing values.</param>
    protected override void Draw(GameTime gameTime)
    {
      m_tDrawTracker.Update(gameTime);

      // make sure that remove anything from the back buffer
      GraphicsDevice.Clear(new Color(33, 28, 43));

      //Turn on wrapping - so we can see our repeating card texture over the whole screen
      GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

      GameBeginDraw();

      SceneRenderer.SetActiveTexture(null);
      spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

      SceneRenderer.IniFrame(false);

      int index = m_stkScreens.Count - 1;
      // Parents are drawn before the top screen, nearest parent first, walking down while each
      // screen sets DrawParent.
      while (m_stkScreens[index].DrawParent)
      {
        index--;
        m_stkScreens[index].Draw(m_tDrawTracker);
      }

      // For these top screens the batch is flushed and restarted, so everything the parents queued
      // is drawn before the top screen starts its own batch.
      if ((m_stkScreens.Last()) is PauseScreen || (m_stkScreens.Last()) is SplashScreen || (m_stkScreens.Last()) is CreditScreen || (m_stkScreens.Last()) is ConfirmUnitScreen)
      {
        SpriteManager.Draw(gameTime); //Completely terminate this sprite batch to restore the renderstates to their normal values.
        spriteBatch.End();

        GameEndDraw();

        GameBeginDraw();

        SceneRenderer.SetActiveTexture(null);
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
        Renderer.SceneRenderer.IniFrame(false);
      }

      m_stkScreens.Last().Draw(m_tDrawTracker);
      ParticleManager.Draw(m_tDrawTracker);

      SpriteManager.Draw(gameTime);

      spriteBatch.End();

      GameEndDraw();

      // This method draws the "next frame"
      base.Draw(gameTime);
    }

    /// <summary>
    /// Empty hook called before each sprite batch begins.
    /// </summary>
    private void GameBeginDraw()
    {
    }

    private void GameEndDraw()
    {
    }

    /// <summary>
    /// The pushed screen becomes the top and gets input, updates and draws from then on.
    /// </summary>
    public static void PushScreen(Screen s)
    {
      m_stkScreens.Add(s);
    }

    /// <summary>
    /// Removes the top screen and passes s to the newly exposed screen's OnRegainFocus; if the
    /// stack is empty afterwards, no screen is notified.
    /// </summary>
    public static void PopScreen(string s = "")
    {
      m_stkScreens.Remove(m_stkScreens.Last());

      if (m_stkScreens.Count > 0)
      {
        m_stkScreens.Last().OnRegainFocus(s);
      }
    }

    public static Screen PeekScreen()
    {
      return m_stkScreens.Last();
    }

    /// <summary>
    /// Only non-negative amounts change the score: for f = -5 the score gains -5 then loses -5,
    /// ending unchanged.
    /// </summary>
    public static void RegisterDamage(float f)
    {
      score += f;
      if (f < 0)
      {
        score -= f;
      }
    }

    public static void ResetScore()
    {
      score = 0;
    }

    public static float GetScore()
    {
      return score;
    }

    public static int LoseCount { get { return m_iLoseCount; } set { m_iLoseCount = value; } }
    public static float DepthDivisor { get { return 667; } }

    /// <summary>
    /// -1 marks a level as not won; SetWonLevel raises entries to the difficulty won.
    /// </summary>
    public static void ResetLevelsWon()
    {
      for (int i = 0; i < m_levelsWon.Count(); i++)
      {
        m_levelsWon[i] = -1;
      }
    }

    public static void ResetProgress()
    {
      ResetLevelsWon();
      m_iCurrentLevel = -1;

      m_iLoseCount = 0;

      for (int i = 0; i < m_itemCounts.Count; i++)
      {
        m_itemCounts[i] = 0;
      }

      // The zeroing loop clears slot 0 too, so it is restored to -1 for the level item.
      m_itemCounts[0] = -1;

      for (int i = 0; i < m_trophies.Count(); i++)
      {
        m_trophies[i] = false;
      }

      for (int i = 0; i < m_challengesWon.Count(); i++)
      {
        m_challengesWon[i] = false;
      }
    }


    /// <summary>
    /// Marks the message as displayed once whole minutes played reach m_iMessageDisplayMinute;
    /// 900000 ms is 15 minutes, which meets a minute of 15.
    /// </summary>
    public static void SpawnTestDataScreen()
    {
      if (!m_bMessageDisplayed)
      {
        if ((m_iTimePlayed / 1000 / 60) >= m_iMessageDisplayMinute)
        {
          m_bMessageDisplayed = true;
        }
      }
    }

    public static int GetTimePlayed()
    {
      // Whole minutes by integer division: 125000 ms gives 2.
      return m_iTimePlayed / 1000 / 60;
    }

    /// <summary>
    /// Clears the cached device and pending selector result, so the next GetStorageDevice call
    /// opens the selector again.
    /// </summary>
    public static void ResetSaveState()
    {
      m_StorageDevice = null;
      Game1.getDeviceResult = null;
      m_bSaveOptionsRequested = false;
      m_bLoadOptionsRequested = false;
      m_bAdvancedOptions = false;
      m_bIsShowingDeviceSelector = false;
    }

    /// <summary>
    /// Returns the cached device when there is one; otherwise opens the storage device selector
    /// once and polls it on later calls, reporting isRetrieving while it is open. On completion the
    /// device is cached, so later calls return it directly.
    /// </summary>
    public static StorageDevice GetStorageDevice(out bool isRetrieving)
    {
      bool isGuideVisible = false;
      // With this set to true, a cached device always takes the else-if branch below, and a
      // missing signed-in gamer does not stop the selector from opening.
      isGuideVisible = true;

      if (m_StorageDevice != null && !isGuideVisible)
      {
        PlayerIndex index = ControlManager.GetPlayerIndex(ControlManager.ActiveMenuIndex);
        SignedInGamer player = Gamer.SignedInGamers[index];

        if (player != null)
        {
          isRetrieving = false;
          return m_StorageDevice;
        }
        else
        {
          m_StorageDevice = null;
        }
      }
      else if (m_StorageDevice != null)
      {
        isRetrieving = false;
        return m_StorageDevice;
      }

      PlayerIndex possiblyInvalid = ControlManager.GetPlayerIndex(ControlManager.ActiveMenuIndex);
      SignedInGamer NewActivePlayer = null;
      // The last gamer whose PlayerIndex matches the active menu controller is kept.
      foreach(SignedInGamer player in Gamer.SignedInGamers)
      {
        if (player.PlayerIndex == possiblyInvalid)
        {
          NewActivePlayer = player;
        }
      }

      if (!isGuideVisible && NewActivePlayer == null)
      {
        isRetrieving = false;
        return null;
      }

      // The async result is kept after completion, so the selector opens at most once until
      // ResetSaveState clears it.
      if (Game1.getDeviceResult == null)
      {
        Game1.getDeviceResult = Guide.BeginShowStorageDeviceSelector(ControlManager.GetPlayerIndex(ControlManager.ActiveMenuIndex), null, null);
        m_bIsShowingDeviceSelector = true;
      }

      if (Game1.getDeviceResult.IsCompleted)
      {
        if (m_bIsShowingDeviceSelector)
        {
          //Acquire the StorageDevice
          m_StorageDevice = Guide.EndShowStorageDeviceSelector(Game1.getDeviceResult);
          m_bIsShowingDeviceSelector = false;
        }
        //Return the Acquired device
        isRetrieving = false;
        return m_StorageDevice;
      }
      else
      {
        isRetrieving = true;
        return null;
      }
    }
    public static void SetCurrentLevel(int i)
    {
      if (i != m_iCurrentLevel) //If we've changed levels, reset the "times you've lost on this level" for health meter visibility.
      {
        m_iLoseCount = 0;
      }
      m_iCurrentLevel = i;
    }
    public static int GetCurrentLevel()
    {
      return m_iCurrentLevel;
    }
    public static int GetItemCount(int i)
    {
      return m_itemCounts[i];
    }
    public static void SetItemCount(int i, int count)
    {
      m_itemCounts[i] = count;
    }
    public static int GetDifficulty()
    {
      return m_iDifficulty;
    }
    public static void SetDifficulty(int i)
    {
      m_iDifficulty = i;
    }
    public static bool IsTrial()
    {
      return false;
    }
    public static bool[] GetTrophies()
    {
      return m_trophies;
    }
    public static void ResetDamageRegistry()
    {
      sm_bIsDamaged = false;
    }
    public static void RegisterDamage()
    {
      sm_bIsDamaged = true;
    }

    public static bool NoDamageRegistered()
    {
      return !sm_bIsDamaged;
    }

    public static int[] GetLevelsWon()
    {
      return m_levelsWon;
    }
    public static void SetWonLevel(int i, int difficulty)
    {
      // Out-of-range indices are ignored and a level only moves up: a medium (1) win after easy
      // (0) stores 1, and a later easy win leaves it at 1.
      if ((i >= 0) && (i < m_levelsWon.Count()) && (m_levelsWon[i] < difficulty))
      {
        m_levelsWon[i] = difficulty;
      }
    }
    public static void SetWonChallenge(int i)
    {
      if ((i >= 0) && (i < m_challengesWon.Count()))
      {
        m_challengesWon[i] = true;
      }
    }
    public static bool[] GetChallengesWon()
    {
      return m_challengesWon;
    }
    public static void SetTrophy(int i)
    {
      if ((i < TrophyCount) && (i >= 0))
      {
        m_trophies[i] = true;
      }
    }
    /// <summary>
    /// A call while a save is already pending does nothing; the write itself happens in
    /// HandleSaveLoadOptions during Update.
    /// </summary>
    public static void SaveGlobalOptions()
    {
      if (!m_bSaveOptionsRequested)
      {
          m_bSaveOptionsRequested = true;
          bool isretrieving = false;
          StorageDevice d = GetStorageDevice(out isretrieving);
      }
    }

    /// <summary>
    /// Follows the same pattern for loading, but a pending save is handled first because
    /// HandleSaveLoadOptions checks the save flag before the load flag.
    /// </summary>
    public static void LoadGlobalOptions()
    {
      if (!m_bLoadOptionsRequested)
      {
        m_bLoadOptionsRequested = true;
        bool isretrieving = false;
        StorageDevice d = GetStorageDevice(out isretrieving); 
      }
    }

    /// <summary>
    /// Each request flag is cleared only once device retrieval is no longer in progress, so a
    /// request stays pending across frames while the selector is open.
    /// </summary>
    public void HandleSaveLoadOptions()
    {
      if (m_bSaveOptionsRequested) //If we aren't requesting a load or save operation, do nothing here.
      {
        try
        {
          bool isRetrieving = false;
          StorageDevice device = GetStorageDevice(out isRetrieving);

          if (!isRetrieving && device != null && device.IsConnected) //Open a StorageContainer and save a new options set
          {
            //Set up the optionSet to save
            optionSet options = new optionSet();

            options.SaveVersion = 1;

            // The arrays are stored as references, and both volumes are written as the fixed value
            // 10.
            options.Trophies = m_trophies;
            options.ChallengesWon = m_challengesWon;
            options.LevelsWon = m_levelsWon;

            options.LevelNum = GetCurrentLevel();
            options.MusicVol = 10;
            options.SFXVol = 10;
            options.BeatOffset = Mp3MusicPlayer.SecondaryOffset;

            if (options.LevelNum <= 1)//We're on the menu or tutorial - we don't want to still have items selected!
            {
              // Slot 0 gets -1 rather than 0, keeping the level item's marker.
              m_itemCounts[0] = -1;
              m_itemCounts[1] = 0;
              m_itemCounts[2] = 0;
              m_itemCounts[3] = 0;
              m_itemCounts[4] = 0;
            }
            options.NumItem0 = m_itemCounts[0];
            options.NumItem1 = m_itemCounts[1];
            options.NumItem2 = m_itemCounts[2];
            options.NumItem3 = m_itemCounts[3];
            options.NumItem4 = m_itemCounts[4];

            options.Difficulty = GetDifficulty();
            options.MessageDisplayed = m_bMessageDisplayed;
            options.MessageDisplayMinute = m_iMessageDisplayMinute;
            options.TimePlayed = m_iTimePlayed;

            //Open the Container
            using StorageContainer savecontainer = device.OpenContainer("BattleBeat");

            // Create the path to the file 
            string dataPath = System.IO.Path.Combine(savecontainer.Path, "GameOptions.sav");

            // Open the file, creating it if necessary
            using FileStream fs = File.Open(dataPath, FileMode.Create);

            XmlSerializer serializer = new XmlSerializer(typeof(optionSet));

            // Save the data to the file
            serializer.Serialize(fs, options);

            fs.Close();

            // Dispose the container, to commit changes
            savecontainer.Dispose();
          }

          // An exception skips this step, so a failed save stays requested and is tried again on
          // the next Update.
          if (!isRetrieving)
          {
            m_bSaveOptionsRequested = false;
          }
        }
        catch (Exception e)
        {
          //Do nothing - this will recieve null data the first time the player example is loaded.
        }
      }
      else if (m_bLoadOptionsRequested) //We are requesting a load operation - LOAD
      {
        bool isRetrieving = false;
        StorageDevice device = GetStorageDevice(out isRetrieving);

        if (!isRetrieving && device != null && device.IsConnected)
        {
          try
          {
            // Open the save container
            using StorageContainer container = device.OpenContainer("BattleBeat");

            string dataPath = System.IO.Path.Combine(container.Path, "GameOptions.sav");
            // Saving is enabled once the container opens, whether or not a save file exists yet.
            m_bCanSave = true;

            // IsTrial is always false, so only a missing file leads to defaults here.
            if (File.Exists(dataPath) && !IsTrial())
            {
              //ContainterInfo file exists - open the file
              using FileStream fs = File.Open(dataPath, FileMode.Open);

              optionSet options = new optionSet();

              XmlSerializer serializer = new XmlSerializer(typeof(optionSet));

              XmlReaderSettings readerSettings = new XmlReaderSettings();
              // A file containing a DTD makes the reader throw, and the catch below then applies
              // defaults.
              readerSettings.ProhibitDtd = true;
              XmlReader reader = XmlReader.Create(fs, readerSettings);

              // Read the data from the file
              options = (optionSet)serializer.Deserialize(reader);

              if (options.SaveVersion == 1)
              {
                //If we have our trophies, load them
                if (options.Trophies != null)
                {
                  // Trophy and challenge arrays are replaced wholesale, so their lengths come from
                  // the file.
                  m_trophies = options.Trophies;
                }
                if (options.ChallengesWon != null)
                {
                  m_challengesWon = options.ChallengesWon;
                }
                if (options.LevelsWon != null)
                {
                  // Levels are copied element by element: extra entries in the file are dropped
                  // and missing ones keep their current values.
                  for (int i = 0; i < options.LevelsWon.Count(); i++)
                  {
                    if (i < m_levelsWon.Count())
                    {
                      m_levelsWon[i] = options.LevelsWon[i];
                    }
                  }
                }
                // Caps the level at 9, the last index of m_levelsWon; a saved -1 stays -1, and a
                // changed level resets the lose count.
                SetCurrentLevel(Math.Min(options.LevelNum, m_levelsWon.Count() - 1));

                m_itemCounts[0] = options.NumItem0;
                m_itemCounts[1] = options.NumItem1;
                m_itemCounts[2] = options.NumItem2;
                m_itemCounts[3] = options.NumItem3;
                m_itemCounts[4] = options.NumItem4;

                SetDifficulty(options.Difficulty);

                Mp3MusicPlayer.SecondaryOffset = options.BeatOffset;

                m_bMessageDisplayed = options.MessageDisplayed;
                m_iMessageDisplayMinute = options.MessageDisplayMinute;
                m_iTimePlayed = options.TimePlayed;
              }
              else
              {
                SetOptionsDefault();
              }

              fs.Close();

            }
            else
            {
              SetOptionsDefault();
            }

            container.Dispose();
          }
          catch (Exception e)
          {
            // Any failure while reading, including a malformed file, falls back to defaults.
            SetOptionsDefault();
          }
        }
        else if (!isRetrieving)
        {
          // Without a usable device the game runs on defaults with saving disabled.
          SetOptionsDefault();
          m_bCanSave = false;
        }

        if (!isRetrieving)
        {
          m_bLoadOptionsRequested = false;
        }
      }
    }

    public static bool CanSave()
    {
      return m_bCanSave;
    }

    /// <summary>
    /// Resets level, items, difficulty and play time, and picks the message minute from a random
    /// value: below 0.5 gives 8, below 0.8 gives 15, up to 1.0 gives 25; for example, 0.65 gives
    /// 15.
    /// </summary>
    public static void SetOptionsDefault()
    {
      SetCurrentLevel(-1);

      m_itemCounts[0] = -1;
      m_itemCounts[1] = 0;
      m_itemCounts[2] = 0;
      m_itemCounts[3] = 0;
      m_itemCounts[4] = 0;

      SetDifficulty(DIFFICULTY_EASY);

      m_bMessageDisplayed = false;
      float rand = SceneRenderer.GetRand(0, 1);
      if (rand < .5f)
      {
        m_iMessageDisplayMinute = 8;
      }
      else if (rand < .8f)
      {
        m_iMessageDisplayMinute = 15;
      }
      else if (rand <= 1.0f)
      {
        m_iMessageDisplayMinute = 25;
      }
      m_iTimePlayed = 0;
    }

    /// <summary>
    /// False unless the active menu controller has a gamer signed in to Live whose communication
    /// privilege is not Blocked.
    /// </summary>
    public static bool CanSendMessageToFriend()
    {
      PlayerIndex index = ControlManager.GetPlayerIndex(ControlManager.ActiveMenuIndex);
      SignedInGamer player = null;
      foreach (SignedInGamer p in Gamer.SignedInGamers)
      {
        if (p.PlayerIndex == index)
        {
          player = p;
        }
      }

      if (player == null || !(player.IsSignedInToLive) || player.Privileges.AllowCommunication == GamerPrivilegeSetting.Blocked)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Repeats the CanSendMessageToFriend check and shows an error screen instead of the compose
    /// dialog when it fails.
    /// </summary>
    public static void SendMessageToFriend(string text)
    {
      PlayerIndex index = ControlManager.GetPlayerIndex(ControlManager.ActiveMenuIndex);
      SignedInGamer player = null;
      foreach (SignedInGamer p in Gamer.SignedInGamers)
      {
        if (p.PlayerIndex == index)
        {
          player = p;
        }
      }

      if (player == null || !(player.IsSignedInToLive) || player.Privileges.AllowCommunication == GamerPrivilegeSetting.Blocked)
      {
        new GenericErrScreen(ControlManager.ActiveMenuIndex,
          "        The controller you are trying to use is not using\n" +
          "     an account that can  message other users.\n" +
          "             Please use an XBox Live account\n" +
          "              capable of messaging.");

        return;
      }

      Guide.ShowComposeMessage(ControlManager.GetPlayerIndex(ControlManager.ActiveMenuIndex), text, null);
    }

    /// <summary>
    /// Uses the given controller index rather than the active menu one, and checks the purchase
    /// privilege before opening the marketplace.
    /// </summary>
    public static void ShowPurchaseScreen(int controlIndex)
    {
      PlayerIndex index = ControlManager.GetPlayerIndex(controlIndex);
      SignedInGamer player = null;
      foreach (SignedInGamer p in Gamer.SignedInGamers)
      {
        if (p.PlayerIndex == index)
        {
          player = p;
        }
      }

      if (player == null || !(player.IsSignedInToLive) || player.Privileges.AllowPurchaseContent == false)
      {
        new GenericErrScreen(controlIndex,
          "        The controller you are trying to use is not using\n" +
          "     an account that can purchase XBox Indie Games.\n" +
          "             Please use an XBox Live account\n" +
          "              capable of purchasing content.");

        return;
      }

      Guide.ShowMarketplace(index);
    }
  }
}
