/*
 * Holds all player-facing text as constants and read-only arrays: title and intro screens,
 * objective prompts, note pages, ghost, whisper and death lines, loot tables with values,
 * interaction messages and end screens. The fields only supply strings and numbers. The note
 * arrays reserve index 0 as an empty entry so note number n reads Notes[n] with title
 * NoteTitles[n]. WinBody is a composite format string that needs a loot total and a pages-read
 * count.
 */
namespace PELRITO
{
    /// <summary>Everything the player reads.</summary>
    public static class StoryData
    {
        /// <summary>
        /// Letters are separated by single spaces and words by three, giving a wide tracked look
        /// without font settings.
        /// </summary>
        public const string Title = "T H E   I N H E R I T A N C E";
        public const string Subtitle = "— Greveholm Manor —";

        /// <summary>
        /// Line breaks are literal \n, and the &lt;i&gt; tags are rich-text markup, so italics only
        /// appear on a text component with rich text enabled.
        /// </summary>
        public const string Intro =
"Your grandfather, Aldous Greve, is dead.\n\n" +
"Your father went before him, so the manor — and everything in it —\n" +
"falls to you. The buyers come at dawn. <i>Take what is worth taking,</i>\n" +
"the solicitor wrote, <i>and be done with the place.</i>\n\n" +
"His road is long and private. No one else lives out here.\n" +
"The key turns. The door swings into perfect darkness.\n\n" +
"You cannot see a thing. Somewhere ahead, something is very cold.";
        public const string IntroHint = "▸   P R E S S   [ E ]   T O   B E G I N   ◂";

        /// <summary>
        /// Adjacent constant strings are joined at compile time into one literal; spacing comes
        /// from each piece's trailing space.
        /// </summary>
        public const string RevealLine =
            "The candle takes. A parlour swims out of the black — dust deep as snowfall, " +
            "cobwebs strung from every cornice, the wallpaper peeling like old skin. " +
            "Nothing here has been touched in years.";

        /// <summary>
        /// Objective prompts; read in order they follow the story from finding a light to escaping,
        /// and the Key and Bar variants name what blocks the stage they follow.
        /// </summary>
        public const string ObjFindLight = "Pitch black. Feel around for something to light.";
        public const string ObjHaveMatches = "Matches. Now find something to burn.";
        public const string ObjHaveCandle = "A candle — but no flame. Keep searching.";
        public const string ObjAct1 = "Search the manor. Take the valuables. Find the way below.";
        public const string ObjAct1Key = "The cellar is locked. Find the iron key.";
        public const string ObjAct2 = "The cellar. Find what he kept down here.";
        public const string ObjAct2Bar = "A bolted hatch behind the shelving. Find a pry bar.";
        public const string ObjMaze = "Down. Through the warren of cells. Find its centre.";
        public const string ObjEscape = "IT IS AWAKE.  GET OUT OF THE HOUSE.";

        /// <summary>
        /// Parallel to Notes: both hold nine entries, an empty one at index 0 and eight pages, so a
        /// note's number indexes both arrays and matches the 8 in WinBody.
        /// </summary>
        public static readonly string[] NoteTitles = {
            "", "A Solicitor's Letter", "From the Journal — Margaret", "From the Journal — The Road",
            "From the Journal — The Well", "A Tally, in Pencil", "From the Journal — The Feeding",
            "A Torn Page", "The Confession of Aldous Greve"
        };

