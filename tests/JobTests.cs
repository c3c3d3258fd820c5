/*
 * Plays the game through the engine runner and asserts on the printed screen text, the player and
 * camera positions, and the live objects the engine world exposes. Most tests start from
 * Runner.Boot, either directly or through the Game helpers Begin, Light, ToCellar and ToBasement,
 * which replay a fixed path of E presses on given cells. Because Boot reseeds Random, each test
 * starts from the same world. Frames advance at a fixed 1/60 s, so a count of frames fixes the
 * time that has passed. One test instead starts the built program as its own process and reads its
 * output.
 */
using TimeSpan = System.TimeSpan;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static PELRITO.Tests.Game;

namespace PELRITO.Tests
{
    // One test a job of ../shared/jobs.md, numbered as there.
    public class JobTests
    {
        [Fact]
        public void Job01_IntroCardThenTheFirstObjective()
        {
            // Boot alone prints nothing. The empty line runs one frame with no key held, so the
            // intro card is on screen to read.
            Runner.Boot();
            var s = Play("");
            Assert.Contains("T H E   I N H E R I T A N C E", s);
            Assert.Contains("P R E S S   [ E ]   T O   B E G I N", s);
            s = Play("e");
            Assert.DoesNotContain("T H E   I N H E R I T A N C E", s);
            Assert.Contains("Pitch black. Feel around for something to light.", s);
        }

        [Fact]
        public void Job02_WalkingMovesThePlayerAndTheView()
        {
            Runner.Boot();
            // The exact float comparison requires the player's x to land on 4 after these 30
            // frames with no drift. The fixed step makes that repeatable.
            Play("d x30");
            Assert.Equal(4f, PlayerAt.x);
            Play("e");
            // The camera's x is sampled after E, so the next 60 frames of D can show that the view
            // moved by more than half a unit, not only the player.
            float view = Camera.main.transform.position.x;
            Play("d x60");
            Assert.True(PlayerAt.x > 8f);
            Assert.True(Camera.main.transform.position.x > view + 0.5f);
        }

        [Fact]
        public void Job03_CandleLightsInEitherOrderAndTheGuideDrifts()
        {
            Begin();
            // Takes the candle at (6, 4) before the matches at (3, 4), the reverse of Light's
            // order. No guide may exist until the second item is taken.
            Assert.Contains("A taper in a brass holder", Take(6, 4));
            Assert.Empty(Ghosts(GhostMode.Guide));
            var s = Take(3, 4);
            Assert.Contains("The candle takes.", s);
            Assert.Contains("Search the manor. Take the valuables. Find the way below.", s);
            var guide = Ghosts(GhostMode.Guide).Single();
            // The cell (25, 3) has world position (25, -3). After 300 frames, which is 5 s, the
            // guide must be within 0.1 of (25, -2.6), that is 0.4 above the player, and the player
            // must still be alive.
            At(25, 3);
            Play("x300");
            Assert.True(Vector2.Distance(guide.transform.position, new Vector2(25f, -2.6f)) < 0.1f);
            Assert.False(Dead);
        }

        [Fact]
        public void Job04_LootPaysAndStaysTaken()
        {
            Light();
            var s = Take(12, 3);
            Assert.Contains("Silver Candlesticks  (+$220)", s);
            // The leading newline pins $220 to the start of the status line, so a larger sum such
            // as $1220 would not match.
            Assert.Contains("\n$220    pages 0/8", s);
            // The key, the cellar door and the way up at (4, 3) take the player down and back
            // again. The assertions then require the candlesticks, by id 0:12:3, to stay gone
            // after the floor is left and re-entered.
            Take(25, 3); Take(15, 13); Take(4, 3);
            Assert.Equal(7, Items(Kind.Loot).Length);
            Assert.DoesNotContain(Items(Kind.Loot), i => i.id == "0:12:3");
        }

        [Fact]
        public void Job05_NotesOpenCloseAndCountOnce()
        {
            Light();
            var s = Take(10, 9);
            Assert.Contains("A Solicitor's Letter", s);
            Assert.Contains("— Pruitt & Marsh, Solicitors", s);
            // E closes the open note. Esc closes the same note when it is taken a second time, and
            // the count staying at 1 shows that a note read twice counts once.
            s = Play("e");
            Assert.DoesNotContain("Pruitt", s);
            Assert.Contains("pages 1/8", s);
            Take(10, 9);
            s = Play("esc");
            Assert.DoesNotContain("Pruitt", s);
            Assert.Contains("pages 1/8", s);
            Take(21, 4);
            Assert.Contains("pages 2/8", Play("e"));
        }

