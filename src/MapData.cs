/*
 * Holds the three floor layouts as character grids, with per-floor settings, and can check them.
 * Floors() builds a new FloorInfo array on every call and gives each floor its name, world X
 * offset, ambient light and named room rectangles in grid cells. The static row arrays are reused,
 * not copied. Validate walks the same floors, reports rows whose width differs from row 0, and
 * counts the glyphs listed in Legend.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PELRITO
{
    // A floor/level defined as a character array.
    public class FloorInfo
    {
        /// <summary>
        /// Used as the floor's label in the Validate report.
        /// </summary>
        public string Name;
        /// <summary>
        /// Rows are read top to bottom as y and left to right as x; Validate expects every row to
        /// match row 0's length.
        /// </summary>
        public string[] Rows;        // '#' wall  '.' floor  letters below
        public float OffsetX;        // floors laid out side by side in world space
        /// <summary>
        /// Ambient tint is only stored here, together with AmbientIntensity, which drops from 0.10
        /// on the ground floor to 0.035 in the vaults.
        /// </summary>
        public Color Ambient;
        public float AmbientIntensity;
        /// <summary>
        /// Rect fields are grid cells (x, y, width, height), with y as a row index into Rows; e.g.
        /// Rect(26,9,11,8) covers columns 26–36 and rows 9–16.
        /// </summary>
        public (Rect r, string name)[] Rooms;
    }

    /// <summary>
    /// The room rectangles are placed by hand against the row grids, so moving walls in a grid can
    /// leave its Rooms out of line.
    /// </summary>
    public static class MapData
    {
        // Ground floor (Greveholm manor).
        public static readonly string[] Ground = new string[] {
"######################################",
"#p.2.....w.#....#.T.#....#..$....K.w.#",
"#..........#....#...#....#...........#",
"#...tO.....#....##c##....#....r......#",
"#..........#......C......#..f........#",
"#.......$..#..G..........#...........#",
"#..........#.............#.$.......w.#",
"#..........#.............#...........#",
"#####.############.############.######",
"#.p........#.....Lm......#..$........#",
"#..1...f...#.............#.......3...#",
"#....$.....#......C......#.........w.#",
"#w.........#......r......#....t......#",
"#.......$..#..tM.........#...........#",
"#..........#.............#...........#",
"#...f......#..........p..#......f....#",
"#..........#.............#...........#",
"#####.######............#.#####.######",
"#.k........#.............#.w.........#",
"#.....$....#.w...........#...f.......#",
"#...p......#.............#..$........#",
"#.......f..#.............#.......b...#",
"#........w.#.............#.....f.....#",
"#..........#......S......#...........#",
"#..........#.............#...........#",
"##################D###################",
        };

        // The Cellar.
        public static readonly string[] Cellar = new string[] {
"##################################",
"#.w........#.x........#.w........#",
"#..........#....h.....#..........#",
"#..4.......#.......x..#..........#",
"#..........#####V######......5...#",
"#..f.......#..........#..........#",
"#..........#........w.#..........#",
"#....$.....#..........#...$......#",
"#...x......#..........#..........#",
"#..........#...x......#..........#",
"#..........#..........#..........#",
"#..........#..........#..........#",
"#......x...#....H.....#.....f....#",
"#..........#..........#..........#",
"#.......f..#..........#........w.#",
"#..........#..........#.......x..#",
"#..........#.$........#..........#",
"#..........#..........#..........#",
"#..........#..G.......#..........#",
"#..........#....U.....#..........#",
"#..........#..........#..........#",
"##################################",
        };

        // Basement vaults.
        public static readonly string[] Basement = new string[] {
"########################################",
"#############......X.......#############",
"#############..x...8.......#############",
"#############...........w..#############",
"#############........x.....#############",
"###################.####################",
"#.w.............#......#....x..........#",
"#.......B..............#...............#",
"#....x..........#......#......B........#",
"#################....7.#...........w...#",
"#...............#..H...#...............#",
"#...x...........#......#...............#",
"#.......B..............#################",
"#.........H.....#.$....#.w.............#",
"#...............#......#.........x.....#",
"#################......#...............#",
"#............w..#..6...#...............#",
"#...............#......#......B........#",
"#.......B.......#....$.#....x..........#",
"#..x............#.G....#...............#",
"#...............#......#...............#",
"#################..u...#################",
"########################################",
"########################################",
"########################################",
        };

        // ground (OffsetX 0), cellar (OffsetX 100), basement (OffsetX 200)
        public static FloorInfo[] Floors() => new[]
        {
            new FloorInfo {
                // E.g. the Study's Rect(1,1,10,7) spans columns 1–10 and rows 1–7 and stops at the
                // '#' in column 11 and the wall row 8.
                Name = "Greveholm — Ground Floor",
                Rows = Ground, OffsetX = 0f,
                Ambient = new Color(0.78f, 0.66f, 0.52f), AmbientIntensity = 0.10f,
                Rooms = new [] {
                    (new Rect(12,1,13,7),"the Upper Hall"), (new Rect(1,1,10,7),"the Study"),
                    (new Rect(26,1,11,7),"the Master Bedroom"), (new Rect(1,9,10,8),"the Parlor"),
                    (new Rect(26,9,11,8),"the Kitchen"), (new Rect(1,18,10,7),"the Drawing Room"),
                    (new Rect(26,18,11,7),"the Carriage House"), (new Rect(12,9,13,16),"the Living Room"),
                },
            },
            new FloorInfo {
                Name = "The Cellar", Rows = Cellar, OffsetX = 100f,
                Ambient = new Color(0.45f, 0.55f, 0.7f), AmbientIntensity = 0.055f,
                Rooms = new [] {
                    (new Rect(1,1,10,20),"the Workshop"), (new Rect(23,1,10,20),"the Cold Store"),
                    (new Rect(12,1,10,3),"behind the shelf"),  (new Rect(12,5,10,16),"the Cellar"),
                },
            },
            new FloorInfo {
                Name = "The Vaults", Rows = Basement, OffsetX = 200f,
                Ambient = new Color(0.4f, 0.48f, 0.62f), AmbientIntensity = 0.035f,
                Rooms = new [] {
                    (new Rect(13,1,14,4),"the Altar"), (new Rect(1,6,16,3),"a holding cell"),
                    (new Rect(1,10,16,5),"a holding cell"), (new Rect(1,16,16,5),"a holding cell"),
                    (new Rect(24,6,16,6),"a holding cell"), (new Rect(24,13,16,8),"a holding cell"),
                    (new Rect(17,5,6,17),"the Old Vaults"),
                },
            },
        };

        // Diagnostics: report rows whose width differs from the first row, and a legend tally.
        public static string Validate()
        {
            // Header line; each floor then adds its width-mismatch lines and one summary line.
            var sb = new System.Text.StringBuilder("[MapData] validation:\n");
            // fi is the floor's position in Floors(), printed as floor0, floor1 and floor2.
            int fi = 0;
            foreach (var f in Floors())
            {
                // Row 0 sets the reference width, so each floor needs at least one row.
                int w = f.Rows[0].Length;
                var c = new Dictionary<char, int>();
                bool widthOk = true;
                for (int y = 0; y < f.Rows.Length; y++)
                {
                    // A mismatch is reported for each offending row and the scan goes on, so one
                    // run lists every bad row.
                    if (f.Rows[y].Length != w) { widthOk = false; sb.AppendLine($"  floor{fi} ROW WIDTH MISMATCH y={y}: {f.Rows[y].Length} vs {w}"); }
                    foreach (char ch in f.Rows[y])
                    {
                        // TryGetValue leaves n at 0 for an unseen glyph, so this counts every
                        // character, walls and floor included.
                        c.TryGetValue(ch, out int n); c[ch] = n + 1;
                    }
                }
                // Prints row 0's width by the row count, e.g. "floor1 'The Cellar' 34x22
                // widthsOk=True | ".
                sb.Append($"  floor{fi} '{f.Name}' {w}x{f.Rows.Length} widthsOk={widthOk} | ");
                // Legend sets which glyphs are printed and in what order; the space entry is
                // skipped, and glyphs absent from a floor print nothing.
                foreach (var k in Legend)
                    if (k != ' ' && c.TryGetValue(k, out int n)) sb.Append($"{k}:{n} ");
                sb.AppendLine();
                fi++;
            }
            return sb.ToString();
        }

        // alphabet of item/entity glyphs used across floors (for validation tally)
        const string Legend = "DScTUVhuKb" + "MLO" + "$B" + " " + "GHX" + "12345678";
    }
}