        /// <summary>
        /// Each page is one concatenated string with \n\n between paragraphs; the // numbers mark
        /// the index each page occupies.
        /// </summary>
        public static readonly string[] Notes = {
"",
// 1
"Dear Sir,\n\n" +
"As sole heir you take the manor and all chattels within. We advise a swift sale; the property is remote, and buyers for such places are few.\n\n" +
"Take what is worth taking.\n\n" +
"— Pruitt & Marsh, Solicitors",
// 2
"Margaret weakens by the week. The doctors find nothing — no fever, no growth, only a cold that will not leave her and a grey creeping up from her fingers.\n\n" +
"I know what is drinking her. I have known since the well. God forgive me, I know.",
// 3
"The road still brings the lost — headlamps down my drive, a stranger asking the way, low on petrol and glad of a friendly face.\n\n" +
"I have learned to be a very friendly face. It is the least I can do, for the thing below, and for her.",
// 4
"I dug too deep beneath the cellar, chasing the old spring, and I woke what was sleeping in the water. It would have taken me where I stood.\n\n" +
"So I offered it another. And another. It is patient, and it is not particular, and it let me keep my breath.",
// 5
"IIII IIII IIII IIII III\n\n" +
"Twenty-three, since the war. The lime took most of them.\n\n" +
"Five it would not let me lime. Five it keeps. It likes them still singing.",
// 6
"On the nights I bring it nothing, it climbs the stairs and drinks from her instead. I hear her breathing change through the floor.\n\n" +
"So I do not bring it nothing. I am a coward, and she is dying of my cowardice, and still I carry the lantern down and feed it strangers.",
// 7
"The five are at its heart, where the cells turn in on themselves. Half-kept. Half-eaten. They sing to keep from being finished.\n\n" +
"I cannot go down anymore. I am sorry, Margaret. I was always sorry. It was never, ever enough.",
// 8
"To whatever fool reads this where it lies:\n\n" +
"I woke it. It took my wife by inches. To save my own skin I fed it the travellers of my road, and the five before you are what it would not swallow whole.\n\n" +
"It has seen you now. The door will open only because IT wants the chase.\n\n" +
"Run, boy. Run and do not look back. It is the last mercy left in this house.\n\n" +
"— ALDOUS GREVE"
        };

        /// <summary>
        /// Four lines for the guide spirit, each already wrapped in curly quotation marks.
        /// </summary>
        public static readonly string[] GuideLines = {
            "“This way, child. Quietly. He sleeps lighter than he lets on.”",
            "“The key is where my pearls used to be. He never could look at that drawer.”",
            "“Down, then. I am sorry for what is down there. I am sorry for all of it.”",
            "“Stay in the light. When it comes, the light is all you have.”"
        };

        /// <summary>
        /// Five names, the same count as the victims the notes and reveal lines describe.
        /// </summary>
        public static readonly string[] VictimNames = { "Eleanor Voss", "Thomas Reed", "Abigail Crane", "Marcus Webb", "Lena Brandt" };

        /// <summary>
        /// Six lines in the creature's voice, lower-case apart from one shouted word, set against
        /// the eight ambient whispers below.
        /// </summary>
        public static readonly string[] EntityWhispers = {
            "it is in the walls now. it does not need the corridors.",
            "...cold... so close behind you...",
            "MORE, it says, without a mouth.",
            "the lantern. raise the lantern.",
            "it remembers the taste of your grandmother.",
            "do not stop. do not ever stop."
        };

        public static readonly string[] WhispersAmbient = {
            "...cold here. colder than it should be...", "a floorboard settles, somewhere overhead.",
            "the wallpaper breathes, just once.", "something scratches, far below the floor.",
            "a smell of carbolic, and old roses.", "...he watched the road from that window for hours...",
            "the dust is undisturbed. except there. except where you must go.", "her breathing, through the floor. faint. fainter."
        };

        /// <summary>
        /// Three alternatives for a death screen, separate from DeathByEntity further down.
        /// </summary>
        public static readonly string[] DeathLines = {
            "An angry, half-kept thing finds you in the dark, and is not gentle.",
            "Hands that have forgotten they were ever kind close around you.",
            "The spirit was not finished being afraid. Now neither are you."
        };

        /// <summary>
        /// Loot per floor as (name, value) tuples, the tables named like the Floor values. Their
        /// values sum to 2790, 1270 and 135, or 4195 across all three, the scale of figure
        /// WinBody's {0} shows.
        /// </summary>
        public static readonly (string name, int value)[] LootGround = {
            ("Silver Candlesticks", 220), ("Margaret's Cameo Brooch", 340), ("Gilt Mantel Clock", 410),
            ("Engraved Pocket Watch", 280), ("Lacquered Jewellery Box", 520), ("Silver Tea Service", 460),
            ("Landscape in Oils", 390), ("Brass Carriage Lamps", 170)
        };
        public static readonly (string name, int value)[] LootCellar = {
            ("A Stack of Krugerrands", 900), ("Port, 1924, unopened", 240), ("Copper Boiler Fittings", 130)
        };
        public static readonly (string name, int value)[] LootBasement = {
            ("A Stranger's Wedding Ring", 75), ("A Confiscated Billfold", 60)
        };