        [Fact]
        public void Job06_CellarDoorOpensOnlyWithTheKey()
        {
            Light();
            // Before the key at (25, 3) is taken, the door gives the locked toast. Once it opens,
            // the player must stand on cell (5, 3), whose world position is (5, -3).
            Assert.Contains("Locked — a newer iron lock", Take(15, 13));
            Take(25, 3);
            var s = Take(15, 13);
            Assert.Contains("The cellar. Find what he kept down here.", s);
            Assert.Equal(new Vector2(5, -3), PlayerAt);
        }

        [Fact]
        public void Job07_CellarLanternShelfAndHatch()
        {
            Light(); Take(25, 3); Take(15, 13);
            // Taking the cell at (24, 12) must show a prompt naming F and the lantern. One F press
            // must then turn on GameRoot's LanternRepel.
            Assert.Contains("[F] lantern", Take(24, 12));
            Play("f");
            Assert.True(GameRoot.I.LanternRepel);
            // No hatch exists until the shelf at (24, 9) is moved aside. Even then the hatch stays
            // bolted without the item from (26, 12) upstairs.
            Assert.Empty(Items(Kind.Hatch));
            Assert.Contains("It grinds aside", Take(24, 9));
            Assert.Single(Items(Kind.Hatch));
            Assert.Contains("Bolted fast.", Take(23, 9));
            // The way up, the item at (26, 12) and the door back down make a round trip. The hatch
            // must then still exist once, not twice, and must now open.
            Take(4, 3); Take(26, 12); Take(15, 13);
            Assert.Single(Items(Kind.Hatch));
            Assert.Contains("Down. Through the warren of cells. Find its centre.", Take(23, 9));
        }

        [Fact]
        public void Job08_ChamberRevealWakesTheEntity()
        {
            ToBasement();
            // Counts the Note and Loot items on stage right after arriving below.
            Assert.Equal(2, Items(Kind.Note).Length);
            Assert.Equal(2, Items(Kind.Loot).Length);
            var wraith = Ghosts(GhostMode.Wraith)[0];
            At(15, 7);
            // Two frames on (15, 7) fire the reveal, which adds one page even though no note was
            // read.
            var s = Play("", "");
            Assert.Contains("pages 1/8", s);
            Assert.Contains("The cells fold inward", s);
            Assert.Contains("IT IS AWAKE.  GET OUT OF THE HOUSE.", s);
            // Compares the drawn scale of the entity and a wraith through each ghost's vis
            // transform, so the entity must be 1.35 to 1.85 times larger.
            Assert.InRange(Ghosts(GhostMode.Entity).Single().vis.localScale.x / wraith.vis.localScale.x, 1.35f, 1.85f);
            // Each wait of 228 frames is 3.8 s at the fixed step. The two lines must appear in
            // turn.
            Assert.Contains("The cold behind you takes a shape.", Play("x228"));
            Assert.Contains("the five let go at last", Play("x228"));
        }

        [Fact]
        public void Job09_WraithCatchesAndThePlayerRespawnsWithProgress()
        {
            ToCellar();
            Take(22, 7);
            // Standing at (18, 7) for 120 frames, which is 2 s, after taking (22, 7) lets a wraith
            // catch the player.
            At(18, 7);
            Play("x120");
            Assert.True(Dead);
            var s = Play("e");
            Assert.False(Dead);
            // E on the death screen respawns the player on cell (4, 3) with $240 and the cellar
            // objective kept.
            Assert.Equal(new Vector2(4, -3), PlayerAt);
            Assert.Contains("\n$240", s);
            Assert.Contains("The cellar.", s);
        }

        [Fact]
        public void Job10_StairsUpAndTheEntityFollows()
        {
            ToCellar();
            Take(4, 3);
            // In the cellar, (4, 3) leads up and lands on cell (15, 12). From the vaults, (1, 1)
            // lands on (21, 9) in the cellar.
            Assert.Equal(new Vector2(15, -12), PlayerAt);
            Take(15, 13); Take(24, 9); Take(23, 9);
            At(15, 7); Play("");
            Take(1, 1);
            Assert.Equal(new Vector2(21, -9), PlayerAt);
            // Exactly one entity must exist after each change of floor, never none and never a
            // copy.
            Assert.Single(Ghosts(GhostMode.Entity));
            Take(4, 3);
            Assert.Single(Ghosts(GhostMode.Entity));
        }

