/*
 * Moves one cloud sideways across a 10000-unit wrapping world and lowers it slowly into place.
 * While MyTurnToCreateRain is set, it also builds up to 100 falling rain drops beneath it. Update
 * advances all three, and Draw renders the drops first and then the cloud at ScreenX, which the
 * caller sets. Pattern must be 1, 2 or 3 before Initialize loads the texture, and MyRando must be
 * assigned before rain is enabled.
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
    public class Cloud : Microsoft.Xna.Framework.GameComponent
    {
        private Texture2D myTexture;
        
        public int X { get; set; }
        public int ScreenX { get; set; }
        public int Y { get; set; }

        public int Direction = 0;
        public int Pattern = 0;
        private int MoveFlag = 0;
        public int Speed = 0;
        public System.Random MyRando { get; set; }
        public int MyColor = 0;

        private int[] RainDropsX = new int[100];
        private int[] RainDropsY = new int[100];
        private int RainDropCount = 0;
        public bool MyTurnToCreateRain = false;

        /// <summary>
        /// Vertical offset added to Y when drawing. It starts 100 pixels above and rises by 1 every
        /// 23 updates, reaching 0 after 2300 updates and staying there.
        /// </summary>
        private int CloudDrop = -100;
        private int CloudDropCycle = 0;

        public Cloud(Game game)
            : base(game)
        {

        }

        public override void Initialize()
        {
            if (Pattern == 1) myTexture = Game.Content.Load<Texture2D>("Cloud1");
            if (Pattern == 2) myTexture = Game.Content.Load<Texture2D>("Cloud2");
            if (Pattern == 3) myTexture = Game.Content.Load<Texture2D>("Cloud3");
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            MoveFlag++;
            CloudDropCycle++;
            // Every 23 updates the cloud sinks one step and, while MyTurnToCreateRain is set, adds
            // one drop, up to the 100 that the drop arrays hold.
            if (CloudDropCycle == 23)
            {
                CloudDropCycle = 0;
                if (CloudDrop < 0) CloudDrop++;

                if ((MyTurnToCreateRain == true) && (RainDropCount < RainDropsX.Length))
                {
                    RainDropCount++;
                    // A new drop gets a horizontal offset of 0 to 74 inside the cloud and starts
                    // at a Y between -500 and -201.
                    RainDropsX[RainDropCount - 1] = MyRando.Next(75);
                    RainDropsY[RainDropCount - 1] = MyRando.Next(300) - 500;
                }
            }

            // Speed is the number of updates per 1-unit step: with Speed 3, the counter matches on
            // every third update. A Speed of 0 or less is never matched, so the cloud stays put.
            if (MoveFlag == Speed)
            {
                MoveFlag = 0;
                if (Direction == 1)
                {
                    X -= 1;
                    if (X <= 0) X += 10000;
                }
                if (Direction == 2)
                {
                    X += 1;
                    if (X >= 10000) X -= 10000;
                }
            }

            if (RainDropCount > 0)
            {
                for (int i = 1; i <= RainDropCount; i++)
                {
                    // Drops fall 30 pixels per update. Past 500 they jump back up by 800, so for
                    // example 510 becomes -290, and each drop loops for as long as the cloud
                    // updates.
                    RainDropsY[i - 1] += 30;
                    if (RainDropsY[i - 1] > 500) RainDropsY[i - 1] -= 800;
                }
            }

            base.Update(gameTime);
        }

        public int GetRainDrops()
        {
            return RainDropCount;
        }

        public void Draw(SpriteBatch spriteBatch)
        {

            Vector2 Position;
            Color c = new Color(MyColor, MyColor, MyColor,222);

            //TRY TO DRAW RAIN
            if (RainDropCount > 0)
            {
                for (int i = 1; i <= RainDropCount; i++)
                {
                    // Each drop is a 2 by 10 pixel strip cut from the cloud texture at the drop's
                    // X offset and row 37. It is drawn at an absolute Y, not relative to the
                    // cloud.
                    Rectangle Edges = new Rectangle();
                    Edges.X = RainDropsX[i - 1];
                    Edges.Y = 37;
                    Edges.Height = 10;
                    Edges.Width = 2;
                    Position.X = ScreenX + RainDropsX[i - 1];
                    Position.Y = RainDropsY[i - 1];
                    spriteBatch.Draw(myTexture, Position, Edges, c);
                }
            }


            //We don't need the edges on this. Draw the grey cloud.
            Position.X = ScreenX; Position.Y = Y + CloudDrop;
            spriteBatch.Draw(myTexture, Position, c);

        }



    }
}
