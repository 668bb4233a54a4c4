/*
 * Plays whole jobs of the game on one shared game by pressing keys through GameFixture steps, then
 * reads the game's private fields by name to check the title screen, level starts, driving,
 * boarding, turning girls away, drop-offs, scoring and rain. All test classes sit in the "Game"
 * xUnit collection, so they run one after another against the same fixture instance. Each test
 * starts a level first and then sets girls, ScreenX or timers directly, so that the condition it
 * checks is reached in a known number of updates.
 */
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Dinger.Tests
{
    /// <summary>One test for each job of the game, played through the keys.</summary>
    [Collection("Game")]
    public class JobTests
    {
        /// <summary>
        /// Shared by every class in the Game collection, so whatever a test leaves in the game is
        /// what the next test starts from.
        /// </summary>
        private readonly GameFixture F;

        public JobTests(GameFixture fixture)
        {
            F = fixture;
        }

        /// <summary>Whether the game has asked MonoGame to quit; clears the request, so the run goes on.</summary>
        private bool TakeExitRequest()
        {
            // The exit request is held on MonoGame's non-public Platform object, not on the game
            // itself, so it is reached by reflection on the Game base class.
            object platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(F.Game);
            // _isExiting is an int flag, and any positive value means an exit was asked for since
            // the last clear.
            bool exiting = GameFixture.Get<int>(platform, "_isExiting") > 0;
            // Zeroing it keeps the shared game running for later tests, and it means each call
            // reports only requests made since the previous call.
            GameFixture.Set(platform, "_isExiting", 0);
            return exiting;
        }

        [Fact]
        public void TitleSlidesInAndEscapeQuitsOnlyOnANewPress()
        {
            // The back buffer of 800 by 500 is the window size the game sets up.
            Assert.Equal(800, F.Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
            Assert.Equal(500, F.Game.GraphicsDevice.PresentationParameters.BackBufferHeight);
            F.StartLevel(1);
            // The first Escape leaves the level for the title, which is set to 800. The second
            // update slides the title to 780 while Escape is still held, and a held key is not a
            // new press, so no exit is requested.
            F.Step(2, Keys.Escape);
            Assert.Equal(0, F.Get<int>("GameLevel"));
            Assert.Equal(780, F.Get<int>("TitleX"));
            Assert.False(TakeExitRequest());
            // The title moves 20 per update: 37 updates take it from 780 to 780 − 740 = 40.
            F.StepDrawn(37);
            Assert.Equal(40, F.Get<int>("TitleX"));
            Assert.Equal(78, F.Get<int>("TitleTextCounter"));
            // The preceding steps released Escape, so this one is a new press and asks MonoGame to
            // quit.
            F.Step(1, Keys.Escape);
            Assert.True(TakeExitRequest());
        }

        /// <summary>
        /// Columns are the level, how many girls it places, how many of them are wanted, and the
        /// smallest gap between girls walking the same way; level 1 must therefore have no
        /// same-direction pair within 250.
        /// </summary>
        [Theory]
        [InlineData(1, 40, 10, 250)]
        [InlineData(2, 100, 25, 80)]
        [InlineData(3, 165, 30, 50)]
        [InlineData(4, 100, 20, 100)]
        public void NumberKeyStartsTheLevel(int level, int girls, int targets, int apart)
        {
            F.StartLevel(level);
            Assert.Equal(level, F.Get<int>("GameLevel"));
            Assert.Equal(girls, F.Girls.Count);
            // The first ones have the level's look (Orange 1, Blue 2, Yellow 3), or in level 4 an umbrella.
            var wanted = F.Girls.Take(targets).ToList();
            // In level 4 the wanted girls are the umbrella carriers, exactly 20 of them, and the
            // level also fills 500 clouds.
            if (level == 4)
            {
                Assert.All(wanted, g => Assert.True(g.HasUmbrella));
                Assert.Equal(targets, F.Girls.Count(g => g.HasUmbrella));
                Assert.Equal(500, F.Game.CloudList.Count);
            }
            else
            {
                // Exactly the first targets girls carry the level number as GirlPattern, and no
                // girl after them does.
                Assert.All(wanted, g => Assert.Equal(level, g.GirlPattern));
                Assert.Equal(targets, F.Girls.Count(g => g.GirlPattern == level));
            }
            foreach (Girl g in F.Girls)
            {
                // No girl starts strictly between X 450 and 700.
                Assert.False(g.X > 450 && g.X < 700);
                Assert.DoesNotContain(F.Girls, o => o != g && o.Direction == g.Direction && System.Math.Abs(o.X - g.X) <= apart);
            }
            // Starting a level starts the music as a looping, playing instance.
            var music = F.Get<SoundEffectInstance>("SoundLoopInstanceMusic");
            Assert.True(music.IsLooped);
            Assert.Equal(SoundState.Playing, music.State);
            F.StepDrawn(1);
            // After one drawn update the score line shows the wanted count as girls left, except
            // level 4, which shows 80 instead of its 20.
            Assert.Equal(level == 4 ? 80 : targets, F.Get<int>("ScoreLineGirlsLeft"));
        }

        [Fact]
        public void ArrowsDriveTheBusAroundTheLoop()
        {
            F.StartLevel(1);
            // Right adds 10 to ScreenX and Left takes 2. Holding both cancels out and the bus
            // stands still. The loop wraps at 10000, so 0 − 2 gives 9998, and 9998 + 10 gives 8.
            F.Step(1, Keys.Right);
            Assert.Equal(10, F.Get<int>("ScreenX"));
            Assert.Equal((int)Status.MovingRight, F.Bus.Status);
            F.Step(1, Keys.Left);
            Assert.Equal(8, F.Get<int>("ScreenX"));
            F.Step(1, Keys.Left, Keys.Right);
            Assert.Equal(8, F.Get<int>("ScreenX"));
            Assert.Equal((int)Status.NotMoving, F.Bus.Status);
            F.Step(4, Keys.Left);
            Assert.Equal(0, F.Get<int>("ScreenX"));
            F.Step(1, Keys.Left);
            Assert.Equal(9998, F.Get<int>("ScreenX"));
            F.Step(1, Keys.Right);
            Assert.Equal(8, F.Get<int>("ScreenX"));
            // Right together with D0 moves ScreenX from 8 to 8010.
            F.Step(1, Keys.Right, Keys.D0);
            Assert.Equal(8010, F.Get<int>("ScreenX"));
            // While any girl is climbing in, Right does not move the bus.
            F.Girls[0].Status = Girl.STATUS_GOING_UP;
            F.Step(1, Keys.Right);
            Assert.Equal(8010, F.Get<int>("ScreenX"));
        }

        [Fact]
        public void GirlAtTheOpenDoorBoardsUntilTheBusIsFull()
        {
            F.StartLevel(1);
            Girl girl = F.Girls.First(g => g.Direction == 1);
            // Ten updates at a stop open the front door, the same count BusRules checks.
            F.Step(10);
            Assert.True(F.Bus.FrontDoorIsOpen);
            // Placed at 557, she is in the door window after the drawn update and starts climbing
            // on the next one.
            girl.X = 557;
            F.StepDrawn(1);
            F.Step(1);
            Assert.Equal(Girl.STATUS_GOING_UP, girl.Status);
            // The climb takes 26 more updates, and she ends on the bus at Y 309. The riders' total
            // on the score line is updated one update later.
            F.Step(26);
            Assert.Equal(Girl.STATUS_ON_THE_BUS, girl.Status);
            Assert.Equal(309, girl.Y);
            F.Step(1);
            Assert.Equal(1, F.Get<int>("ScoreLineGirlOnBusTotal"));

            // With her, twenty riders are aboard. The climber, already partway up, is sent back
            // down, and the bus-full sign is shown.
            foreach (Girl g in F.Girls.Where(g => g != girl).Take(19)) GameFixture.PutAboard(g);
            Girl climber = F.Girls.Last();
            climber.Status = Girl.STATUS_GOING_UP;
            climber.Y -= 10;
            F.Step(1);
            Assert.True(F.Get<bool>("ShowBusFullSign"));
            Assert.Equal(Girl.STATUS_GOING_DOWN, climber.Status);
        }

        [Fact]
        public void SpaceTurnsTheClimbingGirlAway()
        {
            F.StartLevel(1);
            Girl girl = F.Girls.First(g => g.Direction == 1);
            // Girls passed to Keep are the ones this test follows.
            F.Keep(girl);
            F.Step(10);
            girl.X = 557;
            F.StepDrawn(1);
            F.Step(2);
            // The third update after the door opens finds her climbing, and Space turns her down,
            // sets the finger timer to 49, and sets a 300-update ignore countdown on her.
            F.Step(1, Keys.Space);
            Assert.Equal(Girl.STATUS_GOING_DOWN, girl.Status);
            Assert.Equal(49, F.Get<int>("ShowFingerTimer"));
            Assert.Equal(300, GameFixture.Get<int>(girl, "IgnoreMeCountdown"));
            // Three updates take her back down to walking height, Y 363, the same Y that
            // direction-1 walkers have in the back-door test.
            F.Step(3);
            Assert.Equal(Girl.STATUS_WALKING, girl.Status);
            Assert.Equal(363, girl.Y);

            // Back at the door, she is ignored until the 300 updates have run out.
            girl.X = 556;
            F.StepDrawn(1);
            F.Step(1);
            Assert.Equal(Girl.STATUS_WALKING, girl.Status);
            // Counting from the Space update, 3 + 1 + 1 + 293 + 1 = 299 updates have passed by the
            // next check, so she is still ignored. The 300th update lets her climb.
            F.Step(293);
            girl.X = 556;
            F.StepDrawn(1);
            Assert.Equal(Girl.STATUS_WALKING, girl.Status);
            F.Step(1);
            Assert.Equal(Girl.STATUS_GOING_UP, girl.Status);
        }

        [Fact]
        public void UpAtAStopDropsTheRidersOffAndComesBackDown()
        {
            F.StartLevel(1);
            var riders = F.Girls.Take(2).ToArray();
            Girl stillOut = F.Girls[2];
            F.Keep(riders[0], riders[1], stillOut);
            // Two of level 1's ten wanted girls ride; the third girl is kept away at X 1000.
            foreach (Girl g in riders) GameFixture.PutAboard(g);
            stillOut.X = 1000;
            F.Set("ScreenX", 3300);

            // ScreenX 3300 is a drop zone, and the bus has riders, so Up starts the climb. Each
            // update moves the bus 2 up from 280 and 6 along.
            F.Step(1, Keys.Up);
            Assert.Equal(3306, F.Get<int>("ScreenX"));
            Assert.Equal(278, F.Bus.Y);
            // After 30 updates in all the bus reaches the curb at Y 220 (280 − 60), with ScreenX
            // 3300 + 180 = 3480. Fifteen more updates at 6 along reach 3570 and unloading, where
            // the first rider departs.
            F.Step(29);
            Assert.Equal(220, F.Bus.Y);
            Assert.Equal(3480, F.Get<int>("ScreenX"));
            F.Step(15);
            Assert.Equal(3570, F.Get<int>("ScreenX"));
            Assert.Equal((int)Status.Unloading, F.Bus.Status);
            Assert.Equal(1, riders.Count(g => g.Status == Girl.STATUS_DEPARTINGA));

            // Both riders finish at home at X 4250, and the bus drops back to Y 280 and stands.
            // The level is not done while the other wanted girls are still out.
            F.Step(300);
            Assert.All(riders, g => Assert.Equal(Girl.STATUS_HOME, g.Status));
            Assert.All(riders, g => Assert.Equal(4250, g.X));
            Assert.Equal((int)Status.NotMoving, F.Bus.Status);
            Assert.Equal(280, F.Bus.Y);
            Assert.False(F.Get<bool>("LevelIsDone"));
        }

        [Fact]
        public void BackDoorPutsTheUnwantedRiderOutFirst()
        {
            F.StartLevel(1);
            // In level 1 only the first ten girls are wanted, so girls 38 and 39 are riders who
            // are not wanted.
            Girl wanted = F.Girls[0];
            Girl unwanted = F.Girls[38];
            Girl unwantedLast = F.Girls[39];
            F.Keep(wanted, unwanted, unwantedLast);
            GameFixture.PutAboard(wanted);
            GameFixture.PutAboard(unwanted);
            GameFixture.PutAboard(unwantedLast);
            // ScreenX 4580 puts the bus in the back-door zone, where the back door opens after 10
            // updates, just as the front door does at a stop.
            F.Set("ScreenX", 4580);

            F.Step(10);
            Assert.True(F.Bus.BackDoorIsOpen);
            // The first unwanted rider steps down at X 4860 while the wanted rider stays aboard.
            Assert.Equal(Girl.STATUS_GOING_DOWN, unwanted.Status);
            Assert.Equal(4860, unwanted.X);
            Assert.Equal(Girl.STATUS_ON_THE_BUS, wanted.Status);
            // She walks again 100 updates after the door opened, at the walking Y for her
            // direction (363 for direction 1, 374 for direction 2), and the next unwanted rider
            // starts down on the following update. Only after both of them, 100 updates later,
            // does the wanted rider leave.
            F.Step(99);
            Assert.Equal(Girl.STATUS_WALKING, unwanted.Status);
            Assert.Equal(unwanted.Direction == 1 ? 363 : 374, unwanted.Y);
            Assert.Equal(Girl.STATUS_ON_THE_BUS, wanted.Status);
            F.Step(1);
            Assert.Equal(Girl.STATUS_GOING_DOWN, unwantedLast.Status);
            F.Step(100);
            Assert.Equal(Girl.STATUS_GOING_DOWN, wanted.Status);
        }

        [Fact]
        public void LastDropOffCompletesTheLevelWithItsScore()
        {
            F.StartLevel(1);
            // All ten wanted girls of level 1 ride, with no unwanted riders, so delivering them
            // completes the level with the bonus.
            var riders = F.Girls.Take(10).ToArray();
            F.Keep(riders);
            foreach (Girl g in riders) GameFixture.PutAboard(g);
            F.Set("ScreenX", 3300);
            var music = F.Get<SoundEffectInstance>("SoundLoopInstanceMusic");

            F.Step(1, Keys.Up);
            // The single Up update and 400 more updates carry the bus through the climb, the
            // unloading, and every rider's walk home.
            F.Step(400);
            Assert.True(F.Get<bool>("LevelIsDone"));
            Assert.True(F.Get<bool>("BonusEarned"));
            Assert.Equal(10, F.Get<int>("ScoreLineCountGood"));
            Assert.Equal(0, F.Get<int>("ScoreLineCountBad"));
            Assert.Equal(SoundState.Stopped, music.State);
            F.StepDrawn(1);

            // On the finished level, Space returns to the title and releases the music instance,
            // leaving the field null.
            F.Step(1, Keys.Space);
            Assert.Equal(0, F.Get<int>("GameLevel"));
            Assert.Null(F.Get<SoundEffectInstance>("SoundLoopInstanceMusic"));
        }

        [Fact]
        public void EscapeLeavesTheLevelAndStopsMusicAndRain()
        {
            F.StartLevel(4);
            // Forty raindrops are enough for the rain loop to be playing after one update.
            F.Set("NumberOfRaindrops", 40f);
            F.Step(1);
            var rain = F.Get<SoundEffectInstance>("SoundLoopInstance");
            var music = F.Get<SoundEffectInstance>("SoundLoopInstanceMusic");
            Assert.Equal(SoundState.Playing, rain.State);

            // Escape leaves level 4 with the title reset to 800. Both loops stop, and the rain
            // flag is cleared so the loop can start again later.
            F.Step(1, Keys.Escape);
            Assert.Equal(0, F.Get<int>("GameLevel"));
            Assert.Equal(800, F.Get<int>("TitleX"));
            Assert.Equal(SoundState.Stopped, rain.State);
            Assert.Equal(SoundState.Stopped, music.State);
            Assert.False(F.Get<bool>("StartedPlayingRainLoop"));
        }

        [Fact]
        public void HeavyRainTurnsAndHurriesTheGirlsWithoutUmbrellas()
        {
            F.StartLevel(4);
            Girl left = F.Girls.First(g => !g.HasUmbrella && g.Direction == 1);
            Girl right = F.Girls.First(g => !g.HasUmbrella && g.Direction == 2);
            Girl umbrella = F.Girls.First(g => g.HasUmbrella && g.Direction == 1);
            F.Keep(left, right, umbrella);
            // The three girls are spread out so that no one blocks another and none is near the
            // bus.
            left.X = 1000; right.X = 3000; umbrella.X = 5000;
            // After 300 updates the clouds hold drops. Setting the count to 79.99 and stepping
            // once makes the rain sound play with some volume.
            F.Step(300);
            Assert.True(F.Game.CloudList.Sum(c => c.GetRainDrops()) > 0);
            F.Set("NumberOfRaindrops", 79.99f);
            F.Step(1);
            Assert.Equal(SoundState.Playing, F.Get<SoundEffectInstance>("SoundLoopInstance").State);
            Assert.True(F.Get<SoundEffectInstance>("SoundLoopInstance").Volume > 0);
            int leftX = left.X, rightX = right.X, umbrellaX = umbrella.X;

            // On the next update the girl without an umbrella who was walking left turns to
            // direction 2, moves to Y 374 and then goes +3. The one already walking right hurries
            // at +4. The umbrella carrier walks on left at the usual 1 per update.
            F.Step(1);
            Assert.Equal(2, left.Direction);
            Assert.Equal(374, left.Y);
            Assert.Equal(leftX + 3, left.X);
            Assert.Equal(rightX + 4, right.X);
            Assert.Equal(umbrellaX - 1, umbrella.X);
            Assert.Equal(1, umbrella.Direction);
        }
    }
}
