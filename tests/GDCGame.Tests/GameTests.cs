using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Xunit;

// MonoGame runs one Game at a time and the game keeps its state in statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GDCGame.Tests
{
    /// <summary>
    /// Game1 as Program runs it, with hooks: Step runs once a frame after Draw, while the back buffer
    /// still holds that frame, and ends the run by returning true; EachUpdate runs after every Update.
    /// </summary>
    class TestGame : Game1
    {
        public int Updates;
        public Func<TestGame, bool> Step = g => false;
        public Action<TestGame> EachUpdate = g => { };

        public FallObjects Blocks => Components.OfType<FallObjects>().Single();

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            Updates++;
            EachUpdate(this);
        }

        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            // 900 updates (15 s) bound every run.
            if (Step(this) || Updates > 900)
                Exit();
        }

        public Color[] Screen()
        {
            var pixels = new Color[640 * 480];
            GraphicsDevice.GetBackBufferData(pixels);
            return pixels;
        }
    }

    public class GameTests
    {
        const int LaneFive = 5 * 64 + 32;

        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_PushEvent(byte[] sdlEvent);

        static TestGame Play(Func<TestGame, bool> step, Action<TestGame>? eachUpdate = null)
        {
            var game = new TestGame { Step = step, EachUpdate = eachUpdate ?? (g => { }) };
            try
            {
                game.Run();
            }
            finally
            {
                // Each run ends as the program's would: the song stops, and MonoGame forgets the GL
                // contexts of the closed window, which it would otherwise delete in the next game.
                MediaPlayer.Stop();
                game.Dispose();
                ((List<IntPtr>)typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!).Clear();
            }
            return game;
        }

        /// <summary>Pushes an SDL event; a key's SDL keycode is its ASCII code.</summary>
        static void Push(int type, char key = '\0')
        {
            var sdlEvent = new byte[56];
            BitConverter.GetBytes(type).CopyTo(sdlEvent, 0);
            BitConverter.GetBytes((int)key).CopyTo(sdlEvent, 20);
            Assert.Equal(1, SDL_PushEvent(sdlEvent));
        }

        static void KeyDown(char key) => Push(0x300, key);
        static void KeyUp(char key) => Push(0x301, key);

        static FieldInfo Field(Type type, string name) =>
            type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)!;

        static List<Vector2> Positions(TestGame g) => (List<Vector2>)Field(typeof(FallObjects), "positions").GetValue(g.Blocks)!;
        static List<Vector2> Velocities(TestGame g) => (List<Vector2>)Field(typeof(FallObjects), "velocities").GetValue(g.Blocks)!;

        /// <summary>Replaces the falling blocks with the given ones, each (position, speed).</summary>
        static void SetBlocks(TestGame g, params (float X, float Y, float Speed)[] blocks)
        {
            Field(typeof(FallObjects), "positions").SetValue(g.Blocks, blocks.Select(b => new Vector2(b.X, b.Y)).ToList());
            Field(typeof(FallObjects), "velocities").SetValue(g.Blocks, blocks.Select(b => new Vector2(0, b.Speed)).ToList());
        }

        [Fact]
        public void StartsWithItsContentIn640x480()
        {
            Color[]? screen = null;
            Play(g =>
            {
                Assert.Equal(640, g.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.Equal(480, g.GraphicsDevice.PresentationParameters.BackBufferHeight);
                return (screen = g.Screen()) != null;
            });
            // The player, the blank texture tinted white, stands in lane 5 at the bottom.
            Assert.Equal(Color.White, screen![460 * 640 + LaneFive]);
        }

        [Fact]
        public void SongPlaysOnALoopAndIsNotRestartedWithTheRound()
        {
            var positions = new List<TimeSpan>();
            int restarted = 0;
            Play(g =>
            {
                if (positions.Count == 0)
                {
                    Assert.Equal(MediaState.Playing, MediaPlayer.State);
                    Assert.True(MediaPlayer.IsRepeating);
                    Assert.Equal("Courtesy", MediaPlayer.Queue.ActiveSong.Name);
                    FallObjects.isGameOver = true;
                }
                positions.Add(MediaPlayer.PlayPosition);
                if (!FallObjects.isGameOver)
                    restarted++;
                return restarted == 5;
            });
            // The ten-second song does not come round in this time, so its position only grows.
            Assert.Equal(positions.OrderBy(p => p), positions);
        }

        [Fact]
        public void PlayfieldShowsTenLabelledLanesOnAClearColourWithoutGreen()
        {
            Color[]? screen = null;
            Play(g =>
            {
                if (g.Blocks.Visible)
                {
                    g.Blocks.Visible = false;
                    g.Components.OfType<Player>().Single().Visible = false;
                    return false;
                }
                return (screen = g.Screen()) != null;
            });
            var labelled = new bool[10];
            for (int y = 0; y < 480; y++)
                for (int x = 0; x < 640; x++)
                {
                    var pixel = screen![y * 640 + x];
                    if (x >= 62 && x <= 577 && (x + 2) % 64 < 4)
                        Assert.Equal(Color.White, pixel);
                    else if (y < 455)
                        Assert.Equal(0, pixel.G);
                    else if (pixel.G > 200)
                        labelled[x / 64] = true;
                }
            Assert.All(labelled, Assert.True);
        }

        [Fact]
        public void EachNumberKeyMovesThePlayerToItsLane()
        {
            const string keys = "1234567890";
            int lane = 0;
            Play(g =>
            {
                if (lane == 0 && Player.Position.X == LaneFive)
                {
                    // Blocks stand still so that no hit restarts the round meanwhile.
                    g.Blocks.Enabled = false;
                    KeyDown(keys[0]);
                }
                else if (Player.Position.X == lane * 64 + 32)
                {
                    KeyUp(keys[lane]);
                    if (++lane == keys.Length)
                        return true;
                    KeyDown(keys[lane]);
                }
                return false;
            });
            Assert.Equal(keys.Length, lane);
            Assert.Equal(448, Player.Position.Y);
        }

        [Fact]
        public void FirstHeldKeyInOrderOneToNineThenZeroWinsAndOtherKeysDoNothing()
        {
            var seen = new List<float>();
            int frame = 0;
            Play(g =>
            {
                // Each action waits ten frames for the keys to take effect.
                switch (frame++)
                {
                    case 0: g.Blocks.Enabled = false; KeyDown('9'); KeyDown('2'); break;
                    case 10: seen.Add(Player.Position.X); KeyUp('2'); break;
                    case 20: seen.Add(Player.Position.X); KeyDown('0'); break;
                    case 30: seen.Add(Player.Position.X); KeyUp('9'); KeyUp('0'); KeyDown('a'); break;
                    case 40: seen.Add(Player.Position.X); return true;
                }
                return false;
            });
            Assert.Equal(new float[] { 96, 544, 544, 544 }, seen);
        }

        [Fact]
        public void BlocksFallStraightDownColouredBySpeedReturnToARandomLaneAndMultiply()
        {
            var before = new List<(Vector2 Position, Vector2 Velocity)>();
            var lanes = new HashSet<float>();
            Play(g =>
            {
                // The player steps off the field so that no block hits it.
                Field(typeof(Player), "position").SetValue(null, new Vector2(-1000, 448));
                // The last block is drawn on top: its centre shows its colour, green when slow, red when fast.
                var centre = Positions(g).Last();
                var speed = Velocities(g).Last().Y / 2000f;
                var pixel = g.Screen()[Math.Min((int)centre.Y, 479) * 640 + (int)centre.X];
                int red = (int)(255 * Math.Min(speed, 1)), green = (int)(255 * Math.Max(1 - speed, 0));
                Assert.InRange(pixel.R, red - 1, red + 1);
                Assert.InRange(pixel.G, green - 1, green + 1);
                Assert.Equal(0, pixel.B);
                return g.Updates > 250;
            }, g =>
            {
                Assert.False(FallObjects.isGameOver);
                var positions = Positions(g);
                var velocities = Velocities(g);
                // One block joins every two seconds (120 updates); away from the moment of joining:
                if (g.Updates % 120 > 5 && g.Updates % 120 < 115)
                    Assert.Equal(1 + g.Updates / 120, positions.Count);
                for (int i = 0; i < before.Count; i++)
                {
                    var expected = before[i].Position + (float)g.TargetElapsedTime.TotalSeconds * before[i].Velocity;
                    if (expected.Y > 480)
                    {
                        Assert.Equal(20, positions[i].Y);
                        Assert.Equal(32, positions[i].X % 64);
                        lanes.Add(positions[i].X);
                    }
                    else
                    {
                        Assert.Equal(before[i].Position.X, positions[i].X);
                        Assert.Equal(expected.Y, positions[i].Y, 3);
                        Assert.Equal(before[i].Velocity, velocities[i]);
                    }
                }
                Assert.All(velocities, v => { Assert.Equal(0, v.X); Assert.InRange(v.Y, 400, 2400); });
                before = positions.Zip(velocities).ToList();
            });
            Assert.True(lanes.Count > 1);
        }

        [Fact]
        public void BlockReachingThePlayerEndsTheRoundWhichRestartsAfterASecond()
        {
            int lost = 0, restarted = 0;
            bool placed = false;
            Color[]? screen = null;
            SpriteBatch? batch = null;
            Play(g =>
            {
                batch ??= g.SpriteBatch;
                if (!placed)
                    SetBlocks(g, (LaneFive, 300, 600));
                placed = true;
                if (FallObjects.isGameOver && screen == null)
                    screen = g.Screen();
                return restarted > 0;
            }, g =>
            {
                if (FallObjects.isGameOver && lost == 0)
                    lost = g.Updates;
                if (!FallObjects.isGameOver && lost > 0 && restarted == 0)
                {
                    restarted = g.Updates;
                    Assert.Single(Positions(g));
                    Assert.Equal(new Vector2(LaneFive, 448), Player.Position);
                    // The restart makes a new SpriteBatch and releases the lost round's.
                    Assert.True(batch!.IsDisposed);
                }
            });
            Assert.InRange(restarted - lost, 60, 61);
            // A black screen with the white text centred.
            var lit = Enumerable.Range(0, screen!.Length).Where(i => screen[i] != Color.Black).ToList();
            Assert.Contains(lit, i => screen[i] == Color.White);
            Assert.InRange((lit.Min(i => i % 640) + lit.Max(i => i % 640)) / 2, 314, 326);
            Assert.InRange((lit.Min() / 640 + lit.Max() / 640) / 2, 234, 246);
        }

        [Fact]
        public void OnlyABlockInThePlayersLaneBelowItsTopEdgeHits()
        {
            var hits = new List<bool>();
            int frame = 0;
            Play(g =>
            {
                switch (frame++)
                {
                    // Blocks in the lanes beside the player's, level with it, and one in its lane
                    // whose bottom edge is level with the player's top edge (y 416), all at rest.
                    case 0: SetBlocks(g, (LaneFive - 64, 448, 0), (LaneFive + 64, 448, 0), (LaneFive, 384, 0)); break;
                    case 10: hits.Add(FallObjects.isGameOver); SetBlocks(g, (LaneFive, 385, 0)); break;
                    case 20: hits.Add(FallObjects.isGameOver); return true;
                }
                return false;
            });
            Assert.Equal(new[] { false, true }, hits);
        }

        [Fact]
        public void ClosingTheWindowEndsTheGame()
        {
            var game = Play(g =>
            {
                Push(0x100); // SDL_QUIT, sent when the window is closed
                return false;
            });
            Assert.InRange(game.Updates, 1, 60);
        }
    }
}
