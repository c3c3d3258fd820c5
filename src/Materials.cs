/*
 * Builds the two shared sprite materials once. It prefers the URP 2D sprite shaders, uses
 * Sprites/Default for unlit if needed, and reuses the unlit shader for Lit with an error logged.
 */
using UnityEngine;

namespace PELRITO
{
    // ============================================================
    // MATERIALS (SpriteLit so 2D lights actually light the world)
    // ============================================================
    public static class Materials
    {
        public static Material Lit;
        public static Material Unlit;

        static bool _built;
        public static void Build()
        {
            // Repeat calls return at once; Build must run before Player, Puff or Interactable
            // assign Lit or Unlit.
            if (_built) return;
            _built = true;
            Shader lit = Shader.Find("Universal Render Pipeline/2D/Sprite-Lit-Default");
            Shader unlit = Shader.Find("Universal Render Pipeline/2D/Sprite-Unlit-Default");
            if (unlit == null) unlit = Shader.Find("Sprites/Default");
            if (lit == null) { Debug.LogError("[PELRITO] 2D Sprite-Lit shader NOT found — world will be unlit (no darkness)."); lit = unlit; }
            Lit = new Material(lit);
            Unlit = new Material(unlit);
        }
    }
}
