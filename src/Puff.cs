/*
 * Short-lived footstep dust. Spawn builds a soft sprite at a random base scale of 0.12–0.2; Update
 * grows it to 3.4 times that size, lifts it 0.18 units per second and fades alpha from 0.32 to
 * zero over 0.55 s, then destroys it.
 */
using UnityEngine;

namespace PELRITO
{
    public class Puff : MonoBehaviour
    {
        float t; const float life = 0.55f;
        float baseScale;
        SpriteRenderer sr;
        public static void Spawn(Vector3 pos)
        {
            var go = new GameObject("Puff"); go.transform.position = pos;
            var p = go.AddComponent<Puff>();
            var r = go.AddComponent<SpriteRenderer>(); r.sprite = Art.Soft; r.sharedMaterial = Materials.Unlit; r.sortingOrder = 14;
            r.color = new Color(0.5f, 0.47f, 0.42f, 0.32f); p.sr = r; p.baseScale = Random.Range(0.12f, 0.2f);
            go.transform.localScale = Vector3.one * p.baseScale;
        }

        void Update()
        {
            t += Time.deltaTime;
            float k = t / life;
            if (k >= 1) { Destroy(gameObject); return; }
            transform.localScale = Vector3.one * baseScale * (1 + k * 2.4f);
            transform.position += new Vector3(0, 0.18f * Time.deltaTime, 0);
            if (sr != null) { var c = sr.color; sr.color = new Color(c.r, c.g, c.b, (1 - k) * 0.32f); }
        }
    }
}
