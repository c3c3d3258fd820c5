/*
 * Generates small pixel-art sprites in code and caches them by key. Get returns a cached sprite or
 * calls Build, which paints a colour array with a noisy base tone and a few key-specific lines,
 * boxes or pixels. Make then turns that array into a texture inside a centred sprite. The cache is
 * the only shared state, so each key is built once and later callers share that same Sprite.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PELRITO
{
    /// <summary>Little chunky pixel art, generated so the horror needs no imported sprites.
    /// 16×16, point filtered.</summary>
    public static class SpriteFactory
    {
        /// <summary>
        /// Side length of every sprite in pixels; pixel arrays are indexed y * T + x.
        /// </summary>
        const int T = 16;
        static readonly Dictionary<string, Sprite> cache = new Dictionary<string, Sprite>();

        public static Sprite Get(string key)
        {
            if (cache.TryGetValue(key, out var s)) return s;
            s = Build(key);
            cache[key] = s;
            return s;
        }

        /// <summary>
        /// At the default 16 pixels per unit a sprite spans one world unit around a centre pivot;
        /// point filtering, clamping and no mipmaps keep edges hard with no bleed from the opposite
        /// border.
        /// </summary>
        static Sprite Make(Color32[] px, int w, int h, float ppu = 16f)
        {
            var tex = new Texture2D(w, h, TextureFormat.RGBA32, false) { filterMode = FilterMode.Point,
                                                                          wrapMode = TextureWrapMode.Clamp };
            // SetPixels32 reads rows from the bottom, so index 0 is the bottom-left pixel and
            // HLine(15) paints the top row.
            tex.SetPixels32(px);
            tex.Apply();
            return Sprite.Create(tex, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f), ppu);
        }

        /// <summary>
        /// Implicit conversion to Color32 clamps each channel to 0..1 before storing it as a byte,
        /// so noisy values cannot wrap.
        /// </summary>
        static Color32 C(float r, float g, float b, float a = 1f) => new Color(r, g, b, a);

        static Sprite Build(string key)
        {
            // The noise pattern depends on the key's hash; every noise draw in this call uses this
            // one generator.
            var rnd = new System.Random(key.GetHashCode());
            var px = new Color32[T * T];

            float N(float amp) => (float)(rnd.NextDouble() * 2d - 1d) * amp;
            void Fill(Color baseC, float noise)
            {
                for (int i = 0; i < px.Length; i++)
                {
                    // One offset per pixel, added equally to red, green and blue, shifts
                    // brightness without changing hue; alpha is kept. A transparent base with
                    // noise 0 clears the grid for the overlay sprites.
                    float n = N(noise);
                    px[i] = new Color(baseC.r + n, baseC.g + n, baseC.b + n, baseC.a);
                }
            }
            // Box with lower-left corner (x0, y0); pixels outside the 16×16 grid are skipped, so
            // boxes may overhang an edge.
            void Rect2(int x0, int y0, int w, int h, Color c)
            {
                for (int y = y0; y < y0 + h && y < T; y++)
                    for (int x = x0; x < x0 + w && x < T; x++)
                        if (x >= 0 && y >= 0) px[y * T + x] = c;
            }
            // No bounds check here, unlike Rect2; y must lie in 0..15.
            void HLine(int y, Color c) { for (int x = 0; x < T; x++) px[y * T + x] = c; }

            switch (key)
            {
                case "floor.wood":
                    Fill(new Color(0.16f, 0.115f, 0.085f), 0.018f);
                    HLine(4, C(0.115f, 0.08f, 0.06f));
                    HLine(9, C(0.115f, 0.08f, 0.06f));
                    HLine(14, C(0.115f, 0.08f, 0.06f));
                    break;

                case "floor.stone":
                    Fill(new Color(0.135f, 0.14f, 0.155f), 0.02f);
                    HLine(7, C(0.1f, 0.105f, 0.12f));
                    Rect2(8, 0, 1, 7, C(0.1f, 0.105f, 0.12f));
                    Rect2(3, 8, 1, 8, C(0.1f, 0.105f, 0.12f));
                    break;

                case "floor.dirt":
                    Fill(new Color(0.1f, 0.09f, 0.085f), 0.025f);
                    break;

                case "wall.paper":
                    Fill(new Color(0.23f, 0.1f, 0.115f), 0.02f);
                    for (int x = 2; x < T; x += 5) for (int y = 1; y < T; y += 4) px[x * T + y] = C(0.29f, 0.15f, 0.14f);
                    HLine(15, C(0.3f, 0.2f, 0.14f));
                    HLine(0, C(0.1f, 0.05f, 0.06f));
                    break;

                case "wall.stone":
                    Fill(new Color(0.165f, 0.17f, 0.19f), 0.025f);
                    HLine(5, C(0.11f, 0.115f, 0.13f));
                    HLine(11, C(0.11f, 0.115f, 0.13f));
                    Rect2(6, 0, 1, 5, C(0.11f, 0.115f, 0.13f));
                    Rect2(11, 6, 1, 5, C(0.11f, 0.115f, 0.13f));
                    Rect2(4, 12, 1, 4, C(0.11f, 0.115f, 0.13f));
                    HLine(15, C(0.22f, 0.23f, 0.25f));
                    break;

                case "rug":
                    Fill(new Color(0.30f, 0.080f, 0.100f, 0.95f), 0.015f);
                    // Border ring: i walks rows 0 and 15 along x, and columns 0 and 15 along y.
                    for (int i = 0; i < T; i++)
                    {
                        px[0 + i] = C(0.45f, 0.33f, 0.12f);
                        px[15 * T + i] = C(0.45f, 0.33f, 0.12f);
                        px[i * T] = C(0.45f, 0.33f, 0.12f);
                        px[i * T + T - 1] = C(0.45f, 0.33f, 0.12f);
                    }
                    break;

                case "cobweb":
                    Fill(new Color(0, 0, 0, 0), 0f);
                    for (int i = 0; i < 8; i++)
                    {
                        px[i * T + i] = C(0.75f, 0.75f, 0.78f, 0.30f);
                        // Second strand at twice the slope: for i = 7 the index is 7 * 16 + 14 =
                        // 126, still inside row 7.
                        px[i * T + Mathf.Min(15, i * 2)] = C(0.75f, 0.75f, 0.78f, 0.22f);
                        px[i * T] = C(0.75f, 0.75f, 0.78f, 0.18f);
                    }
                    break;

                case "portrait":
                    Fill(new Color(0.36f, 0.27f, 0.10f), 0.02f);
                    Rect2(2, 2, 12, 12, C(0.08f, 0.07f, 0.075f));
                    Rect2(6, 5, 4, 5, C(0.30f, 0.26f, 0.22f));
                    Rect2(7, 9, 2, 2, C(0.55f, 0.50f, 0.44f));
                    break;

                case "clock":
                    Fill(new Color(0, 0, 0, 0), 0f);
                    Rect2(4, 0, 8, T, C(0.20f, 0.12f, 0.07f));
                    Rect2(5, 10, 6, 5, C(0.75f, 0.68f, 0.5f));
                    Rect2(7, 12, 1, 2, C(0.1f, 0.1f, 0.1f));
                    break;

                case "chandelier":
                    Fill(new Color(0, 0, 0, 0), 0f);
                    Rect2(7, 8, 2, 6, C(0.45f, 0.38f, 0.16f));
                    Rect2(3, 6, 10, 1, C(0.45f, 0.38f, 0.16f));
                    Rect2(3, 6, 1, 3, C(0.45f, 0.38f, 0.16f));
                    Rect2(12, 6, 1, 3, C(0.45f, 0.38f, 0.16f));
                    px[3 * T + 3] = C(1f, 0.7f, 0.22f);
                    px[3 * T + 12] = C(1f, 0.7f, 0.22f);
                    px[5 * T + 8] = C(1f, 0.75f, 0.25f);
                    break;

                // Unknown keys fall back to a plain noisy tile, cached under that key.
                default:
                    Fill(new Color(0.14f, 0.12f, 0.12f), 0.02f);
                    break;
            }
            return Make(px, T, T);
        }
    }
}
