/*
 * Moves and draws the player. Update turns WASD, or a supplied extMove, into a clamped move
 * vector, sets lanternHeld from F, and refreshes the light. FixedUpdate eases the Rigidbody2D
 * velocity toward that vector, and LateUpdate animates a sprite rig built in code from the
 * resulting velocity. UpdateLight sizes and flickers the Light2D and flame sprite from candleLit
 * and lanternHeld.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;

namespace PELRITO
{
    [RequireComponent(typeof(Rigidbody2D))]
    public class Player : MonoBehaviour
    {
        public Light2D lite;
        public SpriteRenderer flame;

        public float speed = 4.7f, accel = 62f, decel = 80f;
        public float baseRadius = 2.6f, candleRadius = 6.8f, lanternRadius = 11f;
        /// <summary>
        /// candleLit switches the light between baseRadius and the candle or lantern radii;
        /// lanternHeld widens it only while the candle is lit and is recomputed from hasLantern
        /// each frame.
        /// </summary>
        public bool candleLit = false, hasLantern = false, lanternHeld = false;

        Rigidbody2D rb;
        Vector2 mv;

        Transform rig;
        SpriteRenderer body, head, bootL, bootR, shadow;
        float walkPhase, curLean;
        float facing = 1f;
        float prevStep;

        public Vector2 Vel => rb != null ? rb.linearVelocity : Vector2.zero;

        void Awake()
        {
            rb = GetComponent<Rigidbody2D>();
            BuildRig();
        }

        void BuildRig()
        {
            // Parts hang off a child rig, so LateUpdate can flip, lean and scale the figure
            // without touching the Rigidbody2D's own transform.
            rig = new GameObject("Rig").transform; rig.SetParent(transform, false);
            rig.localScale = Vector3.one * 0.95f;
            // Sorting orders 8, 18, 22, 24 and the flame's 26 stack shadow, boots, coat, head and
            // flame from back to front; only the shadow and flame are unlit.
            shadow = Part("Shadow", Art.PShadow, Materials.Unlit, 8);
            shadow.color = new Color(0, 0, 0, 0.55f);
            shadow.transform.localPosition = new Vector3(0, -0.06f, 0);
            bootL = Part("BootL", Art.PBoot, Materials.Lit, 18);
            bootR = Part("BootR", Art.PBoot, Materials.Lit, 18);
            body = Part("Body", Art.PCoat, Materials.Lit, 22);
            head = Part("Head", Art.PHead, Materials.Lit, 24);
            bootL.transform.localPosition = new Vector3(-0.12f, 0, 0);
            bootR.transform.localPosition = new Vector3(0.12f, 0, 0);
            body.transform.localPosition = new Vector3(0, 0.16f, 0);
            head.transform.localPosition = new Vector3(0, 0.66f, 0);

            var f = new GameObject("Flame"); f.transform.SetParent(rig, false);
            f.transform.localPosition = new Vector3(0.17f, 0.5f, 0);
            flame = f.AddComponent<SpriteRenderer>(); flame.sprite = Art.Flame;
            flame.sharedMaterial = Materials.Unlit; flame.sortingOrder = 26;
            flame.color = new Color(1, 0.85f, 0.5f, 0.9f); flame.enabled = false;
        }

        SpriteRenderer Part(string n, Sprite s, Material m, int order)
        {
            var go = new GameObject(n); go.transform.SetParent(rig, false);
            var r = go.AddComponent<SpriteRenderer>(); r.sprite = s; r.sharedMaterial = m; r.sortingOrder = order;
            return r;
        }

        void Update()
        {
            var kb = Keyboard.current; var g = GameRoot.I;
            // With useExtMove set, extMove is used as given without clamping, and lanternHeld
            // keeps its last value.
            if (useExtMove) { mv = extMove; }
            else if (kb == null || g == null || !g.AllowMove) { mv = Vector2.zero; lanternHeld = false; }
            else
            {
                mv = new Vector2((kb.dKey.isPressed ? 1 : 0) - (kb.aKey.isPressed ? 1 : 0), (kb.wKey.isPressed ? 1 : 0) - (kb.sKey.isPressed ? 1 : 0));
                // Diagonal input would have length 1.41; clamping to 1 keeps diagonal speed equal
                // to straight speed.
                mv = Vector2.ClampMagnitude(mv, 1f);
                lanternHeld = hasLantern && kb.fKey.isPressed;
            }

            // light update
            UpdateLight();
        }

        public bool useExtMove;
        public Vector2 extMove;

        void FixedUpdate()
        {
            if (rb == null) return;
            Vector2 tgt = mv * speed;
            // At a 0.02 s fixed step, accel changes velocity by 1.24 per step, reaching the 4.7
            // top speed in four steps, and decel stops it in three.
            float rate = (mv.sqrMagnitude > 0.01f ? accel : decel) * Time.fixedDeltaTime;
            rb.linearVelocity = Vector2.MoveTowards(rb.linearVelocity, tgt, rate);
        }

        void LateUpdate()
        {
            if (rig == null) return;
            float dt = Time.deltaTime;
            float spd = Vel.magnitude;
            bool walking = spd > 0.25f;

            // facing keeps its last sign when there is no horizontal input, and it flips the rig
            // through a negative x scale.
            if (Mathf.Abs(mv.x) > 0.1f) facing = Mathf.Sign(mv.x);

            // The stride phase advances with actual speed, so steps quicken as the player speeds
            // up and freeze when stopped.
            if (walking) walkPhase += spd * 2f * dt;
            float w = Mathf.Sin(walkPhase);
            float bob = Mathf.Abs(Mathf.Cos(walkPhase));
            float breathe = Mathf.Sin(Time.time * 1.8f);

            rig.localScale = new Vector3(facing * 1.05f, 1.05f, 1f);

            // Leans up to 7° from horizontal input, plus a stride sway or an idle breathing sway,
            // smoothed by the lerp below.
            float leanTarget = -mv.x * facing * 7f + (walking ? w * 3f : breathe * 1.6f);
            curLean = Mathf.Lerp(curLean, leanTarget, dt * 9f);
            rig.localRotation = Quaternion.Euler(0, 0, curLean);

            float bobAmt = walking ? bob * 0.06f : 0.02f + breathe * 0.015f;
            body.transform.localPosition = new Vector3(0, 0.16f + bobAmt, 0);
            head.transform.localPosition = new Vector3(w * 0.015f, 0.66f + bobAmt * 0.9f, 0);
            head.transform.localRotation = Quaternion.Euler(0, 0, w * 2.5f);

            float kickL = walking ? Mathf.Max(0, w) * 0.1f : 0f;
            float kickR = walking ? Mathf.Max(0, -w) * 0.1f : 0f;
            bootL.transform.localPosition = new Vector3(-0.12f + (walking ? w * 0.06f : 0f), kickL, 0);
            bootR.transform.localPosition = new Vector3(0.12f + (walking ? -w * 0.06f : 0f), kickR, 0);
            bootL.transform.localRotation = Quaternion.Euler(0, 0, w * 12f);
            bootR.transform.localRotation = Quaternion.Euler(0, 0, -w * 12f);

            shadow.transform.localScale = new Vector3(1f - bobAmt * 0.6f, 1f - bobAmt * 0.6f, 1f);

            // footstep puff
            if (walking && Mathf.Sign(w) != Mathf.Sign(prevStep)) Puff.Spawn(transform.position + new Vector3(0, -0.06f, 0));
            prevStep = w;
        }

        void UpdateLight()
        {
            if (lite == null) return;
            // E.g. with the candle lit and no lantern: outer radius about 6.8, inner 1.22, and
            // intensity 2.4 scaled by the flicker j of about 0.86–1.0.
            float targetR = candleLit ? (lanternHeld ? lanternRadius : candleRadius) : baseRadius;
            float targetI = candleLit ? (lanternHeld ? 3.1f : 2.4f) : 0.9f;
            // flicker
            float j = candleLit ? 0.86f + 0.14f * Mathf.PerlinNoise(Time.time * 9f, 0.3f) : 1f;
            lite.pointLightOuterRadius = targetR * (0.97f + 0.03f * j);
            lite.pointLightInnerRadius = targetR * 0.18f;
            lite.intensity = targetI * j;
            lite.falloffIntensity = 0.5f;
            lite.color = lanternHeld ? new Color(1f, 0.9f, 0.62f) : new Color(1f, 0.74f, 0.45f);

            if (flame != null)
            {
                flame.enabled = candleLit;
                if (candleLit)
                {
                    float jj = 0.8f + 0.4f * Mathf.PerlinNoise(Time.time * 12f, 1.7f);
                    flame.transform.localScale = new Vector3(0.42f * jj, 0.62f * (0.7f + 0.3f * jj), 1f);
                    var c = flame.color; flame.color = new Color(c.r, c.g, c.b, 0.85f * j);
                }
            }
        }
    }
}
