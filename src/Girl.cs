/*
 * Drives one pedestrian through a status machine. She walks left or right along a 10000-unit
 * wrapping street, steps up into a stopped bus, backs down when refused, and rides. After
 * SendOutOfBus she steps down, walks a fixed 128 units and goes up out of view. Update takes the
 * bus state, keyboard and weather from the caller each frame and moves her one step. Draw picks
 * her sprite column from Direction and Status and her row from the 8-frame walk cycle. ON_THE_BUS
 * and HOME are never drawn or moved.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Dinger
{
    public class Girl : Microsoft.Xna.Framework.GameComponent
    {
        int Frame = 0;
        int FrameWait = 0;
        private Texture2D myTexture;
        private Texture2D UmbrellaTexture;

        /// <summary>
        /// Set when she walks in rain without an umbrella. Update never clears it.
        /// </summary>
        public bool GotRainedOn = false;

        public int X { get; set; }
        public int ScreenX { get; set; }
        public int Y { get; set; }
        public int ID { get; set; }
        public int GirlPattern { get; set; }
        public bool HasUmbrella { get; set; }
        public int Direction { get; set; }
        public bool ShowFinger { get; set; }
        public bool IAmTarget { get; set; }
        public bool IShouldWait { get; set; }
        /// <summary>
        /// Updates left during which she won't start boarding. A space press sets it to 300, and
        /// she is drawn tinted CornflowerBlue while it is above 0.
        /// </summary>
        private int IgnoreMeCountdown = 0;
        public int Status { get; set; }
        public const int STATUS_WALKING = 0;
        public const int STATUS_GOING_UP = 1;
        public const int STATUS_GOING_DOWN = 2;
        public const int STATUS_ON_THE_BUS = 3;
        public const int STATUS_DEPARTINGA = 4;
        public const int STATUS_DEPARTINGB = 5;
        public const int STATUS_DEPARTINGC = 6;
        public const int STATUS_HOME = 7;
        private bool LastCycleSpaceWasPressed = false;

        public Girl(Game game) : base(game)
        {

        }

        public void Initialize(int StartFrame)
        {
            // Direction 1 (left) walks at Y 363 and direction 2 (right) at 374. GOING_DOWN ends
            // only at these exact values, so Direction must be set before this call.
            if (Direction == 1) Y = 363; else Y = 374;
            if (GirlPattern == 1) myTexture = Game.Content.Load<Texture2D>("Girl1");
            if (GirlPattern == 2) myTexture = Game.Content.Load<Texture2D>("Girl2");
            if (GirlPattern == 3) myTexture = Game.Content.Load<Texture2D>("Girl3");
            if (GirlPattern == 4) myTexture = Game.Content.Load<Texture2D>("Girl4");
            if (HasUmbrella) UmbrellaTexture = Game.Content.Load<Texture2D>("umbrella");
            Frame = StartFrame;
            base.Initialize();
        }

        public void SendOutOfBus(int GameScreenX)
        {
            Status = STATUS_DEPARTINGA;
            // Picks the drop-off point from the caller's screen offset: above 8000 she starts at
            // 9192, otherwise at 4122. DEPARTINGB later walks her exactly 128 units, to 9320 or
            // 4250.
            if (GameScreenX > 8000) X = 9192; else X = 4122;
            Y = 246;
            Direction = 2;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            Vector2 Position;
            Rectangle Edges;
            Color GirlColor;

            if (IgnoreMeCountdown == 0) GirlColor = Color.White; else GirlColor = Color.CornflowerBlue;
            Position.X = ScreenX; Position.Y = Y;
            Edges = new Rectangle();
            // Sheet columns are 62 pixels apart and rows 122 apart, with each frame 60 by 120.
            // Column 0 faces left, 62 faces right, 124 is climbing and 186 is stepping down. For
            // example, frame 3 while climbing reads from (124, 366).
            if (Direction == 1) { Edges.X = 0; Edges.Y = 0; Edges.Height = 120; Edges.Width = 60; }
            if (Direction == 2) { Edges.X = 62; Edges.Y = 0; Edges.Height = 120; Edges.Width = 60; }
            if (Status == STATUS_GOING_UP || Status == STATUS_DEPARTINGC) Edges.X = 124;
            if (Status == STATUS_GOING_DOWN || Status == STATUS_DEPARTINGA) Edges.X = 186;
            Edges.Y = 122 * Frame;
            if (Status != STATUS_ON_THE_BUS && Status != STATUS_HOME)
            {
                spriteBatch.Draw(myTexture, Position, Edges, GirlColor);

                if (HasUmbrella)
                {
                    if (Status == STATUS_WALKING || Status == STATUS_DEPARTINGB)
                    {
                        // These offsets keep the umbrella over her head as the walk cycle sways,
                        // one case per frame and facing.
                        if (Direction == 1 && Frame == 0) { Position.Y -= 6; Position.X -= 11; }
                        if (Direction == 1 && Frame == 1) { Position.Y -= 3; Position.X -= 7; }
                        if (Direction == 1 && Frame == 2) { Position.X -= 4; }
                        if (Direction == 1 && Frame == 3) { Position.Y -= 2; Position.X += 8; }
                        if (Direction == 1 && Frame == 4) { Position.Y -= 3; Position.X += 12; }
                        if (Direction == 1 && Frame == 5) { Position.X += 7; }
                        if (Direction == 1 && Frame == 6) { Position.X -= 4; }
                        if (Direction == 1 && Frame == 7) { Position.Y -= 5; Position.X -= 7; }
                        if (Direction == 2 && Frame == 0) { Position.Y -= 6; Position.X += 7; }
                        if (Direction == 2 && Frame == 1) { Position.Y -= 3; Position.X += 4; }
                        if (Direction == 2 && Frame == 2) { Position.X -= 0; }
                        if (Direction == 2 && Frame == 3) { Position.Y -= 2; Position.X -= 12; }
                        if (Direction == 2 && Frame == 4) { Position.Y -= 3; Position.X -= 14; }
                        if (Direction == 2 && Frame == 5) { Position.X -= 10; }
                        if (Direction == 2 && Frame == 6) { Position.X -= 0; }
                        if (Direction == 2 && Frame == 7) { Position.Y -= 5; Position.X += 3; }
                    }

                    if (Status == STATUS_GOING_UP || Status == STATUS_DEPARTINGC)
                    {
                        if (Direction == 1) { Position.Y -= 3; Position.X -= 16; }
                        if (Direction == 2) { Position.Y -= 2; Position.X += 12; }
                    }

                    if (Status == STATUS_GOING_DOWN || Status == STATUS_DEPARTINGA)
                    {
                        if (Direction == 2) { Position.Y -= 3; Position.X -= 16; }
                        if (Direction == 1) { Position.Y -= 2; Position.X += 12; }
                    }


                    spriteBatch.Draw(UmbrellaTexture, Position, GirlColor);
                }
            }
        }

        public void Update(GameTime gameTime, KeyboardState KB, int BusStatus, bool BusDoorIsOpen, bool ShowBusFullSign, bool ItsRaining)
        {
            if (IgnoreMeCountdown > 0) IgnoreMeCountdown--;

            // The walk cycle advances every 8 updates through frames 0 to 7, so one full cycle
            // takes 64 updates.
            FrameWait++;
            if (FrameWait == 8)
            {
                Frame++;
                FrameWait = 0;
                if (Frame > 7) Frame = 0;
            }

            //Walking, all the time
            if (Status == STATUS_WALKING)
            {
                if (Direction == 1 && IShouldWait == false)
                {
                    X -= 1;
                    // A left walker caught in rain turns right at the right-hand Y. Because the
                    // rightward block runs next in the same call, she also moves right at once,
                    // for a net +3 that update.
                    if (ItsRaining && !HasUmbrella)
                    {
                        Direction = 2;
                        Y = 374;
                        GotRainedOn = true;
                    }
                    if (X <= 0) X += 10000;
                }
                if (Direction == 2 && IShouldWait == false)
                {
                    X += 1;
                    if (ItsRaining && !HasUmbrella)
                    {
                        // Rain without an umbrella makes her run at 4 units per update instead of
                        // 1.
                        X += 3;
                        GotRainedOn = true;
                    }
                    if (X >= 10000) X -= 10000;
                }
            }

            //Decide to go to the bus, or don't
            if (BusStatus == Bus.STATUS_STOPPED && ScreenX >= 552 && ScreenX <= 556 && Status == STATUS_WALKING && BusDoorIsOpen == true && IgnoreMeCountdown == 0)
            {
                // Boarding needs a stopped bus, BusDoorIsOpen, a ScreenX within 552 to 556, and no
                // ignore countdown. At 1 unit per update she is inside that window for five
                // updates, and even at 4 she cannot jump past it.
                if (ShowBusFullSign == false) Status = STATUS_GOING_UP;
            }
            if (Status == STATUS_GOING_UP && ShowBusFullSign == true) Status = STATUS_GOING_DOWN;

            //Stepping up onto the bus
            if (Status == STATUS_GOING_UP)
            {
                // Y moves in steps of 2, so its parity never changes. From 363 she boards at 309
                // and from 374 at 310, and GOING_DOWN then lands exactly back on 363 or 374.
                Y -= 2;
                if (Y <= 310) Status = STATUS_ON_THE_BUS;
                // Only the first update of a space press counts, and only for the girl marked
                // IAmTarget. She is sent back down, ShowFinger is set for the caller, and she is
                // ignored for 300 updates.
                if (KB.IsKeyDown(Keys.Space) && LastCycleSpaceWasPressed == false && IAmTarget == true)
                {
                    Status = STATUS_GOING_DOWN;
                    ShowFinger = true;
                    IgnoreMeCountdown = 300;
                }

            }

            //Going back down if bus didn't wait
            if (Status == STATUS_GOING_DOWN)
            {
                Y += 2;
                if (Direction == 1 && Y == 363) Status = STATUS_WALKING;
                if (Direction == 2 && Y == 374) Status = STATUS_WALKING;
            }

            //Debark
            if (Status == STATUS_DEPARTINGA)
            {
                // From Y 246 in steps of 4, she reaches 290 after 11 updates.
                Y += 4;
                if (Y >= 290) Status = STATUS_DEPARTINGB;
            }
            if (Status == STATUS_DEPARTINGB)
            {
                X += 4;
                // Two drop-off points share this status, and X up to 5000 means the first one. So
                // 4122 ends at 4250 and 9192 at 9320, 32 updates each.
                if (X <= 5000)
                {
                    if (X >= 4250) Status = STATUS_DEPARTINGC;
                }
                else
                {
                    if (X >= 9320) Status = STATUS_DEPARTINGC;
                }
            }
            if (Status == STATUS_DEPARTINGC)
            {
                // From Y 290 in steps of 4, she passes below 230 at 226 after 16 updates and
                // disappears as HOME.
                Y -= 4;
                if (Y < 230) Status = STATUS_HOME;
            }

            // Recorded after every check, so the next update can tell a new press from a held key.
            if (KB.IsKeyDown(Keys.Space)) LastCycleSpaceWasPressed = true; else LastCycleSpaceWasPressed = false;

            base.Update(gameTime);
        }
    }
}