        /// <summary>
        /// Pickup and interaction messages follow, named after the matching Kind values.
        /// </summary>
        public const string MatchesLine = "A box of matches, half full. They rattle like teeth.";
        public const string CandleLine = "A taper in a brass holder, cold as the room.";
        /// <summary>
        /// The only message naming a control; [F] here is plain text, with no input handling in
        /// this class.
        /// </summary>
        public const string LanternLine = "Grandfather's oil lantern, trimmed and full. Hold its shutter [F] and the flame flares — the dead, and worse, recoil from it.";
        public const string KeyLine = "Under the folded linens, where Margaret kept her pearls: a heavy iron key.";
        public const string PryBarLine = "A pry bar, hung with the honest tools in the carriage house.";
        public const string CellarLockedLine = "Locked — a newer iron lock than the door deserves.";
        public const string CellarOpenLine = "The key turns. Cold, wet air climbs the stairs to meet you.";
        public const string ShelfLine = "You set your shoulder to the shelving. It grinds aside — a hatch behind it, bolted and barred.";
        /// <summary>
        /// Three hatch messages cover being bolted without a bar, still hidden behind the shelving,
        /// and opened.
        /// </summary>
        public const string HatchStuckLine = "Bolted fast. You'll need something to pry it.";
        public const string HatchNeedShelfLine = "The far wall feels wrong — hollow. Something stands against it.";
        public const string HatchOpenLine = "The bolts shriek free. Below, cut stone descends into the dark.";
        /// <summary>
        /// Paired locked and open messages, as for the cellar door above.
        /// </summary>
        public const string FrontDoorLockedLine = "It will not open. The house has closed itself around you.";
        public const string FrontDoorOpenLine = "The door gives. Grey dawn. RUN.";
        /// <summary>
        /// Display name for the guide, the same wife the journal pages mourn.
        /// </summary>
        public const string GuideName = "Margaret";
        /// <summary>
        /// The three long lines from here tell, in story order, the maze centre found, the creature
        /// appearing, then the five released.
        /// </summary>
        public const string CenterRevealLine =
            "The cells fold inward and open onto a single chamber. Five shapes lie in a ring, grey and still and somehow singing. You have found them. You have found all of them.";
        public const string EntityManifestLine =
            "The cold behind you takes a shape. Black, and ragged, and older than the house. Two pale eyes open in it, and fix on you, and it is HUNGRY.";
        public const string VictimsFreedLine =
            "As it rises, the five let go at last — five pale lights tearing upward through the stone, free of its heart. For a breath, it is distracted. RUN.";
        public const string DeathByEntity = "The cold catches up. It folds over you the way it folded over her — slowly, and forever.";
        public const string WinTitle = "D A W N";
        /// <summary>
        /// Format string for string.Format: the $ is a literal character inside the quotes, not
        /// interpolation; {0} takes the loot total and {1} the count of pages read.
        /// </summary>
        public const string WinBody =
            "You burst from Greveholm as the sky goes grey, and the door slams the cold back inside.\n\n" +
            "The valuables will fetch ${0}.\nFive of the lost are free of its heart.\nYou read {1} of 8 pages of the truth.";
        /// <summary>
        /// Appended to the win text when all eight pages were read.
        /// </summary>
        public const string WinAllNotes = "\n\nYou read his whole confession — and you understand. You leave the manor to the buyers,\nand the thing in the well to its hunger, and you never, ever come back.";
        /// <summary>
        /// Footer hints for the win and death screens; the keys named are text only.
        /// </summary>
        public const string WinHint = "[R] begin again        [Esc] quit";
        public const string DeadHint = "[E] it has not finished with you";
    }
}