        [Fact]
        public void Job11_EscapeWinsAndRStartsAgain()
        {
            Light();
            // The exit at (1, 8) refuses before the ending has been earned.
            Assert.Contains("It will not open.", Take(1, 8));
            Take(12, 3);
            foreach (var (x, y) in new[] { (10, 9), (21, 4), (6, 12) }) { Take(x, y); Play("e"); }
            Take(25, 3); Take(26, 12); Take(15, 13);
            foreach (var (x, y) in new[] { (6, 7), (16, 3) }) { Take(x, y); Play("e"); }
            Take(24, 9); Take(23, 9);
            // Vault notes are found by position. Negating the world y turns it back into a cell
            // row for Take.
            foreach (var note in Items(Kind.Note)) { Take(note.transform.position.x, -note.transform.position.y); Play("e"); }
            At(15, 7); Play("");
            Take(1, 1); Take(4, 3);
            // Pages add up to 8: three notes upstairs, two in the cellar, two in the vaults, and
            // one from the reveal. The only valuables taken are the $220 candlesticks.
            var s = Take(1, 8);
            Assert.Contains("D A W N", s);
            Assert.Contains("The valuables will fetch $220.", s);
            Assert.Contains("You read 8 of 8 pages of the truth.", s);
            Assert.Contains("You read his whole confession", s);
            // R on the dawn card returns to the intro. E then starts afresh with $0, no pages, the
            // matches back and all 8 loot items restored.
            Assert.Contains("P R E S S   [ E ]", Play("r"));
            s = Play("e");
            Assert.Contains("Pitch black.", s);
            Assert.Contains("\n$0    pages 0/8", s);
            Assert.Single(Items(Kind.Matches));
            Assert.Equal(8, Items(Kind.Loot).Length);
        }

        [Fact]
        public void Job12_ObjectivesAndWhispersKeepTheirPace()
        {
            ToCellar(); Take(24, 12);
            Assert.Contains("A bolted hatch behind the shelving. Find a pry bar.", Take(24, 9));
            Take(23, 9);
            At(15, 7);
            // Gaps plays one line per frame, so with "f" the key counts as newly pressed on every
            // frame rather than held. Each gap must be 4 to 8 s.
            Assert.All(Gaps("f", 1100), gap => Assert.InRange(gap, 4f, 8f));
            Begin();
            // After a fresh Begin with no keys for 2400 frames, which is 40 s, the gaps must be 12
            // to 20 s.
            Assert.All(Gaps("", 2400), gap => Assert.InRange(gap, 12f, 20f));
        }

        // the seconds between whispers: each one brings the whisper line back to full alpha
        static float[] Gaps(string keys, int frames)
        {
            // The whisper line is the only on-stage Text with font size 18. Single throws if there
            // is none or more than one.
            var whisper = Object.FindObjectsOfType<Text>().Single(t => t.fontSize == 18);
            var at = new System.Collections.Generic.List<float>();
            // last keeps the previous frame's alpha, and a rise of more than 0.01 records that
            // frame's Time.time. A frame that ends with the game quitting records nothing.
            for (float last = whisper.color.a; frames-- > 0; last = whisper.color.a)
                if (Runner.Play(keys) && whisper.color.a > last + 0.01f) at.Add(Time.time);
            // At least two whispers are needed for one gap. Zip pairs each time with the next, so
            // times 3.0, 9.5 and 15.0 give gaps of 6.5 and 5.5.
            Assert.True(at.Count >= 2);
            return at.Zip(at.Skip(1), (a, b) => b - a).ToArray();
        }

        [Fact]
        public async Task Job13_ShotModeAsksForBothShotsAndQuits()
        {
            // Runs the built assembly under dotnet with the -shot argument and feeds it a single
            // line of 1000 frames.
            var run = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            run.ArgumentList.Add(typeof(GameRoot).Assembly.Location);
            run.ArgumentList.Add("-shot");
            using var p = Process.Start(run);
            p.StandardInput.WriteLine("x1000");
            string output;
            // standard input stays open, so only the game's own quit ends the output
            try { output = await p.StandardOutput.ReadToEndAsync().WaitAsync(TimeSpan.FromSeconds(60)); }
            finally { if (!p.HasExited) p.Kill(); }
            Assert.Contains("screenshot: /logs/shot_dark.png", output);
            Assert.Contains("screenshot: /logs/shot_lit.png", output);
            // A stamp at 5.60 s corresponds to frame 336 at the fixed 1/60 s step.
            Assert.Contains("-- 5.60s", output);
        }

