/*
 * Moves one ghost each frame relative to the player held by GameRoot.I, then animates its visual.
 * Guide ghosts ease toward guideTarget. Other modes flee the lit lantern, chase, or patrol near
 * home, move at a speed scaled by that choice, and call g.OnCaught once within 0.6 units.
 */
using UnityEngine;
using System;

namespace PELRITO
{
    public class Ghost : MonoBehaviour
    {
        public GhostMode mode;
        public Vector2 home;
        /// <summary>
        /// Optional supplier of the Guide's destination; when null, the Guide follows the player
        /// instead.
        /// </summary>
        public Func<Vector2> guideTarget;
        public float speed = 2.4f;
        public Transform vis;
        public SpriteRenderer sr;

        bool aggro;
        /// <summary>
        /// aggroT counts down how long aggro lasts after the player leaves detect range; wanderT
        /// counts down to the next random wanderDir.
        /// </summary>
        float aggroT, wanderT; Vector2 wanderDir;

        void Awake()
        {
            wanderDir = UnityEngine.Random.insideUnitCircle.normalized;
        }
        // Start, not Awake: CreateGhost sets mode after AddComponent has already run Awake.
        void Start() { baseVisScale = mode == GhostMode.Entity ? 1.6f : 1f; }
        float baseVisScale = 1f;

        void Update()
        {
            var g = GameRoot.I;
            if (g == null || g.player == null) return;
            Vector2 p = transform.position, pl = g.player.transform.position;

            if (mode == GhostMode.Guide)
            {
                // guide: slowly drift toward the guide target (or the player)
                Vector2 t = (guideTarget != null ? guideTarget() : pl) + new Vector2(0, 0.4f);
                // Frame-rate-scaled lerp that closes about 1.3*dt of the gap each frame, e.g.
                // roughly 2% at 60 fps, so the Guide trails behind and slows as it arrives.
                transform.position = Vector2.Lerp(p, t, Time.deltaTime * 1.3f);
            }
            else
            {
                float d = Vector2.Distance(p, pl);
                // lantern repels all non-Guide ghosts
                bool repel = g.LanternRepel && d < (mode == GhostMode.Entity ? 5.5f : 4.0f);
                float detect = mode == GhostMode.Entity ? 999f : 6.5f;
                // Entity's 999 range keeps it effectively always aggro; other ghosts refresh the
                // 2.5 s timer every frame while within 6.5 units.
                if (d < detect) { aggro = true; aggroT = 2.5f; }
                if (aggroT > 0) aggroT -= Time.deltaTime; else if (mode != GhostMode.Entity) aggro = false;

                Vector2 dir;
                if (repel) dir = (p - pl).normalized;
                else if (aggro || mode == GhostMode.Entity)
                {
                    dir = (pl - p).normalized;
                }
                else
                {
                    // patrol: blend a pull toward home with a random wander
                    wanderT -= Time.deltaTime;
                    if (wanderT <= 0) { wanderT = UnityEngine.Random.Range(1f, 2.5f); wanderDir = UnityEngine.Random.insideUnitCircle.normalized; }
                    // Weights the home pull 0.3 and the wander 0.7 before normalizing; the pull is
                    // scaled by 0.1, so at 10 units from home it adds 0.3 against the wander's
                    // 0.7.
                    dir = Vector2.Lerp((home - p) * 0.1f, wanderDir, 0.7f).normalized;
                }
                // With the default speed of 2.4: 3.0 while fleeing, 2.88 while aggro, 1.68 while
                // patrolling.
                float spd = repel ? speed * 1.25f : (aggro ? speed * 1.2f : speed * 0.7f);
                transform.position = p + dir * spd * Time.deltaTime;

                if (d < 0.6f && !g.Invuln) g.OnCaught(mode == GhostMode.Entity);
            }

            AnimateVis();
        }

        void AnimateVis()
        {
            if (vis == null) return;
            // Offsetting by home.x keeps ghosts with different homes from bobbing in unison.
            float t = Time.time * 2f + home.x * 1.3f;
            vis.localPosition = new Vector3(Mathf.Sin(t * 0.6f) * 0.05f, 0.12f + Mathf.Sin(t) * 0.09f, 0f);
            vis.localScale = Vector3.one * baseVisScale * (1f + 0.07f * Mathf.Sin(t * 1.4f));
            if (sr)
            {
                Color c = mode == GhostMode.Entity ? new Color(0.05f, 0.04f, 0.07f) :
                        mode == GhostMode.Guide ? new Color(0.78f, 0.84f, 0.95f) : new Color(0.7f, 0.8f, 0.92f);
                float a = (mode == GhostMode.Guide ? 0.5f : 0.82f) * (0.82f + 0.18f * Mathf.Sin(Time.time * 6f + home.x));
                sr.color = new Color(c.r, c.g, c.b, a);
            }
        }
    }
}
