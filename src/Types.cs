/*
 * Shared enums for floors, game states, ghost modes and world object kinds.
 */
namespace PELRITO
{
    public enum Floor { Ground, Cellar, Basement }
    public enum GameState { Intro, Play, Reading, Dead, Won }
    public enum GhostMode { Guide, Wraith, Entity }

    public enum Kind { Matches, Candle, Lantern, Loot, Note, CellarKey, PryBar, CellarDoor, Hatch, Shelf, FrontDoor, UpStairs }
}
