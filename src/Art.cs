/*
 * Holds the game's sprites in static fields that other code reads directly, and fills them all in
 * one call to Build, which asks SpriteFactory for each one by a string key.
 */
using UnityEngine;

namespace PELRITO
{
    // The sprites the game sets, each from SpriteFactory; keys SpriteFactory does not draw get its
    // plain default tile.
    public static class Art
    {
        public static Sprite Wall, Stone, Floor, FloorAlt;
        public static Sprite Matches, Candle, Lantern, Loot, Note, Key, PryBar, Door, Hatch, Shelf, Up;
        public static Sprite Entity, Guide, Ghost, Bodies;
        public static Sprite PShadow, PBoot, PCoat, PHead, Flame, Soft, Icon;

        /// <summary>
        /// Must run before anything reads these fields, since until then each is null. The tests
        /// check that a later Get with the same key gives the very sprite stored here.
        /// </summary>
        public static void Build()
        {
            Wall = SpriteFactory.Get("wall.paper"); Stone = SpriteFactory.Get("wall.stone");
            Floor = SpriteFactory.Get("floor.wood"); FloorAlt = SpriteFactory.Get("floor.dirt");
            Matches = SpriteFactory.Get("matches"); Candle = SpriteFactory.Get("candle"); Lantern = SpriteFactory.Get("lantern");
            Loot = SpriteFactory.Get("loot"); Note = SpriteFactory.Get("note"); Key = SpriteFactory.Get("key");
            PryBar = SpriteFactory.Get("prybar"); Door = SpriteFactory.Get("door"); Hatch = SpriteFactory.Get("hatch");
            Shelf = SpriteFactory.Get("shelf"); Up = SpriteFactory.Get("up");
            Entity = SpriteFactory.Get("entity"); Guide = SpriteFactory.Get("guide"); Ghost = SpriteFactory.Get("ghost");
            Bodies = SpriteFactory.Get("bodies");
            PShadow = SpriteFactory.Get("pshadow"); PBoot = SpriteFactory.Get("pboot"); PCoat = SpriteFactory.Get("pcoat");
            PHead = SpriteFactory.Get("phead"); Flame = SpriteFactory.Get("flame"); Soft = SpriteFactory.Get("soft");
            Icon = SpriteFactory.Get("icon");
        }
    }
}