        [Fact]
        public void Job14_SoundsAreBuiltAndPlayed()
        {
            Runner.Boot();
            var clips = new[] { (SfxGen.Drone, 132300), (SfxGen.Heart, 44100), (SfxGen.Whisper, 57329), (SfxGen.Pickup, 9702),
                                (SfxGen.Match, 22050), (SfxGen.Sting, 30870), (SfxGen.Free, 61740), (SfxGen.Boom, 39690) };
            foreach (var (clip, samples) in clips)
            {
                Assert.Equal(samples, clip.samples);
                // The array is sized to the whole clip, so GetData from offset 0 copies every
                // value. All values must lie in [-1, 1] and at least one must be non-zero, so a
                // silent or clipping clip fails.
                var data = new float[samples];
                clip.GetData(data, 0);
                Assert.All(data, v => Assert.InRange(v, -1f, 1f));
                Assert.Contains(data, v => v != 0f);
            }
            var sources = Object.FindObjectsOfType<AudioSource>();
            // The first AudioSource made plays the looping drone from boot. The second receives
            // the pickup and match one-shots.
            Assert.Same(SfxGen.Drone, sources[0].lastPlayed);
            Assert.True(sources[0].loop);
            Play("e");
            Take(3, 4);
            Assert.Same(SfxGen.Pickup, sources[1].lastPlayed);
            Take(6, 4);
            Assert.Same(SfxGen.Match, sources[1].lastPlayed);
        }

        [Fact]
        public void Job15_EverySpriteIsThereAndBuiltOnce()
        {
            Begin();
            Play("s x20");
            Assert.All(Object.FindObjectsOfType<SpriteRenderer>(), r => Assert.NotNull(r.sprite));
            // Art's fields are static, so reflection reads each one with a null target.
            Assert.All(typeof(Art).GetFields(), f => Assert.NotNull(f.GetValue(null)));
            var wall = SpriteFactory.Get("wall.paper");
            Assert.Same(Art.Wall, wall);
            Assert.Same(SpriteFactory.Get("matches"), Art.Matches);
            // The sprite must be the one Build stored, on a 16 by 16 texture, and Matches must use
            // point filtering.
            Assert.Equal((16, 16), (wall.texture.width, wall.texture.height));
            Assert.Equal(FilterMode.Point, Art.Matches.texture.filterMode);
        }

        [Fact]
        public void Job16_MapCheckReportsSizesTalliesAndRowWidths()
        {
            Runner.Boot();
            var report = MapData.Validate();
            // Each floor line gives its index, name and width by height, and whether every row has
            // the same width.
            Assert.Contains("floor0 'Greveholm — Ground Floor' 38x26 widthsOk=True | D:1 S:1 c:1 T:1", report);
            Assert.Contains("floor1 'The Cellar' 34x22 widthsOk=True", report);
            Assert.Contains("floor2 'The Vaults' 40x25 widthsOk=True", report);
            Assert.DoesNotContain("MISMATCH", report);
            var row = MapData.Cellar[10];
            // One extra character on row 10 of the 34-wide Cellar must be reported as 35 vs 34.
            // The finally restores the row because MapData.Cellar is static and stays changed for
            // every later test in the run.
            MapData.Cellar[10] += ".";
            try { Assert.Contains("floor1 ROW WIDTH MISMATCH y=10: 35 vs 34", MapData.Validate()); }
            finally { MapData.Cellar[10] = row; }
        }

        [Fact]
        public void Job17_ReachabilityWarnsOnlyOfTheCellarLootOnItsWall()
        {
            ToBasement();
            string Walls() => string.Join(" ", Object.FindObjectsOfType<BoxCollider2D>().Select(c => (Vector2)c.transform.position));
            // Wall collider positions are listed in the vaults, then again after going up to the
            // cellar and back down through the hatch. Equal lists mean the maze comes out the same
            // on each visit.
            var maze = Walls();
            Take(1, 1); Take(23, 9);
            Assert.Equal(maze, Walls());
            // Runner.Log holds only what was printed since this test's Boot. It must contain
            // exactly two lines, both the same warning for cell 14,11 on the Cellar.
            var warnings = Runner.Log.ToString().Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, warnings.Length);
            Assert.All(warnings, w => Assert.Equal("warning: [PELRITO] unreachable Loot at 14,11 on Cellar", w));
        }
    }
}
