/*
 * Draws an optional pulsing hint icon above the item while the player is within 4.5 units; kind,
 * payload, id and range are only stored here.
 */
using UnityEngine;

namespace PELRITO
{
    public class Interactable : MonoBehaviour
    {
        public Kind kind;
        public int payload;       // which note/photo/etc
        public string id;
        public float range = 1.2f;
        // If true, a small pulsing icon is drawn above the item while the player is near. Default off.
        public bool introIcon;
        SpriteRenderer icon;

        void Update()
        {
            if (!introIcon) return;
            var g = GameRoot.I;
            if (g == null || g.player == null) return;
            float d = Vector2.Distance(transform.position, g.player.transform.position);
            bool near = d < 4.5f;
            // The icon child is created the first time the player comes near, and after that it is
            // only toggled and animated.
            if (icon == null && near)
            {
                var go = new GameObject("icon"); go.transform.SetParent(transform, false);
                go.transform.localPosition = new Vector3(0, 0.7f, 0); go.transform.localScale = Vector3.one * 0.5f;
                icon = go.AddComponent<SpriteRenderer>(); icon.sprite = Art.Icon; icon.sortingOrder = 60;
                icon.sharedMaterial = Materials.Unlit;
            }
            if (icon != null)
            {
                icon.enabled = near;
                if (near)
                {
                    // p runs from 0 to 1, so alpha pulses between 0.35 and 0.85 while the icon
                    // bobs about 0.72 units above the item.
                    float p = 0.5f + 0.5f * Mathf.Sin(Time.time * 4f);
                    icon.color = new Color(1f, 0.95f, 0.6f, 0.35f + 0.5f * p);
                    icon.transform.localPosition = new Vector3(0, 0.72f + 0.06f * Mathf.Sin(Time.time * 3f), 0);
                }
            }
        }
    }
}
