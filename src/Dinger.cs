/*
 * Runs an XNA-style side-scrolling bus game. A title screen picks one of four levels, and each
 * level scatters girls along a 10000-unit street that wraps around; level 4 adds clouds and rain.
 * Update reads the keyboard and moves the shared scroll position ScreenX and the bus state. It
 * lets girls board, leave by the back door or unload at a stop, and tallies wanted and unwanted
 * passengers into the ScoreLine fields. Draw reads those same fields to paint the street, the bus,
 * sprites sorted by Y, the HUD and overlays. A level starts only through an InitLevel method,
 * which resets the per-level fields before creating the girls.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Dinger
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public class Dinger : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        /// <summary>
        /// hudFont draws the large shadowed texts (title menu, level results, bonus); hudFont2
        /// draws the HUD bar, the help lines and the continue prompt.
        /// </summary>
        SpriteFont hudFont;
        SpriteFont hudFont2;

        private Bus myBus;

        /// <summary>
        /// Street1 to Street5 are the five background panels, which DrawBackground places 2000
        /// world units apart; the Sign textures are picked by GameLevel.
        /// </summary>
        private Texture2D Street1;
        private Texture2D Street2;
        private Texture2D Street3;
        private Texture2D Street4;
        private Texture2D Street5;
        private Texture2D GameTitle;
        private Texture2D Sign1;
        private Texture2D Sign2;
        private Texture2D Sign3;
        private Texture2D Sign4;
        private Texture2D ScoreLine;
        private Texture2D LevelComplete;
        private Texture2D BottomScreenMessage;

        /// <summary>
        /// Per-level actors. Each InitLevel method clears all three lists before refilling them,
        /// and Update and Draw walk them every frame.
        /// </summary>
        public System.Collections.Generic.List<Girl> GirlList = new System.Collections.Generic.List<Girl>();
        public System.Collections.Generic.List<Ninja> NinjaList = new System.Collections.Generic.List<Ninja>();
        public System.Collections.Generic.List<Cloud> CloudList = new System.Collections.Generic.List<Cloud>();

        /// <summary>
        /// 0 means the title screen and 1 to 4 the level being played. Update, Draw and CreateGirls
        /// branch on level 4 to switch from pattern goals to umbrella goals.
        /// </summary>
        private int GameLevel = 0;
        /// <summary>
        /// Set by MoveGirlsOffBus once the bus is empty and no wanted girls remain; it turns on the
        /// results panel, stops the music and lets Space return to the title.
        /// </summary>
        private bool LevelIsDone = false;
        private bool ShowBusFullSign = false;
        /// <summary>
        /// Number of girls created with the wanted pattern (levels 1-3) or with an umbrella (level
        /// 4); CheckForBonus also compares the wanted passenger count with it.
        /// </summary>
        private int TargetLimit = 0;
        private int TargetGirlPattern = 0;
        /// <summary>
        /// Every sound call checks this flag. The music and rain instances exist only while it is
        /// on, and the music cleanup on return to the title relies on that.
        /// </summary>
        private bool SoundOn = true;
        /// <summary>
        /// Scroll position of the view in world units, kept within 0..9999 by the wrap checks in
        /// Update; sprites are drawn at their world X minus this value.
        /// </summary>
        private int ScreenX = 0;
        /// <summary>
        /// Horizontal position of the sliding title image, and a frame counter that reveals the
        /// menu lines one by one in DrawGameIntro.
        /// </summary>
        private int TitleX = 0;
        private int TitleTextCounter = 0;
        /// <summary>
        /// Escape state from the previous Update, so Escape acts only on a fresh press. The press
        /// that leaves a level is still held on the next frame and must not also close the game
        /// from the title.
        /// </summary>
        private bool PreviousEscapeDown = false;
        /// <summary>
        /// A single Random feeds all creation code and is also handed to every cloud.
        /// </summary>
        private System.Random GlobalRandom = new System.Random();
        /// <summary>
        /// Frames left to show the finger on the bus. It is set to 50 when a girl raises ShowFinger
        /// and cleared at once when the front door closes.
        /// </summary>
        private int ShowFingerTimer = 0;
        /// <summary>
        /// Frames until the back door may release another girl; SendGirlsOutBackDoor sets it to 100
        /// and Update counts it down.
        /// </summary>
        private int BackDoorTimer = 0;
        private bool BonusEarned = false;
        /// <summary>
        /// Counts Draw calls while the results panel shows with a bonus, which drives the blinking
        /// of the bonus text.
        /// </summary>
        private int BonusMessageTimer = 0;
        /// <summary>
        /// The help overlays show while this is above 0. Every level start decrements it before
        /// the level is drawn, so starting at 4 they appear for the first three levels played.
        /// </summary>
        private int LevelsLeftForHelpMessage = 4;
        /// <summary>
        /// True while the looping rain instance exists; it guards both the creation and the
        /// disposal of that instance.
        /// </summary>
        private bool StartedPlayingRainLoop = false;

        private SoundEffect SFlip;
        private SoundEffect SLevelDone;
        private SoundEffect SLevelDoneBonus;
        private SoundEffect SThunder;
        private SoundEffect SRainLoop;
        /// <summary>
        /// Looping rain instance for level 4, created in Update and stopped and disposed on return
        /// to the title.
        /// </summary>
        private SoundEffectInstance SoundLoopInstance;

        private SoundEffect SMusic1;
        /// <summary>
        /// Looping music instance. Each InitLevel creates a new one, and the return to the title
        /// stops and disposes it.
        /// </summary>
        private SoundEffectInstance SoundLoopInstanceMusic;

        /// <summary>
        /// Tallies from the last Update. Draw reads them for the HUD and the results, and
        /// MoveGirlsOffBus reads ScoreLineGirlsLeft on the following frame.
        /// </summary>
        private int ScoreLineGirlsLeft = 0;
        private int ScoreLineGirlOnBusTotal = 0;
        private int ScoreLineCountGood = 0;
        private int ScoreLineCountBad = 0;

        /// <summary>
        /// Level 4 rain ramp. It starts at 1 and grows by 0.05 per frame in CreateRaindrops; at 40
        /// the rain sound starts, at 80 the girls are told rain is enabled, and its value caps how
        /// many clouds rain at once.
        /// </summary>
        private float NumberOfRaindrops = 0;

        private KeyboardState keyboardState;

        public Dinger()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            // Fixes the back buffer at 800x500; the 800 width is also the visible span that the
            // wrap and culling tests in Draw and DrawBackground assume.
            graphics.PreferredBackBufferWidth = 800;
            graphics.PreferredBackBufferHeight = 500;
            graphics.ApplyChanges();

            // The bus is created before base.Initialize, which in this framework calls
            // LoadContent.
            myBus = new Bus(this);
            
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            hudFont = Content.Load<SpriteFont>("SpriteFont1");
            hudFont2 = Content.Load<SpriteFont>("SpriteFont2");

            Street1 = Content.Load<Texture2D>("Street1");
            Street2 = Content.Load<Texture2D>("Street2");
            Street3 = Content.Load<Texture2D>("Street3");
            Street4 = Content.Load<Texture2D>("Street4");
            Street5 = Content.Load<Texture2D>("Street5");
            GameTitle = Content.Load<Texture2D>("title");
            ScoreLine = Content.Load<Texture2D>("scoreline");
            LevelComplete = Content.Load<Texture2D>("LevelComplete");
            BottomScreenMessage = Content.Load<Texture2D>("bottomscreenmessage");

            Sign1 = Content.Load<Texture2D>("Sign1");
            Sign2 = Content.Load<Texture2D>("Sign2");
            Sign3 = Content.Load<Texture2D>("Sign3");
            Sign4 = Content.Load<Texture2D>("Sign4");

            // Starts the title image off the right edge so that it slides in; Update moves it left
            // 20 pixels per frame until it drops below 60.
            TitleX = 1500;

            SFlip = Content.Load<SoundEffect>("Flip");
            SLevelDone = Content.Load<SoundEffect>("df_ending");
            SLevelDoneBonus = Content.Load<SoundEffect>("df_bonus");
            SThunder = Content.Load<SoundEffect>("thunder");
            SRainLoop = Content.Load<SoundEffect>("rain_loop");

            SMusic1 = Content.Load<SoundEffect>("Music1");

            this.Window.Title = "Dinger Finger";
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            // Per-frame tallies, rebuilt from scratch each Update and copied into the ScoreLine
            // fields at the end.
            Boolean BusOccupied = false;
            int GirlsLeft = 0;
            int GirlsOnBus = 0;
            int CountGood = 0;
            int CountBad = 0;
            Boolean RaindropEnable = false;

            // Uses the ramp value from before this frame's CreateRaindrops call. Starting at 1 and
            // adding 0.05 per frame, the ramp reaches 80 after 1580 frames of level 4.
            if (GameLevel == 4)
                if (NumberOfRaindrops >= 80)
                    RaindropEnable = true;

            keyboardState = Keyboard.GetState();

            if (GameLevel == 0)
            {
                // Only a fresh Escape press closes the game from the title; see
                // PreviousEscapeDown.
                if ((!PreviousEscapeDown) && (keyboardState.IsKeyDown(Keys.Escape)))
                    this.Exit();

                // The digit keys start a level; because of the else-if chain, only the lowest held
                // digit counts.
                if (keyboardState.IsKeyDown(Keys.D1))
                    InitLevel1();

                else if (keyboardState.IsKeyDown(Keys.D2))
                    InitLevel2();

                else if (keyboardState.IsKeyDown(Keys.D3))
                    InitLevel3();

                else if (keyboardState.IsKeyDown(Keys.D4))
                    InitLevel4();

                // From 1500 the title moves 20 per frame and stops at 40, the first value below
                // 60. From 800, after a return, it also stops at 40.
                if (TitleX >= 60) TitleX -= 20;
                // Capped at 150. DrawGameIntro reveals menu lines as it passes 80, 83, 86, 89, 92
                // and 95.
                if (TitleTextCounter < 150) TitleTextCounter++;
            }
            else
            {
                // Holding 0 while the bus moves right jumps the view straight to 8000.
                if ((keyboardState.IsKeyDown(Keys.D0)) && (myBus.Status == (int)Status.MovingRight))
                    ScreenX = 8000;

                // Any girl climbing on or off (GoingUp or GoingDown) blocks driving and the start
                // of a drop-off for this frame.
                foreach (Girl G in GirlList)
                {
                    if ((G.Status == (int)GirlStatus.GoingUp) || (G.Status == (int)GirlStatus.GoingDown)) BusOccupied = true;
                    if (G.Status == (int)GirlStatus.InBus) GirlsOnBus++;
                }

                // Twenty passengers is the capacity. The full sign goes up at 20 and is passed to
                // the bus and to every girl.
                if (GirlsOnBus < 20)
                    ShowBusFullSign = false;
                else
                    ShowBusFullSign = true;

                // Only the three driving states are handled here. The status is reset to NotMoving
                // and then set again from the arrow keys, so releasing the keys stops the bus, and
                // holding both arrows moves nothing.
                if ((myBus.Status == (int)Status.NotMoving) || (myBus.Status == (int)Status.MovingRight) || (myBus.Status == (int)Status.MovingLeft))
                {
                    myBus.Status = (int)Status.NotMoving;

                    if ((keyboardState.IsKeyDown(Keys.Right)) && (!keyboardState.IsKeyDown(Keys.Left)) && (!BusOccupied))
                    {
                        // Right scrolls 10 units per frame and Left only 2. The wrap keeps ScreenX
                        // within 0..9999; for example, 9995 + 10 = 10005 becomes 5.
                        ScreenX += 10;
                        if (ScreenX >= 10000) ScreenX -= 10000;
                        myBus.Status = (int)Status.MovingRight;
                    }

                    if ((keyboardState.IsKeyDown(Keys.Left)) && (!keyboardState.IsKeyDown(Keys.Right)) && (!BusOccupied))
                    {
                        ScreenX -= 2;
                        // For example, 1 - 2 = -1 becomes 9999.
                        if (ScreenX < 0) ScreenX += 10000;
                        myBus.Status = (int)Status.MovingLeft;
                    }

                    // The two stops are 160-unit windows, 5070 units apart. Pressing Up there,
                    // with at least one passenger and nobody climbing, begins the drop-off, and
                    // the bonus is judged at that moment from who is on board.
                    if (((ScreenX >= 3220) && (ScreenX <= 3380)) || ((ScreenX >= 8290) && (ScreenX <= 8450)))
                    {
                        if ((keyboardState.IsKeyDown(Keys.Up)) && (!BusOccupied) && (GirlsOnBus > 0))
                        {
                            myBus.Status = (int)Status.MovingUp;
                            CheckForBonus();
                        }
                    }

                }

                // The drop-off states move the view 6 units per frame, whatever arrow keys are
                // held.
                if (myBus.Status == (int)Status.MovingUp)
                {
                    ScreenX += 6;
                }

                // In PullingUpToDoor the view moves until it snaps to whichever stop it has
                // reached, 3570 or 8640, and unloading begins. The upper bounds of 4000 and 9000
                // keep each test to its own stop.
                if (myBus.Status == (int)Status.PullingUpToDoor)
                {
                    ScreenX += 6;

                    if ((ScreenX >= 3570) && (ScreenX< 4000))
                    {
                        ScreenX = 3570;
                        myBus.Status = (int)Status.Unloading;
                    }

                    if ((ScreenX >= 8640) && (ScreenX < 9000))
                    {
                        ScreenX = 8640;
                        myBus.Status = (int)Status.Unloading;
                    }
                }

                if (myBus.Status == (int)Status.MovingDown)
                {
                    ScreenX += 6;
                }

                // Tells the bus whether the view lies inside the back door zone, a 24-unit span
                // from 4570 to 4594.
                if ((ScreenX >= 4570) && (ScreenX <= 4594))
                    myBus.InTheBackDoorZone = true;
                else
                    myBus.InTheBackDoorZone = false;

                // The bus updates after ScreenX and the zone flag are set, so it sees this frame's
                // position.
                myBus.Update(gameTime, keyboardState, BusOccupied);

                // The target and waiting flags are refreshed before the girls update, so each girl
                // acts on this frame's state.
                SetGirlTarget();
                SetGirlShouldWait();

                // Releases are spaced by BackDoorTimer: one girl per 100 frames while the door
                // stays open.
                if ((myBus.BackDoorIsOpen) && (BackDoorTimer == 0))
                    SendGirlsOutBackDoor();

                // MoveGirlsOffBus reads ScoreLineGirlsLeft, which still holds last frame's tally
                // because the counting loop below runs later.
                if (myBus.Status == (int)Status.Unloading)
                    MoveGirlsOffBus();

                if (GameLevel == 4)
                    CreateRaindrops();

                // Each girl updates and is then classified. Statuses at or after InBus count as
                // aboard or delivered, and are good or bad by the level rule: no umbrella on level
                // 4, the target pattern otherwise. Wanted girls below InBus are still left to
                // collect.
                foreach (Girl G in GirlList)
                {
                    G.Update(gameTime, keyboardState, myBus.Status, myBus.FrontDoorIsOpen, ShowBusFullSign, RaindropEnable);
                    // A girl's ShowFinger flag is consumed here: it is cleared and turned into 50
                    // frames of ShowFingerTimer plus one Flip sound.
                    if (G.ShowFinger)
                    {
                        G.ShowFinger = false;
                        ShowFingerTimer = 50;
                        if (SoundOn) SFlip.Play();
                    }

                    if (G.Status >= (int)GirlStatus.InBus)
                    {
                        if (GameLevel == 4)
                        {
                            if (!G.HasUmbrella)
                                CountGood++; 
                            else
                                CountBad++;
                        }
                        else
                        {
                            if (G.GirlPattern == TargetGirlPattern)
                                CountGood++;
                            else
                                CountBad++;
                        }
                    }
                    else
                    {
                        if (GameLevel == 4)
                        {
                            if (!G.HasUmbrella)
                                GirlsLeft++;
                        }
                        else
                        {
                            if (G.GirlPattern == TargetGirlPattern)
                                GirlsLeft++;
                        }
                    }
                }

                foreach (Ninja N in NinjaList)
                {
                    N.Update(gameTime, keyboardState, myBus.Status);
                }

                // The finger vanishes at once when the front door closes; otherwise it counts
                // down.
                if ((ShowFingerTimer > 0) && (!myBus.FrontDoorIsOpen)) ShowFingerTimer = 0;
                if (ShowFingerTimer > 0) ShowFingerTimer--;

                if (BackDoorTimer > 0) BackDoorTimer--;

                // The music stops once the level is over; the instance itself is disposed later,
                // on return to the title.
                if ((LevelIsDone) && (SoundOn))
                {
                    if (SoundLoopInstanceMusic.State == SoundState.Playing)
                        SoundLoopInstanceMusic.Stop();
                }

                // A fresh Escape press leaves at any time; Space leaves only after the level is
                // done.
                Boolean ReturnToTitle = false;
                if ((!PreviousEscapeDown) && (keyboardState.IsKeyDown(Keys.Escape)))
                    ReturnToTitle = true;
                if ((LevelIsDone) && (keyboardState.IsKeyDown(Keys.Space)))
                    ReturnToTitle = true;

                if (ReturnToTitle)
                {
                    // The title slide restarts from 800 and the text counter from 40, so the menu
                    // lines reappear after 41 frames instead of 81.
                    GameLevel = 0;
                    TitleX = 800;
                    TitleTextCounter = 40;

                    // Stopping, disposing and nulling the rain loop lets the next level 4 create a
                    // fresh instance.
                    if (StartedPlayingRainLoop)
                    {
                        StartedPlayingRainLoop = false;
                        SoundLoopInstance.Stop();
                        SoundLoopInstance.Dispose();
                        SoundLoopInstance = null;
                    }

                    if (SoundOn)
                    {
                        SoundLoopInstanceMusic.Stop();
                        SoundLoopInstanceMusic.Dispose();
                        SoundLoopInstanceMusic = null;
                    }
                }

                foreach (Cloud C in CloudList)
                {
                    C.Update(gameTime);
                    // The checks inside start the rain loop once, on level 4 after the ramp
                    // reaches 40, at volume 0 so that it fades in.
                    if ((SoundOn) && (!StartedPlayingRainLoop) && (NumberOfRaindrops >= 40) && (GameLevel == 4))
                    {
                        StartedPlayingRainLoop = true;
                        SoundLoopInstance = SRainLoop.CreateInstance();
                        SoundLoopInstance.IsLooped = true;
                        SoundLoopInstance.Volume = 0;
                        SoundLoopInstance.Play();
                    }
                }

                // Fades the rain in by 0.0002 per frame, so it takes about 4950 frames to pass
                // 0.99.
                if (StartedPlayingRainLoop)
                {
                    if (SoundLoopInstance.Volume < 0.99f)
                        SoundLoopInstance.Volume += 0.0002f;
                }

                // Snapshots for Draw and for next frame's MoveGirlsOffBus.
                ScoreLineGirlOnBusTotal = GirlsOnBus;
                ScoreLineGirlsLeft = GirlsLeft;
                ScoreLineCountBad = CountBad;
                ScoreLineCountGood = CountGood;

            }

            // Recorded on every frame, including the title, for the fresh-press checks above.
            if (keyboardState.IsKeyDown(Keys.Escape))
                PreviousEscapeDown = true;
            else
                PreviousEscapeDown = false;

            base.Update(gameTime);
        }

        /// <summary>
        /// Each InitLevel resets the per-level state, clears the actor lists, reinitializes the bus
        /// and starts a new music loop. GameLevel, TargetLimit and TargetGirlPattern must be set
        /// before CreateGirls, which reads all three. Level 1 has 40 girls, spaced at least 250
        /// apart among those walking the same way, and the first 10 are Orange.
        /// </summary>
        private void InitLevel1()
        {
            GameLevel = 1;
            TargetLimit = 10;
            ScreenX = 0;
            LevelIsDone = false;
            BonusEarned = false;
            BonusMessageTimer = 0;
            LevelsLeftForHelpMessage--;
            GirlList.Clear();
            NinjaList.Clear();
            CloudList.Clear();
            ShowFingerTimer = 0;
            myBus.InitForLevel();

            if (SoundOn)
            {
                SoundLoopInstanceMusic = SMusic1.CreateInstance();
                SoundLoopInstanceMusic.IsLooped = true;
                SoundLoopInstanceMusic.Play();
            }

            TargetGirlPattern = (int)GirlPattern.Orange;

            CreateGirls(40, 250);
        }

        /// <summary>
        /// Level 2: 100 girls spaced 80 apart per direction, 25 of them Blue.
        /// </summary>
        private void InitLevel2()
        {
            GameLevel = 2;
            TargetLimit = 25;
            ScreenX = 0;
            LevelIsDone = false;
            BonusEarned = false;
            BonusMessageTimer = 0;
            LevelsLeftForHelpMessage--;
            GirlList.Clear();
            NinjaList.Clear();
            CloudList.Clear();
            ShowFingerTimer = 0;
            myBus.InitForLevel();

            if (SoundOn)
            {
                SoundLoopInstanceMusic = SMusic1.CreateInstance();
                SoundLoopInstanceMusic.IsLooped = true;
                SoundLoopInstanceMusic.Play();
            }

            TargetGirlPattern = (int)GirlPattern.Blue;

            CreateGirls(100, 80);
        }

        /// <summary>
        /// Level 3: 165 girls spaced 50 apart per direction, 30 of them Yellow.
        /// </summary>
        private void InitLevel3()
        {
            GameLevel = 3;
            TargetLimit = 30;
            ScreenX = 0;
            LevelIsDone = false;
            BonusEarned = false;
            BonusMessageTimer = 0;
            LevelsLeftForHelpMessage--;
            GirlList.Clear();
            NinjaList.Clear();
            CloudList.Clear();
            ShowFingerTimer = 0;
            myBus.InitForLevel();

            if (SoundOn)
            {
                SoundLoopInstanceMusic = SMusic1.CreateInstance();
                SoundLoopInstanceMusic.IsLooped = true;
                SoundLoopInstanceMusic.Play();
            }

            TargetGirlPattern = (int)GirlPattern.Yellow;

            CreateGirls(165, 50);
        }

        /// <summary>
        /// Level 4: 100 girls of random pattern, the first 20 carrying umbrellas, plus 500 clouds.
        /// The wanted girls are those without umbrellas. The rain ramp restarts at 1 and a thunder
        /// sound plays.
        /// </summary>
        private void InitLevel4()
        {
            GameLevel = 4;
            TargetLimit = 20;
            ScreenX = 0;
            LevelIsDone = false;
            BonusEarned = false;
            BonusMessageTimer = 0;
            LevelsLeftForHelpMessage--;
            GirlList.Clear();
            NinjaList.Clear();
            CloudList.Clear();
            ShowFingerTimer = 0;
            myBus.InitForLevel();

            TargetGirlPattern = (int)GirlPattern.None;

            CreateGirls(100, 100);
            CreateClouds(500);
            NumberOfRaindrops = 1;

            if (SoundOn)
            {
                SoundLoopInstanceMusic = SMusic1.CreateInstance();
                SoundLoopInstanceMusic.IsLooped = true;
                SoundLoopInstanceMusic.Play();
            }
            if (SoundOn) SThunder.Play();
        }

        /// <summary>
        /// Adds prmGirls girls. Each gets direction 1 or 2 with even odds and a random X in
        /// 0..9999, redrawn until no girl of the same direction lies within prmDistanceApart and X
        /// falls outside 451..699.
        /// </summary>
        private void CreateGirls( int prmGirls, int prmDistanceApart )
        {
            int RandomNumber;
            int XCounter;
            XCounter = 0;
            while( XCounter < prmGirls )
            {
                Girl NewGirl = new Girl(this);
                // IDs start at 1 because SendGirlsOutBackDoor uses 0 to mean no girl found; the
                // list is cleared first, so IDs are unique within a level.
                NewGirl.ID = XCounter + 1;

                RandomNumber = GlobalRandom.Next(50);
                if (RandomNumber < 25)
                    NewGirl.Direction = 1;
                else
                    NewGirl.Direction = 2;

                Boolean SeeItsTooCloseToAnotherGirl = true;

                while (SeeItsTooCloseToAnotherGirl)
                {
                    RandomNumber = GlobalRandom.Next(10000);
                    NewGirl.X = RandomNumber;

                    SeeItsTooCloseToAnotherGirl = false;
                    foreach (Girl G in GirlList)
                    {
                        if (G.Direction == NewGirl.Direction)
                            if ((NewGirl.X >= G.X - prmDistanceApart) && (NewGirl.X <= G.X + prmDistanceApart))
                                SeeItsTooCloseToAnotherGirl = true;
                    }

                    // Any X from 451 to 699 is rejected, which keeps that stretch of street empty
                    // at creation.
                    if ((NewGirl.X > 450) && (NewGirl.X < 700))
                        SeeItsTooCloseToAnotherGirl = true;
                }

                // Next(80) is split into four bands of 20, so each pattern from 1 to 4 is equally
                // likely.
                if (GameLevel == 4)
                {
                    RandomNumber = GlobalRandom.Next(80);
                    if (RandomNumber < 20) 
                        NewGirl.GirlPattern = 1;

                    if ((RandomNumber >= 20) && (RandomNumber < 40)) 
                        NewGirl.GirlPattern = 2;

                    if ((RandomNumber >= 40) && (RandomNumber < 60)) 
                        NewGirl.GirlPattern = 3;

                    if (RandomNumber >= 60)
                        NewGirl.GirlPattern = 4;

                }
                else
                {
                    // The first TargetLimit girls get the wanted pattern, and every later girl
                    // rerolls until its pattern differs. With prmGirls at least TargetLimit,
                    // exactly TargetLimit wanted girls exist.
                    if (XCounter < TargetLimit)
                    {
                        NewGirl.GirlPattern = TargetGirlPattern;
                    }
                    else
                    {
                        Boolean BadGirlPatternImage = true;
                        while (BadGirlPatternImage)
                        {
                            RandomNumber = GlobalRandom.Next(80);
                            if (RandomNumber < 20)
                                NewGirl.GirlPattern = 1;

                            if ((RandomNumber >= 20) && (RandomNumber < 40))
                                NewGirl.GirlPattern = 2;

                            if ((RandomNumber >= 40) && (RandomNumber < 60))
                                NewGirl.GirlPattern = 3;

                            if (RandomNumber >= 60)
                                NewGirl.GirlPattern = 4;

                            BadGirlPatternImage = false;
                            if (NewGirl.GirlPattern == TargetGirlPattern)
                                BadGirlPatternImage = true;
                        }
                    }
                }


                // Reduces 0..69 to 0..7 by subtracting 7 while above 7: 15 becomes 8 and then 1,
                // 14 becomes 7, and only 0 gives 0. The result goes to Initialize.
                RandomNumber = GlobalRandom.Next(70);
                while (RandomNumber > 7)
                {
                    RandomNumber -= 7;
                }

                // On level 4 the first TargetLimit girls (20 of the 100) carry umbrellas, leaving
                // the other 80 as the wanted ones.
                if ((GameLevel == 4) && (XCounter < TargetLimit))
                    NewGirl.HasUmbrella = true;

                NewGirl.Initialize(RandomNumber);

                GirlList.Add(NewGirl);
                XCounter++;
            }
        }

        /// <summary>
        /// Uses the same placement scheme as CreateGirls, but a ninja must keep prmDistanceApart
        /// from same-direction girls and ninjas alike. Its Initialize value is reduced from 0..39
        /// to 0..4 by subtracting 4 while above 4.
        /// </summary>
        private void CreateNinjas(int prmNinjas, int prmDistanceApart)
        {
            int RandomNumber;
            int XCounter = 0;
            while (XCounter < prmNinjas)
            {
                Ninja NewNinja = new Ninja(this);

                RandomNumber = GlobalRandom.Next(50);
                if (RandomNumber < 25)
                    NewNinja.Direction = 1;
                else
                    NewNinja.Direction = 2;

                Boolean SeeItsTooCloseToAnotherNinja = true;

                while (SeeItsTooCloseToAnotherNinja)
                {
                    RandomNumber = GlobalRandom.Next(10000);
                    NewNinja.X = RandomNumber;

                    SeeItsTooCloseToAnotherNinja = false;
                    foreach (Girl G in GirlList)
                    {
                        if (G.Direction == NewNinja.Direction)
                            if ((NewNinja.X >= G.X - prmDistanceApart) && (NewNinja.X <= G.X + prmDistanceApart))
                                SeeItsTooCloseToAnotherNinja = true;
                    }
                    foreach (Ninja N in NinjaList)
                    {
                        if (N.Direction == NewNinja.Direction)
                            if ((NewNinja.X >= N.X - prmDistanceApart) && (NewNinja.X <= N.X + prmDistanceApart))
                                SeeItsTooCloseToAnotherNinja = true;
                    }
                    if ((NewNinja.X > 450) && (NewNinja.X < 700))
                        SeeItsTooCloseToAnotherNinja = true;
                }

                RandomNumber = GlobalRandom.Next(40);
                while (RandomNumber > 4)
                {
                    RandomNumber -= 4;
                }

                NewNinja.Initialize(RandomNumber);

                NinjaList.Add(NewNinja);
                XCounter++;
            }
        }

        /// <summary>
        /// Gives each cloud a direction, a pattern from 1 to 3 (Next(60) in bands of 20), X in
        /// 0..9999, Y in 25..74, MyColor in 150..249 and Speed in 1..7. There is no spacing check,
        /// and every cloud is handed the shared Random.
        /// </summary>
        private void CreateClouds(int prmClouds)
        {
            int RandomNumber;
            int XCounter = 0;
            while (XCounter < prmClouds)
            {
                Cloud NewCloud = new Cloud(this);

                RandomNumber = GlobalRandom.Next(50);
                if (RandomNumber < 25)
                    NewCloud.Direction = 1;
                else
                    NewCloud.Direction = 2;

                RandomNumber = GlobalRandom.Next(60);
                if (RandomNumber < 20) 
                    NewCloud.Pattern = 1;

                if ((RandomNumber >= 20) && (RandomNumber < 40)) 
                    NewCloud.Pattern = 2;

                if (RandomNumber >= 40) 
                    NewCloud.Pattern = 3;

                RandomNumber = GlobalRandom.Next(10000);
                NewCloud.X = RandomNumber;

                RandomNumber = GlobalRandom.Next(50);
                NewCloud.Y = 25 + RandomNumber;

                RandomNumber = GlobalRandom.Next(100);
                NewCloud.MyColor = 150 + RandomNumber;

                RandomNumber = GlobalRandom.Next(7);
                NewCloud.Speed = 1 + RandomNumber;
                
                RandomNumber = GlobalRandom.Next(40);
                while (RandomNumber > 4)
                {
                    RandomNumber -= 4;
                }

                NewCloud.MyRando = GlobalRandom;

                NewCloud.Initialize();

                CloudList.Add(NewCloud);
                XCounter++;
            }
        }


        /// <summary>
        /// Draws in layers inside one SpriteBatch Begin/End, so later draws cover earlier ones:
        /// background, bus, girls, ninjas, clouds, then the HUD bar, the results panel and the help
        /// overlays.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin();

            if (GameLevel == 0)
            {
                DrawGameIntro();
            }
            else
            {
                DrawBackground();

                myBus.Draw(spriteBatch, ShowFingerTimer, ShowBusFullSign);

                // Painter's order by Y: the loop sweeps from the smallest to the largest Y and
                // draws matching sprites, so sprites lower on screen cover higher ones. With an
                // empty list, HighestY 500 exceeds YStop 0 and nothing is drawn.
                int HighestY = 500;
                int YStop = 0;
                int YCounter;

                foreach (Girl G in GirlList)
                {
                    if (G.Y < HighestY) HighestY = G.Y;
                    if (YStop < G.Y) YStop = G.Y;
                }
                for (YCounter = HighestY; YCounter <= YStop; YCounter++)
                {
                    foreach (Girl G in GirlList)
                    {
                        if (G.Y == YCounter)
                        {
                            // Maps world X to screen X across the wrap. Near the world's end
                            // (ScreenX >= 9200), sprites at X <= 800 are pushed forward by 10000:
                            // ScreenX 9500 and X 300 give -9200 + 10000 = 800. A result above 9000
                            // is pulled back: ScreenX 100 and X 9950 give 9850 - 10000 = -150.
                            // Only -250..800 is drawn.
                            G.ScreenX = G.X - ScreenX;

                            if ((G.X <= 800) && (ScreenX >= 9200)) G.ScreenX += 10000;
                            if (G.ScreenX > 9000) G.ScreenX -= 10000;
                            if ((G.ScreenX >= -250) && (G.ScreenX <= 800))
                                G.Draw(spriteBatch);
                        }
                    }
                }

                HighestY = 500;
                YStop = 0;
                foreach (Ninja N in NinjaList)
                {
                    if (N.Y < HighestY) HighestY = N.Y;
                    if (YStop < N.Y) YStop = N.Y;
                }
                for (YCounter = HighestY; YCounter <= YStop; YCounter++)
                {
                    foreach (Ninja N in NinjaList)
                    {
                        if (N.Y == YCounter)
                        {
                            N.ScreenX = N.X - ScreenX;

                            if ((N.X <= 800) && (ScreenX >= 9200)) N.ScreenX += 10000;
                            if (N.ScreenX > 9000) N.ScreenX -= 10000;
                            if ((N.ScreenX >= -250) && (N.ScreenX <= 800))
                                N.Draw(spriteBatch);
                        }
                    }
                }

                // Clouds use the same Y sweep and are drawn after girls and ninjas, so they sit
                // above both.
                HighestY = 500;
                YStop = 0;
                foreach (Cloud C in CloudList)
                {
                    if (C.Y < HighestY) HighestY = C.Y;
                    if (YStop < C.Y) YStop = C.Y;
                }
                for (YCounter = HighestY; YCounter <= YStop; YCounter++)
                {
                    foreach (Cloud C in CloudList)
                    {
                        if (C.Y == YCounter)
                        {
                            C.ScreenX = C.X - ScreenX;

                            if ((C.X <= 800) && (ScreenX >= 9200)) C.ScreenX += 10000;
                            if (C.ScreenX > 9000) C.ScreenX -= 10000;
                            if ((C.ScreenX >= -250) && (C.ScreenX <= 800))
                                C.Draw(spriteBatch);
                        }
                    }
                }

                Vector2 Position;

                Position.Y = 0;
                Position.X = 0;

                // The HUD bar is drawn after all sprites so that it stays on top.
                spriteBatch.Draw(ScoreLine, Position, Color.DarkGray);

                Position.Y = 3;
                Position.X = 20;
                DrawString(hudFont2, "Passengers", Position, Color.White);

                Position.Y = 23;
                Position.X = 40;
                DrawString(hudFont2, ScoreLineGirlOnBusTotal.ToString()+" / 20", Position, Color.Yellow);

                if (GameLevel == 4)
                {
                    Position.Y = 3;
                    Position.X = 270;
                    DrawString(hudFont2, "Goal:", Position, Color.White);

                    Position.Y = 3;
                    Position.X = 340;
                    DrawString(hudFont2, "Get the girls without", Position, Color.Yellow);

                    Position.Y = 23;
                    Position.X = 255;
                    DrawString(hudFont2, "umbrellas to the storm shelter", Position, Color.Yellow);
                }
                else
                {
                    Position.Y = 3;
                    Position.X = 370;
                    DrawString(hudFont2, "Goal", Position, Color.White);

                    Position.Y = 23;
                    Position.X = 235;
                    if (GameLevel == 1) DrawString(hudFont2, "Take Red Heads to Beauty Contest", Position, Color.Yellow);
                    if (GameLevel == 2) DrawString(hudFont2, "Take Brunettes to Beauty Contest", Position, Color.Yellow);
                    if (GameLevel == 3) DrawString(hudFont2, "Take Blondes to Beauty Contest", Position, Color.Yellow);
                }

                Position.Y = 3;
                Position.X = 660;
                DrawString(hudFont2, "Girls Left", Position, Color.White);

                Position.Y = 23;
                Position.X = 705;
                DrawString(hudFont2, ScoreLineGirlsLeft.ToString(), Position, Color.Yellow);

                if (LevelIsDone)
                {
                    // The results text starts at x 150 on level 4, whose label is longer, and at x
                    // 200 otherwise.
                    int MessageLeft = 0;
                    if (GameLevel == 4)
                        MessageLeft = 150;
                    else
                        MessageLeft = 200;

                    Position.Y = 100;
                    Position.X = 100;

                    spriteBatch.Draw(LevelComplete, Position, Color.White);

                    Position.Y = 120;
                    Position.X = 150;
                    DrawShadowedString(hudFont, "Level Complete!", Position, Color.White, Color.Blue);

                    Position.Y = 170;
                    Position.X = MessageLeft;
                    if (GameLevel == 1) DrawShadowedString(hudFont, "Red Heads: " + ScoreLineCountGood.ToString(), Position, Color.Yellow, Color.Brown);
                    if (GameLevel == 2) DrawShadowedString(hudFont, "Brunettes: " + ScoreLineCountGood.ToString(), Position, Color.Yellow, Color.Brown);
                    if (GameLevel == 3) DrawShadowedString(hudFont, "Blondes: " + ScoreLineCountGood.ToString(), Position, Color.Yellow, Color.Brown);
                    if (GameLevel == 4) DrawShadowedString(hudFont, "Girls w/o Umbrellas: " + ScoreLineCountGood.ToString(), Position, Color.Yellow, Color.Brown);


                    Position.Y = 220;
                    Position.X = MessageLeft;
                    DrawShadowedString(hudFont, "Other Girls: "+ScoreLineCountBad.ToString(), Position, Color.Yellow, Color.Brown);

                    // Percentage of delivered girls who were wanted, using integer division: 10
                    // good and 2 bad give 1000 / 12 = 83.
                    int Score = ((ScoreLineCountGood * 100) / (ScoreLineCountGood + ScoreLineCountBad));

                    Position.Y = 270;
                    Position.X = MessageLeft;
                    DrawShadowedString(hudFont, "Score: "+Score.ToString()+"%", Position, Color.Yellow, Color.Brown);

                    // BonusMessageTimer counts Draw calls here. The bonus text shows for counts
                    // 120-130, 140-150 and 160-170, then stays from 180, when the continue prompt
                    // joins it. Space works before the prompt appears, since Update checks only
                    // LevelIsDone.
                    if (BonusEarned)
                    {
                        BonusMessageTimer++;
                        Boolean ShowIt = false;
                        if ((BonusMessageTimer >= 120) && (BonusMessageTimer <= 130)) ShowIt = true;
                        if ((BonusMessageTimer >= 140) && (BonusMessageTimer <= 150)) ShowIt = true;
                        if ((BonusMessageTimer >= 160) && (BonusMessageTimer <= 170)) ShowIt = true;
                        if ((BonusMessageTimer >= 180)) ShowIt = true;
                        if (ShowIt)
                        {
                            Position.Y = 315;
                            Position.X = 275;
                            DrawShadowedString(hudFont, "Bonus Earned!", Position, Color.Yellow, Color.Blue);
                        }

                        if (BonusMessageTimer >= 180)
                        {
                            Position.Y = 355;
                            Position.X = 255;
                            DrawShadowedString(hudFont2, "Press <SPACEBAR> to continue", Position, Color.White, Color.Blue);
                        }
                    }
                    else
                    {
                        Position.Y = 335;
                        Position.X = 255;
                        DrawShadowedString(hudFont2, "Press <SPACEBAR> to continue", Position, Color.White, Color.Blue);
                    }
                }

                // The controls help shows only while the view is within the first 2000 units.
                if ((LevelsLeftForHelpMessage > 0) && (ScreenX >= 0) && (ScreenX < 2000))
                {
                    Position.Y = 60;
                    Position.X = 210;
                    spriteBatch.Draw(BottomScreenMessage, Position, Color.White);

                    Position.Y = 70;
                    Position.X = 220;
                    DrawString(hudFont2, "Controls:  <LEFT> and <RIGHT> to", Position, Color.White);

                    Position.Y = 100;
                    Position.X = 220;
                    DrawString(hudFont2, "move bus.  <SPACE> to stop a girl", Position, Color.White);

                    Position.Y = 130;
                    Position.X = 220;
                    DrawString(hudFont2, "from getting on the bus", Position, Color.White);
                }

                // Drop-off help shows around each stop, in windows wider than the 160-unit Up
                // windows, and back door help shows around the 4570-4594 zone; both need at least
                // one passenger.
                if ((LevelsLeftForHelpMessage > 0) && (ScoreLineGirlOnBusTotal > 0))
                {
                    if( ((ScreenX > 2900) && (ScreenX < 3700)) || ((ScreenX > 7950) && (ScreenX < 8750)) )
                    {
                        Position.Y = 60;
                        Position.X = 10;
                        spriteBatch.Draw(BottomScreenMessage, Position, Color.White);

                        Position.Y = 70;
                        Position.X = 20;
                        DrawString(hudFont2, "To drop the girls off, put the,", Position, Color.White);

                        Position.Y = 100;
                        Position.X = 20;
                        DrawString(hudFont2, "bus inside of the white markings", Position, Color.White);

                        Position.Y = 130;
                        Position.X = 20;
                        DrawString(hudFont2, "and press <UP>", Position, Color.White);
                    }

                    if ((ScreenX > 4100) && (ScreenX < 4800))
                    {
                        Position.Y = 60;
                        Position.X = 390;
                        spriteBatch.Draw(BottomScreenMessage, Position, Color.White);

                        Position.Y = 70;
                        Position.X = 400;
                        DrawString(hudFont2, "To let girls out of the back door,", Position, Color.White);

                        Position.Y = 100;
                        Position.X = 400;
                        DrawString(hudFont2, "allign the back door with the", Position, Color.White);

                        Position.Y = 130;
                        Position.X = 400;
                        DrawString(hudFont2, "pink markings on the sidewalk.", Position, Color.White);
                    }
                }
            }


            spriteBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Panel N starts at world X 2000*(N-1) and is drawn at that position minus ScreenX, from
        /// when its left edge reaches screen x 800 until it lies 2000 left of the screen. At
        /// ScreenX 3500, Street2 sits at -1500 and Street3 at 500. Street1 is drawn a second time
        /// at 10000 - ScreenX once ScreenX reaches 9200, so the wrap shows no gap.
        /// </summary>
        private void DrawBackground()
        {
            Vector2 Position = new Vector2(0, 0);
            if (ScreenX >= 9200)
            {
                Position.Y = 0;
                Position.X = (ScreenX - 10000)*-1;
                spriteBatch.Draw(Street1, Position, Color.White);
            }

            if ((ScreenX <= 2000) && (ScreenX >= -1200))
            {
                Position.Y = 0;
                Position.X = (ScreenX) * -1;
                spriteBatch.Draw(Street1, Position, Color.White);
            }

            if ((ScreenX <= 4000) && (ScreenX >= 1200))
            {
                Position.Y = 0;
                Position.X = (ScreenX - 2000) * -1;
                spriteBatch.Draw(Street2, Position, Color.White);
            }

            if ((ScreenX <= 6000) && (ScreenX >= 3200))
            {
                Position.Y = 0;
                Position.X = (ScreenX - 4000) * -1;
                spriteBatch.Draw(Street3, Position, Color.White);
                // The level's sign sits 30 units into Street3 and 1100 units into Street5, and
                // lower on screen on level 4.
                if (GameLevel == 4) Position.Y = Position.Y + 150; else Position.Y = Position.Y + 90;
                Position.X = Position.X + 30;
                if (GameLevel == 1) spriteBatch.Draw(Sign1, Position, Color.White);
                if (GameLevel == 2) spriteBatch.Draw(Sign2, Position, Color.White);
                if (GameLevel == 3) spriteBatch.Draw(Sign3, Position, Color.White);
                if (GameLevel == 4) spriteBatch.Draw(Sign4, Position, Color.White);
            }

            if ((ScreenX <= 8000) && (ScreenX >= 5200))
            {
                Position.Y = 0;
                Position.X = (ScreenX - 6000) * -1;
                spriteBatch.Draw(Street4, Position, Color.White);
            }

            if ((ScreenX <= 10000) && (ScreenX >= 7200))
            {
                Position.Y = 0;
                Position.X = (ScreenX - 8000) * -1;
                spriteBatch.Draw(Street5, Position, Color.White);
                if (GameLevel == 4) Position.Y = Position.Y + 150; else Position.Y = Position.Y + 90;
                Position.X = Position.X + 1100;
                if (GameLevel == 1) spriteBatch.Draw(Sign1, Position, Color.White);
                if (GameLevel == 2) spriteBatch.Draw(Sign2, Position, Color.White);
                if (GameLevel == 3) spriteBatch.Draw(Sign3, Position, Color.White);
                if (GameLevel == 4) spriteBatch.Draw(Sign4, Position, Color.White);
            }

        }

        /// <summary>
        /// Draws the title image at TitleX, then reveals the menu lines as TitleTextCounter passes
        /// each threshold, three frames apart.
        /// </summary>
        private void DrawGameIntro()
        {
            Vector2 FontPos;

            FontPos.X = TitleX;
            FontPos.Y = 40;

            spriteBatch.Draw(GameTitle, FontPos, Color.White);

            if (TitleTextCounter > 80)
            {
                FontPos.X = 66;
                FontPos.Y = 200;
                DrawShadowedString(hudFont, "PRESS 1, 2, 3, or 4", FontPos, Color.Cyan, Color.DarkBlue);
            }

            if (TitleTextCounter > 83)
            {
                FontPos.X = 66;
                FontPos.Y = 240;
                DrawShadowedString(hudFont, "Level 1 = Red Head Beauty Contest", FontPos, Color.White, Color.DarkRed);
            }

            if (TitleTextCounter > 86)
            {
                FontPos.X = 66;
                FontPos.Y = 280;
                DrawShadowedString(hudFont, "Level 2 = Brunette Beauty Contest", FontPos, Color.White, Color.DarkRed);
            }

            if (TitleTextCounter > 89)
            {
                FontPos.X = 66;
                FontPos.Y = 320;
                DrawShadowedString(hudFont, "Level 3 = Blonde Beauty Contest", FontPos, Color.White, Color.DarkRed);
            }

            if (TitleTextCounter > 92)
            {
                FontPos.X = 66;
                FontPos.Y = 360;
                DrawShadowedString(hudFont, "Level 4 = It's raining!", FontPos, Color.White, Color.DarkRed);
            }

            if (TitleTextCounter > 95)
            {
                FontPos.X = 310;
                FontPos.Y = 410;
                DrawShadowedString(hudFont, "Copyright (c) 2018", FontPos, Color.Yellow, Color.DarkRed);

                FontPos.X = 310;
                FontPos.Y = 450;
                DrawShadowedString(hudFont, "Bluepine Studio", FontPos, Color.Yellow, Color.DarkRed);
            }

        }

        /// <summary>
        /// Only one climbing girl at a time is the target: the one with the smallest Y, and the
        /// first in the list on a tie.
        /// </summary>
        void SetGirlTarget()
        {
            // The first pass clears every flag and finds the smallest Y; the second gives the flag
            // to the first climbing girl at that Y. Because the search starts at 500, a climbing
            // girl at Y 500 or more is never chosen.
            int Lowest = 500;
            Boolean LowestIsSet = false;
            Boolean TargetIsSet = false;

            foreach (Girl G in GirlList)
            {
                G.IAmTarget = false;

                if (G.Status == (int)GirlStatus.GoingUp)
                {
                    if (G.Y < Lowest)
                    {
                        Lowest = G.Y;
                        LowestIsSet = true;
                    }
                }
            }
            if (LowestIsSet)
            {
                foreach (Girl G in GirlList)
                {
                    if (G.Status == (int)GirlStatus.GoingUp)
                    {
                        if ((G.Y == Lowest) && (!TargetIsSet))
                        {
                            G.IAmTarget = true;
                            TargetIsSet = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every frame of level 4 clears all rain turns, then hands turns to the clouds with the
        /// fewest drops from GetRainDrops, as long as that fewest is below 75. The number of turns
        /// is floor(NumberOfRaindrops) + 1: at 3.2, CloudCounter passes 0, 1, 2 and 3, and a fifth
        /// cloud fails 4 &lt;= 3.2, so four clouds rain.
        /// </summary>
        void CreateRaindrops()
        {
            int Lowest = 500;
            int CloudCounter = 0;

            foreach (Cloud C in CloudList)
            {
                if (C.GetRainDrops() < Lowest)
                    Lowest = C.GetRainDrops();

                C.MyTurnToCreateRain = false;
            }

            // The ramp grows only here, so it advances only while level 4 is being played.
            NumberOfRaindrops += 0.05f;

            if (Lowest < 75)
            {
                foreach (Cloud C in CloudList)
                {
                    if ((C.GetRainDrops() == Lowest) && (CloudCounter <= NumberOfRaindrops))
                    {
                        C.MyTurnToCreateRain = true;
                        CloudCounter++;
                    }
                }
            }
        }

        /// <summary>
        /// Lets girls off one at a time, waiting while one is still stepping down. Once
        /// nobody is inside or leaving, the doors close, or the level ends if no wanted girls
        /// remain.
        /// </summary>
        void MoveGirlsOffBus()
        {
            // Counts the girls at each stage of leaving. A new girl is sent out only when nobody
            // is in the first stage, DepartingA; the first InBus girl in list order goes, placed
            // relative to the current ScreenX.
            int InBus = 0;
            int DepartingA = 0;
            int DepartingB = 0;
            int DepartingC = 0;
            Boolean AnyGirlsMoved = false;

            foreach (Girl G in GirlList)
            {
                if (G.Status == (int)GirlStatus.InBus) InBus++;
                if (G.Status == (int)GirlStatus.DepartingA) DepartingA++;
                if (G.Status == (int)GirlStatus.DepartingB) DepartingB++;
                if (G.Status == (int)GirlStatus.DepartingC) DepartingC++;
            }

            if ((InBus > 0) && (DepartingA == 0))
            {
                foreach (Girl G in GirlList)
                {
                    if ((G.Status == (int)GirlStatus.InBus) && (!AnyGirlsMoved))
                    {
                        AnyGirlsMoved = true;
                        G.SendOutOfBus(ScreenX);
                    }
                }

            }

            // ScoreLineGirlsLeft is last frame's count of wanted girls not yet aboard. If any
            // remain, the bus drives off; otherwise the level ends, and the finishing sound plays
            // only once because LevelIsDone guards it.
            if ((InBus == 0) && (DepartingA == 0) && (DepartingB == 0) && (DepartingC == 0))
            {
                if (ScoreLineGirlsLeft > 0)
                    myBus.Status = (int)Status.MovingDown;
                else
                {
                    if (!LevelIsDone)
                    {
                        if (SoundOn)
                        {
                            if (BonusEarned)
                                SLevelDoneBonus.Play();
                            else
                                SLevelDone.Play();
                        }
                        LevelIsDone = true;
                    }
                }
            }
        }

        /// <summary>
        /// Called on the frame that Up starts a drop-off. It counts who is on board by the level's
        /// rule; with no unwanted passenger, a bonus is earned if the wanted count equals
        /// TargetLimit or fills all 20 seats, such as exactly 10 wanted girls on level 1.
        /// BonusEarned is reset only by InitLevel, so it holds for the rest of the level.
        /// </summary>
        void CheckForBonus()
        {
            int CountBad = 0;
            int CountGood = 0;

            foreach (Girl G in GirlList)
            {
                if (G.Status == (int)GirlStatus.InBus)
                    if (GameLevel == 4)
                    {
                        if (!G.HasUmbrella)
                            CountGood++;
                        else
                            CountBad++;
                    }
                    else
                    {
                        if (G.GirlPattern == TargetGirlPattern)
                            CountGood++;
                        else
                            CountBad++;
                    }
            }

            if (CountBad == 0)
            {
                if (CountGood == TargetLimit) BonusEarned = true;
                if (CountGood == 20) BonusEarned = true;
            }
        }

        private void SendGirlsOutBackDoor()
        {
            // Picks, in list order, the first unwanted passenger, or the first wanted one if there
            // is none. She is set down at ScreenX + 280 going down, and BackDoorTimer 100 holds
            // back the next release. An ID of 0 means none was found.
            int BadGirlID = 0;
            int GoodGirlID = 0;
            Boolean ItsAGoodGirl = false;

            foreach (Girl G in GirlList)
            {
                if( G.Status == (int)GirlStatus.InBus ) 
                {
                    if (GameLevel == 4)
                    {
                        if (!G.HasUmbrella)
                            ItsAGoodGirl = true;
                        else
                            ItsAGoodGirl = false;
                    }
                    else
                    {
                        if (G.GirlPattern == TargetGirlPattern)
                            ItsAGoodGirl = true;
                        else
                            ItsAGoodGirl = false;
                    }
                    if (ItsAGoodGirl)
                    {
                        if (GoodGirlID == 0) GoodGirlID = G.ID;
                    }
                    else
                    {
                        if (BadGirlID == 0) BadGirlID = G.ID;
                    }

                }
            }

            if (BadGirlID > 0)
            {
                foreach (Girl G in GirlList)
                {
                    if (G.ID == BadGirlID)
                    {
                        G.X = ScreenX + 280;
                        G.Status = (int)GirlStatus.GoingDown;
                        BackDoorTimer = 100;
                    }
                }
            }

            if ((BadGirlID == 0) && (GoodGirlID > 0))
            {
                foreach (Girl G in GirlList)
                {
                    if (G.ID == GoodGirlID)
                    {
                        G.X = ScreenX + 280;
                        G.Status = (int)GirlStatus.GoingDown;
                        BackDoorTimer = 100;
                    }
                }

            }
        }

        /// <summary>
        /// A walking girl who is not rained on waits when another walking girl of the same
        /// direction, not already waiting, is within 30 units: in (X-30, X] for direction 1 and in
        /// [X, X+30) for direction 2. Flags set earlier in the same pass count, so list order
        /// matters. Two direction-1 girls at the same X both match, but the first processed waits
        /// and the second, seeing her waiting, walks on, so they do not both stop.
        /// </summary>
        private void SetGirlShouldWait()
        {
            foreach (Girl G in GirlList)
            {
                G.IShouldWait = false;
            }

            foreach (Girl G in GirlList)
            {
                if ((G.Status == (int)GirlStatus.Walking) && (!G.GotRainedOn))
                {
                    foreach (Girl Other in GirlList)
                    {
                        if ((Other.ID != G.ID) && (Other.Direction == G.Direction) && (Other.Status == (int)GirlStatus.Walking) && (!Other.IShouldWait))
                        {
                            if ((Other.Direction == 1) && (Other.X > G.X - 30) && (Other.X <= G.X))
                                G.IShouldWait = true;

                            if ((Other.Direction == 2) && (Other.X >= G.X) && (Other.X < G.X + 30))
                                G.IShouldWait = true;
                        }
                    }
                }
            }
        }

        void DrawShadowedString(SpriteFont font, string value, Vector2 position, Color prmBaseColor, Color prmShadowColor)
        {
            // The shadow is drawn first, offset 2 pixels right and down, and the text is drawn
            // over it.
            spriteBatch.DrawString(font, value, position + new Vector2(2f, 2f), prmShadowColor);
            spriteBatch.DrawString(font, value, position, prmBaseColor);
        }

        void DrawString(SpriteFont font, string value, Vector2 position, Color prmBaseColor)
        {
            spriteBatch.DrawString(font, value, position, prmBaseColor);
        }

        /// <summary>
        /// Builds a diameter×diameter texture with a white disc on black. The index x*diameter+y
        /// fills the array column by column, which is fine for this symmetric shape.
        /// </summary>
        private Texture2D CreateCircleTexture(int diameter)
        {    
            Texture2D texture = new Texture2D(GraphicsDevice, diameter, diameter);
            Color[] colorData = new Color[diameter * diameter];
 
            float radius = diameter / 2f;
            float radiusSquared = radius * radius;
 
            for (int x = 0; x < diameter; x++)
            {
                for (int y = 0; y < diameter; y++)
                {
                    int index = x * diameter + y;
                    // Measures from the texture center. With diameter 10 and radius 5, pixel (0,5)
                    // has offset (-5,0) and length squared 25, so it is white, right on the edge.
                    Vector2 pos = new Vector2(x - radius, y - radius);
                    if (pos.LengthSquared() <= radiusSquared)
                    {
                        colorData[index] = Color.White;
                    }
                    else
                    {
                        colorData[index] = Color.Black;
                    }
                }
            }
 
            texture.SetData(colorData);

            return texture;
        }

    }
}
