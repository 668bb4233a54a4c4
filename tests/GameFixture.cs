using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dinger.Tests
{
    /// <summary>
    /// One Dinger for the whole run (MonoGame's OpenAL can't start twice in a process), stepped
    /// frame by frame with keys held as a player holds them. Keyboard.GetState() reads
    /// MonoGame's private key list, which the steps fill.
    /// </summary>
    public class GameFixture : System.IDisposable
    {
        public readonly Dinger Game = new Dinger();
        private static readonly List<Keys> HeldKeys = (List<Keys>)typeof(Keyboard)
            .GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        public GameFixture()
        {
            Game.IsFixedTimeStep = false;
            Game.RunOneFrame();
        }

        public Bus Bus => Get<Bus>(Game, "myBus");
        public List<Girl> Girls => Game.GirlList;

        /// <summary>Runs n updates, no draws, with these keys held; then lets go of them.</summary>
        public void Step(int n, params Keys[] keys) => Run(n, false, keys);

        /// <summary>As Step, drawing each frame: Draw sets each girl's ScreenX.</summary>
        public void StepDrawn(int n, params Keys[] keys) => Run(n, true, keys);

        private void Run(int n, bool draw, Keys[] keys)
        {
            HeldKeys.Clear();
            HeldKeys.AddRange(keys);
            for (int i = 0; i < n; i++)
            {
                if (!draw) Game.SuppressDraw();
                Game.RunOneFrame();
            }
            HeldKeys.Clear();
        }

        public T Get<T>(string name) => Get<T>(Game, name);
        public void Set(string name, object value) => Set(Game, name, value);
        public void Call(string name) => typeof(Dinger).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Game, null);

        public static T Get<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        public static void Set(object o, string name, object value) => o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);

        /// <summary>Back to the title (Escape) if a level is on, then the level's number key.</summary>
        public void StartLevel(int level)
        {
            if (Get<int>("GameLevel") != 0) Step(1, Keys.Escape);
            Step(1, Keys.D0 + level);
        }

        /// <summary>Keeps only these girls in the level, so no other walks into a test.</summary>
        public void Keep(params Girl[] girls) => Girls.RemoveAll(g => !girls.Contains(g));

        /// <summary>Sets a girl aboard as boarding leaves her: Y 309 in the left lane, 310 in the right.</summary>
        public static void PutAboard(Girl g)
        {
            g.Status = Girl.STATUS_ON_THE_BUS;
            g.Y = g.Direction == 1 ? 309 : 310;
        }

        public void Dispose()
        {
            HeldKeys.Clear();
            Game.Dispose();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
