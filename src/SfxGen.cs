/*
 * Builds every sound at startup from a per-sample function of time in seconds, clamps each sample
 * to [-1, 1] and loads it into a mono AudioClip. Build runs once. The three noise clips draw from
 * one seeded generator, so their noise repeats exactly from run to run as long as they are built
 * in this order.
 */
using UnityEngine;
using System;

namespace PELRITO
{
    // all sounds generated procedurally (no asset files)
    public static class SfxGen
    {
        public static AudioClip Drone; // ambient base
        public static AudioClip Heart; // double-thud
        public static AudioClip Whisper; // breath/whisper
        public static AudioClip Pickup, Match, Sting, Free, Boom;

        static bool _built;
        public static void Build()
        {
            if (_built) return;
            _built = true;
            var rnd = new System.Random(98231);

            // ambient drone loop (3s) — three low sine tones with a slow swell
            Drone = Clip("drone", 3f, t =>
            {
                float breathing = 0.7f + 0.3f * Mathf.Sin(2f * Mathf.PI * (t / 3.0f));
                float tonal = Mathf.Sin(2 * Mathf.PI * 55f * t) + 0.6f * Mathf.Sin(2 * Mathf.PI * 110f * t) + 0.5f * Mathf.Sin(2 * Mathf.PI * 66f * t);
                return (tonal * 0.1f) * breathing;
            }, 44100);

            // heartbeat (double thud)
            Heart = Clip("heart", 1f, t =>
            {
                // Each thud is a 55 Hz tone under an exponential spike centred at time c; the
                // second thud, at 0.32 s, is 0.8 as loud.
                float layer(float c) => Mathf.Exp(-Mathf.Abs(t - c) * 40f) * Mathf.Sin(2 * Mathf.PI * 55 * t);
                return (layer(0.10f) + 0.8f * layer(0.32f)) * 0.6f;
            });

            // whispers (very low volume noise bursts with breath shape)
            float prev = 0;
            Whisper = Clip("whisper", 1.3f, t =>
            {
                float wn = (float)(rnd.NextDouble() * 2 - 1);
                // Lerping toward fresh white noise acts as a one-pole low-pass that softens hiss
                // into breath; prev carries over between samples through the closure.
                prev = Mathf.Lerp(prev, wn, 0.25f);
                float env = Mathf.Sin(Mathf.PI * (t / 1.3f));
                return prev * env * 0.18f;
            });

            // pickup chime
            Pickup = Clip("pickup", 0.22f, t =>
            {
                float f = Mathf.Lerp(420f, 820f, t / 0.22f);
                return Mathf.Sin(2 * Mathf.PI * f * t) * Mathf.Exp(-t * 10f) * 0.35f;
            });

            // match strike
            Match = Clip("match", 0.5f, t =>
            {
                float n = (float)(rnd.NextDouble() * 2 - 1) * Mathf.Exp(-t * 9f);
                float spark = Mathf.Sin(2 * Mathf.PI * 240 * t) * Mathf.Exp(-t * 3f) * 0.2f;
                return n * 0.4f + spark;
            });

            // dissonant sting
            Sting = Clip("sting", 0.7f, t =>
            {
                float env = Mathf.Exp(-t * 2.2f);
                // 196 and 207 Hz sit 11 Hz apart, so the pair beats about 11 times a second.
                return (Mathf.Sin(2 * Mathf.PI * 196 * t) + Mathf.Sin(2 * Mathf.PI * 207 * t)) * 0.3f * env;
            });

            // freedom
            Free = Clip("free", 1.4f, t =>
            {
                float env = Mathf.Sin(Mathf.PI * Mathf.Clamp01(t / 1.4f));
                return (Mathf.Sin(2 * Mathf.PI * 392 * t) + Mathf.Sin(2 * Mathf.PI * 523 * t) + Mathf.Sin(2 * Mathf.PI * 659 * t)) * 0.12f * env;
            });

            // thud (trap)
            Boom = Clip("boom", 0.9f, t =>
            {
                float env = Mathf.Exp(-t * 3f);
                float low = Mathf.Sin(2 * Mathf.PI * 42 * t);
                float rumble = (float)(rnd.NextDouble() * 2 - 1) * Mathf.Exp(-t * 12f);
                return (low * 0.7f + rumble * 0.4f) * env;
            });
        }

        static AudioClip Clip(string name, float seconds, Func<float, float> sample, int freq = 44100)
        {
            // E.g. the 3 s drone at 44100 Hz gives 132300 samples; Max keeps at least one sample
            // for tiny durations.
            int samples = Mathf.Max(1, (int)(seconds * freq));
            var data = new float[samples];
            for (int i = 0; i < samples; i++) data[i] = Mathf.Clamp(sample(i / (float)freq), -1f, 1f);
            var c = AudioClip.Create(name, samples, 1, freq, false);
            c.SetData(data, 0);
            return c;
        }
    }
}
