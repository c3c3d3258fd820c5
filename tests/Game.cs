using System.Linq;
using UnityEngine;
using Xunit;

// the engine stand-in's world is static: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PELRITO.Tests
{
    // Drives the game as the runner does: boot through its own start, then input lines. Cells are
    // (x, y) with y growing down; the player stands on one by its world position (x, -y).
    static class Game
    {
        public static Player ThePlayer => GameRoot.I.player;

        public static string Play(params string[] lines)
        {
            foreach (var line in lines) Runner.Play(line);
            return Runner.Screen();
        }

        public static void At(float x, float y) => ThePlayer.transform.position = new Vector3(x, -y, 0f);

        // E on the cell, then a frame so that the toast is on screen
        public static string Take(float x, float y) { At(x, y); return Play("e", ""); }

        public static string Begin() { Runner.Boot(); return Play("e"); }
        public static void Light() { Begin(); Take(3, 4); Take(6, 4); }
        public static void ToCellar() { Light(); Take(25, 3); Take(26, 12); Take(15, 13); }
        public static void ToBasement() { ToCellar(); Take(24, 9); Take(23, 9); }

        public static Ghost[] Ghosts(GhostMode m) => Object.FindObjectsOfType<Ghost>().Where(g => g.mode == m).ToArray();
        public static Interactable[] Items(Kind k) => Object.FindObjectsOfType<Interactable>().Where(i => i.kind == k).ToArray();
        public static Vector2 PlayerAt => ThePlayer.transform.position;
        public static bool Dead => Runner.Screen().Contains("[E] it has not finished with you");
    }
}
