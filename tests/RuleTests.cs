/*
 * Plays scripted game sessions through the statically imported Game helpers and checks the
 * results: text returned by Play, the Dead flag, the player's light radius, a wraith's distance
 * from the player and the guide ghost's target. The calls in each test run in order, and each step
 * relies on the state left by the steps before it.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static PELRITO.Tests.Game;

namespace PELRITO.Tests
{
    // The rules that the jobs rest on.
    public class RuleTests
    {
        [Fact]
        public void CatchIsIgnoredUnderACardAfterTheEscapeAndJustAfterRespawn()
        {
            ToCellar();
            Take(6, 7);
            // The catch comes right after this pickup; the next Play output must show the journal
            // card, and the player must still be alive.
            GameRoot.I.OnCaught(false);
            var s = Play("");
            Assert.Contains("From the Journal — The Well", s);
            Assert.False(Dead);
            Play("e");
            GameRoot.I.OnCaught(false);
            GameRoot.I.OnCaught(true);
            // After "e", both kinds of catch must leave out the cold line.
            Assert.DoesNotContain("The cold catches up.", Play(""));
            Play("e");
            var wraith = Ghosts(GhostMode.Wraith).Single();
            wraith.transform.position = ThePlayer.transform.position;
            // With the wraith on the player, the player must survive this run and be dead after
            // the next one.
            Play("x100");
            Assert.False(Dead);
            Play("x15");
            Assert.True(Dead);
            Play("e");
            Take(24, 9); Take(23, 9);
            At(15, 7); Play("");
            Take(1, 1); Take(4, 3);
            Take(1, 8);
            GameRoot.I.OnCaught(true);
            // A catch after the last pickup still ends at the dawn text, and "esc" then returns
            // false.
            Assert.Contains("D A W N", Play(""));
            Assert.False(Runner.Play("esc"));
        }

        [Fact]
        public void HeldLanternDrivesAWraithAwayAndWidensOnlyALitCandle()
        {
            Begin();
            Take(25, 3); Take(15, 13); Take(24, 12);
            Play("f");
            Assert.Equal(2.6f, ThePlayer.lite.pointLightOuterRadius, 0.01f);
            Take(4, 3); Take(3, 4); Take(6, 4);
            Play("f");
            Assert.InRange(ThePlayer.lite.pointLightOuterRadius, 10.6f, 11f);
            Take(15, 13);
            var wraith = Ghosts(GhostMode.Wraith).Single();
            At(17, 5);
            // Holding the lantern must push the wraith beyond 3.5 units without killing the
            // player.
            Play("f x60");
            Assert.True(Vector2.Distance(wraith.transform.position, PlayerAt) > 3.5f);
            Assert.False(Dead);
        }

        [Fact]
        public void GuideGoalFollowsProgressOnEachFloor()
        {
            Light();
            Vector2 Goal() => Ghosts(GhostMode.Guide).Single().guideTarget();
            // Each goal is the next Take's cell with y negated; for example, Take(25, 3) follows
            // goal (25, -3).
            Assert.Equal(new Vector2(25, -3), Goal());
            Take(25, 3);
            Assert.Equal(new Vector2(26, -12), Goal());
            Take(26, 12);
            Assert.Equal(new Vector2(15, -13), Goal());
            Take(15, 13);
            Assert.Equal(new Vector2(24, -12), Goal());
            Take(24, 12);
            Assert.Equal(new Vector2(24, -9), Goal());
            Take(24, 9);
            Assert.Equal(new Vector2(23, -9), Goal());
            Take(23, 9);
            At(15, 7); Play("");
            // After reaching (15, 7), the goals switch to the next floor's pickups.
            Assert.Equal(new Vector2(1, -1), Goal());
            Take(1, 1);
            Assert.Equal(new Vector2(4, -3), Goal());
            Take(4, 3);
            Assert.Equal(new Vector2(1, -8), Goal());
        }
    }
}
