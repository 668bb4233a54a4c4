/*
 * Models a bus whose Status, set by the caller, drives everything Update does each frame: the
 * front and back door state machines, the tire animation and, for the up and down statuses, the
 * vertical offset Y. Draw reads the door ticks and tire phase back to pick sprite frames, and
 * places every part relative to Y. InitForLevel parks the bus at Y 280, stopped, with the front
 * door closed. The caller reads FrontDoorIsOpen and BackDoorIsOpen after each Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Dinger
{
    public class Bus : Microsoft.Xna.Framework.GameComponent
    {
        //Door animations
        private const int DOOR_CLOSED = 0;
        private const int DOOR_OPENING = 1;
        private const int DOOR_OPEN = 2;
        private const int DOOR_CLOSING = 3;

        //Bus status
        public int Status { get; set; }
        public const int STATUS_STOPPED = 0;
        public const int STATUS_MOVING_FORWARD = 1;
        public const int STATUS_MOVING_BACKWARD = 2;
        public const int STATUS_MOVING_UP = 3;
        public const int STATUS_PULLING_UP_TO_DOOR = 4;
        public const int STATUS_UNLOADING = 5;
        public const int STATUS_MOVING_DOWN = 6;

        /// <summary>
        /// Door progress runs from 0 to 20. It starts at 0 and moves in steps of 2, so it stays
        /// even and the exact tests against 0 and 20 are always reached.
        /// </summary>
        private int FrontDoorTick = 0;
        private int BackDoorTick = 0;
        private int FrontDoorAction = 0;
        private int BackDoorAction = 0;

        /// <summary>
        /// True only once the door is fully open at tick 20, not while it is still opening.
        /// </summary>
        public bool FrontDoorIsOpen = false;
        public bool BackDoorIsOpen = false;

        //Door and other textures
        private Texture2D myTexture;
        private Texture2D DoorA;
        private Texture2D DoorB;
        private Texture2D DoorC;

        private Texture2D BackDoorA;
        private Texture2D BackDoorB;
        private Texture2D BackDoorC;

        private Texture2D DoorFinger;
        private Texture2D TireA;
        private Texture2D TireB;
        private Texture2D TireC;
        private Texture2D BusFull;

        private int TireRotation = 0;

        public int Y = 0;

        /// <summary>
        /// Set from outside. The back door only starts opening while this is true, but it closes on
        /// movement regardless.
        /// </summary>
        public bool InTheBackDoorZone = false;

        public Bus(Game game) : base(game)
        {
            myTexture = Game.Content.Load<Texture2D>("Bus");
            DoorA = Game.Content.Load<Texture2D>("doorA");
            DoorB = Game.Content.Load<Texture2D>("doorB");
            DoorC = Game.Content.Load<Texture2D>("doorC");
            BackDoorA = Game.Content.Load<Texture2D>("backdoorA");
            BackDoorB = Game.Content.Load<Texture2D>("backdoorB");
            BackDoorC = Game.Content.Load<Texture2D>("backdoorC");
            DoorFinger = Game.Content.Load<Texture2D>("DoorFinger");
            TireA = Game.Content.Load<Texture2D>("tirea");
            TireB = Game.Content.Load<Texture2D>("tireb");
            TireC = Game.Content.Load<Texture2D>("tirec");
            BusFull = Game.Content.Load<Texture2D>("Full");
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public void Draw(SpriteBatch spriteBatch, int ShowFingerTimer, bool ShowBusFullSign)
        {
            Vector2 Position;


            Position.X = 120; Position.Y = Y;
            spriteBatch.Draw(myTexture, Position, Color.White);

            // Door frames: ticks 2 to 10 use A, 12 to 18 use B, and 20 uses C. At tick 0 no door
            // sprite is drawn. The finger overlay needs both ShowFingerTimer above 0 and a fully
            // open front door.
            Position.X = 556; Position.Y = Y + 30;
            if (FrontDoorTick > 0 && FrontDoorTick <= 10) spriteBatch.Draw(DoorA, Position, Color.White);
            if (FrontDoorTick > 10 && FrontDoorTick <= 19) spriteBatch.Draw(DoorB, Position, Color.White);
            if (FrontDoorTick == 20) spriteBatch.Draw(DoorC, Position, Color.White);
            if (ShowFingerTimer > 0 && FrontDoorTick == 20) spriteBatch.Draw(DoorFinger, Position, Color.White);

            Position.X = 284;
            if (BackDoorTick > 0 && BackDoorTick <= 10) spriteBatch.Draw(BackDoorA, Position, Color.White);
            if (BackDoorTick > 10 && BackDoorTick <= 19) spriteBatch.Draw(BackDoorB, Position, Color.White);
            if (BackDoorTick == 20) spriteBatch.Draw(BackDoorC, Position, Color.White);

            // Both tires share one phase: below 30 draws frame A, 30 to 59 draws B, and 60 and up
            // draws C. For example, a phase of 40 draws TireB on each wheel.
            Position.X = 200; Position.Y = Y + 116;
            if (TireRotation < 30) spriteBatch.Draw(TireA, Position, Color.White);
            if (TireRotation >= 30 && TireRotation < 60) spriteBatch.Draw(TireB, Position, Color.White);
            if (TireRotation >= 60) spriteBatch.Draw(TireC, Position, Color.White);

            Position.X = 471; Position.Y = Y + 116;
            if (TireRotation < 30) spriteBatch.Draw(TireA, Position, Color.White);
            if (TireRotation >= 30 && TireRotation < 60) spriteBatch.Draw(TireB, Position, Color.White);
            if (TireRotation >= 60) spriteBatch.Draw(TireC, Position, Color.White);

            if (ShowBusFullSign == true)
            {
                Position.X = 288; Position.Y = Y + 12;
                spriteBatch.Draw(BusFull, Position, Color.White);
                Position.X = 562; Position.Y = Y + 12;
                spriteBatch.Draw(BusFull, Position, Color.White);
            }
        }

        public void InitForLevel()
        {
            FrontDoorTick = 0;
            BackDoorTick = 0;
            FrontDoorAction = 0;
            BackDoorAction = 0;
            FrontDoorIsOpen = false;
            TireRotation = 0;
            Y = 280;
            Status = STATUS_STOPPED;
        }

        /// <summary>
        /// Door targets come from Status first, then both doors step, then the tires and Y move, so
        /// the open flags reflect this same call's animation. When stopped, the doors only open if
        /// GirlIsBoarding is false.
        /// </summary>
        public void Update(GameTime gameTime, KeyboardState KB, bool GirlIsBoarding)
        {

            //Open the doors if Stopped
            if (Status == STATUS_STOPPED && GirlIsBoarding == false)
            {
                // A request is only set when the door isn't already heading that way, so a
                // half-open door continues from its current tick instead of restarting.
                if (FrontDoorAction != DOOR_OPEN && FrontDoorAction != DOOR_OPENING)
                    FrontDoorAction = DOOR_OPENING;
                if ((BackDoorAction != DOOR_OPEN && BackDoorAction != DOOR_OPENING) && InTheBackDoorZone == true)
                    BackDoorAction = DOOR_OPENING;
            }

            //Close the doors if it's moving
            if (Status == STATUS_MOVING_FORWARD || Status == STATUS_MOVING_BACKWARD || Status == STATUS_MOVING_UP || Status == STATUS_MOVING_DOWN)
            {
                if (FrontDoorAction != DOOR_CLOSED && FrontDoorAction != DOOR_CLOSING)
                    FrontDoorAction = DOOR_CLOSING;
                if (BackDoorAction != DOOR_CLOSED && BackDoorAction != DOOR_CLOSING)
                    BackDoorAction = DOOR_CLOSING;
            }

            //(Open the front door while unloading)
            if (Status == STATUS_UNLOADING)
            {
                if (FrontDoorAction != DOOR_OPEN && FrontDoorAction != DOOR_OPENING)
                    FrontDoorAction = DOOR_OPENING;
            }

            //(Emergency off-load close the front door)
            if (Status == STATUS_MOVING_DOWN)
            {
                if (FrontDoorAction != DOOR_CLOSED && FrontDoorAction != DOOR_CLOSING)
                    FrontDoorAction = DOOR_CLOSING;
            }

            //Animate
            if (FrontDoorAction == DOOR_OPENING && FrontDoorTick < 20) FrontDoorTick += 2;
            // The completion checks run right after the step, so an opening door becomes OPEN on
            // the call its tick hits 20, ten calls after starting from closed.
            if (BackDoorAction == DOOR_OPENING && BackDoorTick < 20) BackDoorTick += 2;
            if (FrontDoorAction == DOOR_OPENING && FrontDoorTick == 20) FrontDoorAction = DOOR_OPEN;
            if (BackDoorAction == DOOR_OPENING && BackDoorTick == 20) BackDoorAction = DOOR_OPEN;
            if (FrontDoorAction == DOOR_CLOSING && FrontDoorTick > 0) FrontDoorTick -= 2;
            if (BackDoorAction == DOOR_CLOSING && BackDoorTick > 0) BackDoorTick -= 2;
            if (FrontDoorAction == DOOR_CLOSING && FrontDoorTick == 0) FrontDoorAction = DOOR_CLOSED;
            if (BackDoorAction == DOOR_CLOSING && BackDoorTick == 0) BackDoorAction = DOOR_CLOSED;
            if (FrontDoorAction == DOOR_OPEN) FrontDoorIsOpen = true; else FrontDoorIsOpen = false;
            if (BackDoorAction == DOOR_OPEN) BackDoorIsOpen = true; else BackDoorIsOpen = false;

            //Rotate tires
            if (Status == STATUS_MOVING_FORWARD)
            {
                // Forward motion spins at 10 per update. The wrap fires only above 90, so the
                // phase runs 0, 10, ..., 90, then 10, and skips 0 after the first lap.
                TireRotation += 10;
                if (TireRotation > 90) TireRotation -= 90;
            }
            if (Status == STATUS_MOVING_UP || Status == STATUS_PULLING_UP_TO_DOOR || Status == STATUS_MOVING_DOWN)
            {
                TireRotation += 2;
                if (TireRotation > 90) TireRotation -= 90;
            }
            if (Status == STATUS_MOVING_BACKWARD)
            {
                // Backward motion spins the other way at 2 per update: 0 goes to -2 and then to
                // 88.
                TireRotation -= 2;
                if (TireRotation < 0) TireRotation += 90;
            }

            //Hard Y-axis movement
            if (Status == STATUS_MOVING_UP)
            {
                // From the rest Y of 280, 30 steps of 2 land exactly on 220. Y must stay even for
                // this equality to end the climb.
                Y -= 2;
                if (Y == 220) Status = STATUS_PULLING_UP_TO_DOOR;
            }

            if (Status == STATUS_MOVING_DOWN)
            {
                // Arriving back at 280 sets STOPPED, so the doors start reopening on the next
                // call.
                Y += 2;
                if (Y == 280) Status = STATUS_STOPPED;
            }


            base.Update(gameTime);
        }
    }
}
