/*
 * Walks one ninja sprite endlessly left or right along a 10000-unit wrapping street while
 * animating a four-frame cycle. Direction must be set before Initialize, which chooses Y 358 or
 * 369 from it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Dinger
{
    public class Ninja : Microsoft.Xna.Framework.GameComponent
    {
        int Frame = 0;
        int FrameWait = 0;
        private Texture2D myTexture;

        public int X { get; set; }
        public int ScreenX { get; set; }
        public int Y { get; set; }
        public int Direction { get; set; }

        public Ninja(Game game) : base(game)
        {

        }

        public void Initialize(int StartFrame)
        {
            if (Direction == 1) Y = 358; else Y = 369;
            myTexture = Game.Content.Load<Texture2D>("Ninja");
            Frame = StartFrame;
            base.Initialize();
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            Vector2 Position;
            Rectangle Edges;
            Position.X = ScreenX; Position.Y = Y;
            Edges = new Rectangle();

            if (Direction == 1)
            {
                // Frames sit 74 pixels apart and are 72 wide, starting at X 683 when facing left
                // and X 91 when facing right. For example, frame 2 facing left reads from X 831.
                Edges.X = 683 + 74 * Frame; Edges.Y = 12;
                Edges.Height = 120;
                Edges.Width = 72;
            }
            if (Direction == 2)
            {
                Edges.X = 91 + 74 * Frame; Edges.Y = 12;
                Edges.Height = 120;
                Edges.Width = 72;
            }



            spriteBatch.Draw(myTexture, Position, Edges, Color.White);
        }

        public void Update(GameTime gameTime, KeyboardState KB, int BusStatus)
        {
            FrameWait++;
            // The frame changes every 12 updates and wraps after 3, so a full cycle takes 48
            // updates.
            if (FrameWait == 12)
            {
                Frame++;
                FrameWait = 0;
                if (Frame > 3) Frame = 0;
            }

            //Walking left
            if (Direction == 1)
            {
                X -= 1;
                // Left walkers wrap from 0 to 10000 and right walkers from 10000 to 0, so X stays
                // within 0 to 10000.
                if (X <= 0) X += 10000;
            }
            if (Direction == 2)
            {
                X += 1;
                if (X >= 10000) X -= 10000;
            }



            base.Update(gameTime);
        }
    }
}
