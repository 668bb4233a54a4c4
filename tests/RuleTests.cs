/*
 * Checks the single-object rules that the jobs rest on. Buses, girls and clouds are built straight
 * on the shared game and updated with a blank GameTime and a keyboard state made for the test, so
 * each count follows from the object's own Update alone. Private counters such as door ticks, tire
 * rotation, cloud drop and drop positions are read by name through GameFixture.Get. DingerRules
 * goes back to stepping the whole game, for rules that need the girl list, ScreenX or the score.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Dinger.Tests
{
    /// <summary>The rules the jobs rest on, one part a class.</summary>
    [Collection("Game")]
    public class BusRules
    {
        private readonly GameFixture F;

        public BusRules(GameFixture fixture)
        {
            F = fixture;
        }

        /// <summary>
        /// InitForLevel runs before the status is set, so each test starts from a level's starting
        /// bus with only its status forced.
        /// </summary>
        private Bus NewBus(int status)
        {
            Bus bus = new Bus(F.Game);
            bus.InitForLevel();
            bus.Status = status;
            return bus;
        }

        /// <summary>
        /// An empty KeyboardState means no key is held. girlIsBoarding is the same for every update
        /// in the run.
        /// </summary>
        private static void Run(Bus bus, int updates, bool girlIsBoarding = false)
        {
            for (int i = 0; i < updates; i++) bus.Update(new GameTime(), new KeyboardState(), girlIsBoarding);
        }

        [Fact]
        public void DoorsFollowTheStatus()
        {
            Bus bus = NewBus(Bus.STATUS_STOPPED);
            // While a girl is boarding, the front door does not count toward opening. Once
            // boarding stops, it takes ten updates (9 + 1) to open.
            Run(bus, 10, true);
            Assert.False(bus.FrontDoorIsOpen);
            Run(bus, 9);
            Assert.False(bus.FrontDoorIsOpen);
            Run(bus, 1);
            Assert.True(bus.FrontDoorIsOpen);
            Assert.False(bus.BackDoorIsOpen);
            // The back door opens only in the back-door zone, again after 10 updates.
            bus.InTheBackDoorZone = true;
            Run(bus, 10);
            Assert.True(bus.BackDoorIsOpen);

            // Moving shuts both doors at once, and FrontDoorTick stays at 0 while the bus moves.
            bus.Status = Bus.STATUS_MOVING_FORWARD;
            Run(bus, 1);
            Assert.False(bus.FrontDoorIsOpen);
            Assert.False(bus.BackDoorIsOpen);
            Run(bus, 9);
            Assert.Equal(0, GameFixture.Get<int>(bus, "FrontDoorTick"));

            // Unloading opens only the front door, even with InTheBackDoorZone still true.
            bus.Status = Bus.STATUS_UNLOADING;
            Run(bus, 10);
            Assert.True(bus.FrontDoorIsOpen);
            Assert.False(bus.BackDoorIsOpen);
        }

        [Fact]
        public void ClimbsToTheCurbAndComesBackDown()
        {
            // The climb takes 30 updates, 2 each, from 280 up to 220. The bus then changes to
            // pulling up to the door and stays at 220.
            Bus bus = NewBus(Bus.STATUS_MOVING_UP);
            Run(bus, 29);
            Assert.Equal(Bus.STATUS_MOVING_UP, bus.Status);
            Run(bus, 1);
            Assert.Equal(220, bus.Y);
            Assert.Equal(Bus.STATUS_PULLING_UP_TO_DOOR, bus.Status);
            Run(bus, 5);
            Assert.Equal(220, bus.Y);
            // Moving down covers the same 60 in 30 updates and ends at a stop.
            bus.Status = Bus.STATUS_MOVING_DOWN;
            Run(bus, 30);
            Assert.Equal(280, bus.Y);
            Assert.Equal(Bus.STATUS_STOPPED, bus.Status);
        }

        [Fact]
        public void TiresTurnAndWrapWithinNinety()
        {
            // Rotation starts at 0 and stays within 90. Forward adds 10, so nine updates give 90
            // and the tenth gives 100 − 90 = 10. Backward takes 2, so six updates give 10 − 12,
            // which wraps to 88. Pulling up adds 2, so 88 + 4 wraps to 2.
            Bus bus = NewBus(Bus.STATUS_MOVING_FORWARD);
            Run(bus, 9);
            Assert.Equal(90, GameFixture.Get<int>(bus, "TireRotation"));
            Run(bus, 1);
            Assert.Equal(10, GameFixture.Get<int>(bus, "TireRotation"));
            bus.Status = Bus.STATUS_MOVING_BACKWARD;
            Run(bus, 6);
            Assert.Equal(88, GameFixture.Get<int>(bus, "TireRotation"));
            bus.Status = Bus.STATUS_PULLING_UP_TO_DOOR;
            Run(bus, 2);
            Assert.Equal(2, GameFixture.Get<int>(bus, "TireRotation"));
        }
    }

    [Collection("Game")]
    public class GirlRules
    {
        private readonly GameFixture F;

        public GirlRules(GameFixture fixture)
        {
            F = fixture;
        }

        private Girl NewGirl(int direction, int status = Girl.STATUS_WALKING)
        {
            // X 5000 keeps the girl away from both ends of the 10000 loop. Only ScreenX decides
            // boarding here.
            Girl girl = new Girl(F.Game) { Direction = direction, GirlPattern = 1, X = 5000 };
            girl.Initialize(0);
            girl.Status = status;
            return girl;
        }

        private static void Run(Girl girl, int busStatus = Bus.STATUS_STOPPED, bool doorOpen = true, bool busFull = false, bool space = false)
        {
            KeyboardState keys = space ? new KeyboardState(Keys.Space) : new KeyboardState();
            // Every call passes the bus state straight in, so the girl's rule can be tried with no
            // bus at all.
            girl.Update(new GameTime(), keys, busStatus, doorOpen, busFull, false);
        }

        [Fact]
        public void BoardsOnlyAtTheOpenDoorOfAStoppedBusWithRoom()
        {
            // The door window is ScreenX 552 to 556 inclusive; 551 and 557 walk past.
            foreach (int screenX in new[] { 551, 552, 556, 557 })
            {
                Girl girl = NewGirl(2);
                girl.ScreenX = screenX;
                Run(girl);
                Assert.Equal(screenX == 551 || screenX == 557 ? Girl.STATUS_WALKING : Girl.STATUS_GOING_UP, girl.Status);
            }
            // Inside the window, a shut door, a bus that is moving, or a full bus each keeps her
            // walking.
            Girl other = NewGirl(2);
            other.ScreenX = 554;
            Run(other, doorOpen: false);
            Run(other, busStatus: Bus.STATUS_MOVING_BACKWARD);
            Run(other, busFull: true);
            Assert.Equal(Girl.STATUS_WALKING, other.Status);
        }

        [Fact]
        public void SpaceTurnsTheTargetBackOnANewPressOnly()
        {
            Girl held = NewGirl(1, Girl.STATUS_GOING_UP);
            held.Y = 341;
            held.IAmTarget = true;
            Run(held, space: true);
            Assert.Equal(Girl.STATUS_GOING_DOWN, held.Status);
            // Space held from the previous update is not a new press, so she keeps climbing.
            held.Status = Girl.STATUS_GOING_UP;
            Run(held, space: true);
            Assert.Equal(Girl.STATUS_GOING_UP, held.Status);

            // Space has no effect on a girl who is not the target.
            Girl notTarget = NewGirl(1, Girl.STATUS_GOING_UP);
            Run(notTarget, space: true);
            Assert.Equal(Girl.STATUS_GOING_UP, notTarget.Status);

            // A press on her last step still turns her back.
            Girl lastStep = NewGirl(2, Girl.STATUS_GOING_UP);
            // This is a fresh girl, so Space counts as a new press for her even though the first
            // girl saw it held. The turn-back also raises ShowFinger.
            lastStep.Y = 312;
            lastStep.IAmTarget = true;
            Run(lastStep, space: true);
            Assert.Equal(Girl.STATUS_GOING_DOWN, lastStep.Status);
            Assert.True(lastStep.ShowFinger);
        }

        [Fact]
        public void WalksRoundTheLoop()
        {
            Girl left = NewGirl(1);
            left.X = 1;
            // Direction 1 walks down 1 per update, and 1 − 1 wraps to 10000. Direction 2 walks up,
            // and 9999 + 1 wraps to 0.
            Run(left);
            Assert.Equal(10000, left.X);
            Run(left);
            Assert.Equal(9999, left.X);
            Girl right = NewGirl(2);
            right.X = 9999;
            Run(right);
            Assert.Equal(0, right.X);
        }
    }

    [Collection("Game")]
    public class CloudRules
    {
        private readonly GameFixture F;

        public CloudRules(GameFixture fixture)
        {
            F = fixture;
        }

        private Cloud NewCloud(int direction, int speed, int x)
        {
            // Random(1) gives the same drop positions on every run. Speed 0 keeps X fixed.
            Cloud cloud = new Cloud(F.Game) { Pattern = 1, Direction = direction, Speed = speed, X = x, Y = 50, MyRando = new System.Random(1) };
            cloud.Initialize();
            return cloud;
        }

        private static void Run(Cloud cloud, int updates)
        {
            for (int i = 0; i < updates; i++) cloud.Update(new GameTime());
        }

        [Fact]
        public void SinksIntoPlaceOneStepEvery23Updates()
        {
            Cloud cloud = NewCloud(1, 0, 5000);
            // CloudDrop starts at −100 and rises 1 every 23rd update. The 23 × 120 further updates
            // are more than the 99 steps left, and it stops at 0.
            Run(cloud, 22);
            Assert.Equal(-100, GameFixture.Get<int>(cloud, "CloudDrop"));
            Run(cloud, 1);
            Assert.Equal(-99, GameFixture.Get<int>(cloud, "CloudDrop"));
            Run(cloud, 23 * 120);
            Assert.Equal(0, GameFixture.Get<int>(cloud, "CloudDrop"));
            Assert.Equal(5000, cloud.X);
        }

        [Fact]
        public void DriftsAPixelEverySpeedUpdatesAndWraps()
        {
            // Speed is the number of updates per pixel: from 2, three updates reach 1 and three
            // more reach 0, which wraps to 10000. Direction 2 with speed 1 wraps 9999 to 0.
            Cloud left = NewCloud(1, 3, 2);
            Run(left, 3);
            Assert.Equal(1, left.X);
            Run(left, 3);
            Assert.Equal(10000, left.X);
            Cloud right = NewCloud(2, 1, 9999);
            Run(right, 1);
            Assert.Equal(0, right.X);
        }

        [Fact]
        public void DropsFallAndComeRound()
        {
            Cloud cloud = NewCloud(1, 0, 5000);
            // Only a cloud whose turn it is adds drops, one per 23 updates.
            cloud.MyTurnToCreateRain = true;
            Run(cloud, 23);
            Assert.Equal(1, cloud.GetRainDrops());
            // The array is the cloud's own, so writing to it moves the drop inside the cloud.
            int[] dropsY = GameFixture.Get<int[]>(cloud, "RainDropsY");
            Assert.InRange(dropsY[0], -470, -171);
            // A drop at 480 is sent back up to −290 on the next update.
            dropsY[0] = 480;
            Run(cloud, 1);
            Assert.Equal(-290, dropsY[0]);
            Run(cloud, 22);
            Assert.Equal(2, cloud.GetRainDrops());
            // The drop arrays hold 100: a cloud left raining stops adding there.
            Run(cloud, 23 * 100);
            Assert.Equal(100, cloud.GetRainDrops());
        }
    }

    [Collection("Game")]
    public class DingerRules
    {
        private readonly GameFixture F;

        public DingerRules(GameFixture fixture)
        {
            F = fixture;
        }

        [Fact]
        public void SpaceTargetsTheHighestClimberFirstInListOnATie()
        {
            F.StartLevel(1);
            // The Ys are 340, 330 and 330. The smallest Y is the highest climber, and of the two
            // at 330 the first in the list is the one turned down.
            Girl[] climbers = F.Girls.Where(g => g.Direction == 2).Take(3).ToArray();
            F.Keep(climbers);
            int[] ys = { 340, 330, 330 };
            for (int i = 0; i < 3; i++)
            {
                climbers[i].Status = Girl.STATUS_GOING_UP;
                climbers[i].Y = ys[i];
            }
            F.Step(1, Keys.Space);
            Assert.Equal(new[] { Girl.STATUS_GOING_UP, Girl.STATUS_GOING_DOWN, Girl.STATUS_GOING_UP }, climbers.Select(g => g.Status));
        }

        [Fact]
        public void WalkersWaitBehindAWalkerThatMoves()
        {
            F.StartLevel(1);
            Girl[] left = F.Girls.Where(g => g.Direction == 1).Take(5).ToArray();
            Girl[] right = F.Girls.Where(g => g.Direction == 2).Take(2).ToArray();
            // Only these seven walkers are left in F.Girls. Direction 1 walks toward smaller X,
            // and direction 2 toward larger X.
            F.Girls.Clear();
            F.Girls.AddRange(left.Concat(right));
            int[] startX = { 1000, 1020, 1045, 2980, 3000, 2000, 2010 };
            for (int i = 0; i < 7; i++) F.Girls[i].X = startX[i];
            // Rained on, she walks on even with a walker just ahead.
            left[4].GotRainedOn = true;

            F.Step(1);
            // The one at 1045 walks on: the one ahead of her waits, so it blocks nobody.
            Assert.Equal(new[] { 999, 1020, 1044, 2979, 2999 }, left.Select(g => g.X));
            // The right-walker at 2000 waits behind the one at 2010, which moves on.
            Assert.Equal(new[] { 2000, 2011 }, right.Select(g => g.X));
        }

        [Fact]
        public void BonusNeedsOnlyWantedRidersNumberingTheTargetOrTwenty()
        {
            F.StartLevel(1);
            // The puts add up: the second pass seats the first ten, including the nine already
            // seated. Nine wanted riders do not earn the bonus, but ten, all of level 1's wanted
            // girls, do.
            foreach (int wanted in new[] { 9, 10 })
            {
                F.Set("BonusEarned", false);
                foreach (Girl g in F.Girls.Take(wanted)) GameFixture.PutAboard(g);
                F.Call("CheckForBonus");
                Assert.Equal(wanted == 10, F.Get<bool>("BonusEarned"));
            }
            F.Set("BonusEarned", false);
            // One unwanted rider among the ten wanted riders loses the bonus.
            GameFixture.PutAboard(F.Girls.Last());
            F.Call("CheckForBonus");
            Assert.False(F.Get<bool>("BonusEarned"));

            // Level 2 has 25 wanted girls, more than the twenty the bus holds, so twenty wanted
            // riders are enough.
            F.StartLevel(2);
            foreach (Girl g in F.Girls.Take(20)) GameFixture.PutAboard(g);
            F.Call("CheckForBonus");
            Assert.True(F.Get<bool>("BonusEarned"));
        }

        [Fact]
        public void UpOpensTheDoorsOnlyInADropZoneWithRiders()
        {
            F.StartLevel(1);
            // Up does nothing without riders, even at 3300, which is a drop zone.
            F.Set("ScreenX", 3300);
            F.Step(1, Keys.Up);
            Assert.Equal((int)Status.NotMoving, F.Bus.Status);
            GameFixture.PutAboard(F.Girls[0]);
            // With a rider aboard, 3219 is outside a drop zone and 8450 is inside one.
            F.Set("ScreenX", 3219);
            F.Step(1, Keys.Up);
            Assert.Equal((int)Status.NotMoving, F.Bus.Status);
            F.Set("ScreenX", 8450);
            F.Step(1, Keys.Up);
            Assert.Equal((int)Status.MovingUp, F.Bus.Status);
        }

        [Fact]
        public void SecondStopSnapsTo8640AndLetsRidersOffThere()
        {
            F.StartLevel(1);
            Girl rider = F.Girls[0];
            F.Keep(rider, F.Girls[1]);
            GameFixture.PutAboard(rider);
            F.Set("ScreenX", 8290);
            // At 6 per update the first 58 updates reach 8290 + 348 = 8638. The next update sets
            // ScreenX to 8640 rather than 8644 and starts the unloading.
            F.Step(1, Keys.Up);
            F.Step(57);
            Assert.Equal(8638, F.Get<int>("ScreenX"));
            F.Step(1);
            Assert.Equal(8640, F.Get<int>("ScreenX"));
            Assert.Equal(Girl.STATUS_DEPARTINGA, rider.Status);
            // At this stop the rider starts off at 9192 and is home at 9320 within 60 updates.
            Assert.Equal(9192, rider.X);
            F.Step(60);
            Assert.Equal(Girl.STATUS_HOME, rider.Status);
            Assert.Equal(9320, rider.X);
        }
    }
}
