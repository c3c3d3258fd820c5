/*
 * Builds an entire 2D exploration game at runtime: a camera, a post-processing volume, audio, the
 * player, a UI canvas, and three tile floors made from boolean wall grids. Update runs a small
 * state machine over Intro, Play, Reading, Dead and Won. Depending on the state, E, Esc and R
 * start interactions, close overlays, respawn or restart. LateUpdate then eases a clamped camera
 * after the player. Progress flags and the collected-id set outlive LoadFloor, which destroys and
 * rebuilds the world each time. A guide ghost is given CurrentGoal, which reads those flags to
 * pick the next target position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace PELRITO
{
    public class GameRoot : MonoBehaviour
    {
        /// <summary>
        /// Holds the single instance and is assigned at the start of Awake. The public members
        /// (AllowMove, LanternRepel, Invuln, Shake, OnCaught, player) are reached through it.
        /// </summary>
        public static GameRoot I;

        // state
        readonly HashSet<int> notesRead = new HashSet<int>();
        /// <summary>
        /// Ids of consumed one-time interactables, in the form "floor:x:y". LoadFloor never clears
        /// this set, so AddInter skips those items when a floor is rebuilt. Only Restart empties
        /// it.
        /// </summary>
        readonly HashSet<string> collected = new HashSet<string>();
        /// <summary>
        /// Interactables on the current floor. LoadFloor clears the list, AddInter fills it and
        /// Consume removes from it. InteractScan searches it every frame for the closest one in
        /// range.
        /// </summary>
        readonly List<Interactable> inter = new List<Interactable>();
        /// <summary>
        /// Ghosts created on the current floor. Respawn reads the list to send each ghost back to
        /// its home position.
        /// </summary>
        readonly List<Ghost> ghosts = new List<Ghost>();
        /// <summary>
        /// Named spawn points written by the floor builders. LoadFloor looks up its marker argument
        /// here and falls back to entranceDefault when the name is missing.
        /// </summary>
        readonly Dictionary<string, Vector2> markers = new Dictionary<string, Vector2>();
        /// <summary>
        /// Last position recorded for each Kind on this floor. AddInter writes it before the
        /// collected check, so CurrentGoal can still point at where an already taken item stood.
        /// </summary>
        readonly Dictionary<Kind, Vector2> spot = new Dictionary<Kind, Vector2>();
        /// <summary>
        /// Seconds until the next ambient whisper. Ambient counts it down, and LoadFloor resets it
        /// to a random 5 to 9 seconds.
        /// </summary>
        float whisperT = 7f;
        /// <summary>
        /// Delayed subtitle messages, each stored with the absolute Time.time at which it becomes
        /// due.
        /// </summary>
        readonly List<(float at, string s)> queue = new List<(float, string)>();

        public Player player;
        Camera cam;
        Light2D globalLight;
        Transform worldRoot;
        AudioSource aAmbient, aSfx;

        GameState state;
        Floor floor;
        bool introCard;
        int money;
        bool hasMatches, hasCandle, hasLantern, hasKey, hasPryBar;
        /// <summary>
        /// escape turns true once the basement centre is reached. escaped turns true only when the
        /// front door is used during escape, and after that ghosts are no longer spawned and
        /// OnCaught is ignored.
        /// </summary>
        bool shelfPushed, escape, escaped, centerReached;
        /// <summary>
        /// The floor builders set entranceDefault on every load. It serves as the fallback spawn,
        /// the respawn point and the origin of FloodCheck's fill.
        /// </summary>
        Vector2 entranceDefault, centerPos;

        // UI
        Text uObjective, uStatus, uPrompt, uWhisper, uSub, uTitle, uBody, uHint;
        GameObject overlay;
        Image uFade, uFlash;

        /// <summary>
        /// All of these count down in seconds each frame. invulnT is decremented in Update, shakeT
        /// in LateUpdate, and the other timers in HandleVisualTimers and Ambient.
        /// </summary>
        float invulnT, flashT, fadeT, subT, whisperFade;
        /// <summary>
        /// These flags drive the scripted run that starts when the "-shot" command-line argument is
        /// present. Each screenshot flag makes sure its capture happens only once.
        /// </summary>
        bool shotMode, shotDark, shotLit;
        float shotT;
        float shakeT, shakeAmp;

        /// <summary>
        /// The grid is 30 by 16 cells. Cell (x, y) is placed at world position (x, -y), so grid
        /// rows run downward on screen, and every conversion back to grid coordinates negates world
        /// y.
        /// </summary>
        const int W = 30, H = 16;

        /// <summary>
        /// Movement is allowed in Play, and also in Intro once the title card has been dismissed.
        /// </summary>
        public bool AllowMove => state == GameState.Play || (state == GameState.Intro && !introCard);
        public bool LanternRepel => player != null && player.lanternHeld;
        public bool Invuln => invulnT > 0f;

        // ------------------------------------------------------------------ boot
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void Boot() { new GameObject("GameRoot").AddComponent<GameRoot>(); }

        // ------------------------------------------------------------------
        void Awake()
        {
            I = this;
            Application.targetFrameRate = 60;
            Application.runInBackground = true;
            // The art, sound and material tables are built first because every later step reads
            // them: BuildAudio uses SfxGen.Drone, and Tile and AddInter use Art sprites and
            // Materials.Lit.
            Art.Build();
            SfxGen.Build();
            Materials.Build();
            // The order matters. BuildPostFX needs cam, LoadFloor moves player and cam, and
            // ShowCard writes to UI texts that BuildUI creates.
            BuildCamera();
            BuildPostFX();
            BuildAudio();
            BuildPlayer();
            BuildUI();
            LoadFloor(Floor.Ground, "START");
            ShowCard(StoryData.Title + "\n<size=22>" + StoryData.Subtitle + "</size>", StoryData.Intro, StoryData.IntroHint);
            introCard = true;
            state = GameState.Intro;
            // This is checked last, so the first ShotTick runs on the next Update, after the intro
            // card is already showing.
            shotMode = System.Array.IndexOf(System.Environment.GetCommandLineArgs(), "-shot") >= 0;
        }

        // ------------------------------------------------------------------ build
        void BuildCamera()
        {
            // The scene's main camera is reused if one exists. Otherwise a camera with an
            // AudioListener is created and tagged MainCamera.
            cam = Camera.main;
            if (cam == null)
            {
                var go = new GameObject("Main Camera"); go.tag = "MainCamera";
                cam = go.AddComponent<Camera>();
                go.AddComponent<AudioListener>();
            }
            cam.orthographic = true;
            // An orthographic size of 4.2 shows 8.4 world units, which is 8.4 tiles, from top to
            // bottom of the screen.
            cam.orthographicSize = 4.2f;
            cam.clearFlags = CameraClearFlags.SolidColor;
            cam.backgroundColor = new Color(0.010f, 0.010f, 0.020f);
            // This is the grid centre: (W-1)/2 = 14.5 and -(H-1)/2 = -7.5. LoadFloor snaps the
            // camera to the spawn point right afterwards.
            cam.transform.position = new Vector3(14.5f, -7.5f, -10f);

            var l2g = new GameObject("GlobalLight2D");
            globalLight = l2g.AddComponent<Light2D>();
            globalLight.lightType = Light2D.LightType.Global;
            globalLight.color = new Color(0.30f, 0.36f, 0.52f);
            // The global 2D light starts almost black. SetFloorLook later raises it slightly per
            // floor and tints it red during escape.
            globalLight.intensity = 0.010f;
        }

        void BuildPostFX()
        {
            // GetUniversalAdditionalCameraData comes from URP, so this step expects the Universal
            // Render Pipeline to be active.
            var add = cam.GetUniversalAdditionalCameraData();
            add.renderPostProcessing = true;
            add.antialiasing = AntialiasingMode.FastApproximateAntialiasing;

            var go = new GameObject("PostFX");
            var vol = go.AddComponent<Volume>();
            vol.isGlobal = true; vol.priority = 10f;
            // The profile is created in memory and assigned as sharedProfile, and each effect is
            // added with every overridden parameter active.
            var prof = ScriptableObject.CreateInstance<VolumeProfile>();
            vol.sharedProfile = prof;

            var bloom = prof.Add<Bloom>(true);
            bloom.threshold.Override(0.62f); bloom.intensity.Override(1.25f);
            bloom.scatter.Override(0.78f); bloom.tint.Override(new Color(1f, 0.82f, 0.6f));
            var vig = prof.Add<Vignette>(true);
            vig.intensity.Override(0.42f); vig.smoothness.Override(0.5f);
            vig.color.Override(new Color(0.02f, 0.01f, 0.02f));
            var ca = prof.Add<ColorAdjustments>(true);
            ca.postExposure.Override(0.10f); ca.contrast.Override(10f);
            ca.saturation.Override(-12f); ca.colorFilter.Override(new Color(1f, 0.96f, 0.88f));
            var wb = prof.Add<WhiteBalance>(true);
            wb.temperature.Override(-8f);
            var grain = prof.Add<FilmGrain>(true);
            grain.type.Override(FilmGrainLookup.Medium1);
            grain.intensity.Override(0.42f); grain.response.Override(0.7f);
            var chroma = prof.Add<ChromaticAberration>(true);
            chroma.intensity.Override(0.13f);
            var tm = prof.Add<Tonemapping>(true);
            tm.mode.Override(TonemappingMode.ACES);
        }

        void BuildAudio()
        {
            aAmbient = gameObject.AddComponent<AudioSource>();
            // The ambient drone loops from startup. All one-shot effects go through the second
            // source, aSfx.
            aAmbient.clip = SfxGen.Drone; aAmbient.loop = true; aAmbient.volume = 0.5f;
            aAmbient.Play();
            aSfx = gameObject.AddComponent<AudioSource>();
            aSfx.playOnAwake = false; aSfx.volume = 0.7f;
        }

        void BuildPlayer()
        {
            var go = new GameObject("Player");
            // With gravity off and rotation frozen, the top-down body moves only where Player
            // drives it. The 0.3 radius circle collides with the unit box colliders on wall tiles.
            var rb = go.AddComponent<Rigidbody2D>();
            rb.gravityScale = 0f; rb.freezeRotation = true;
            rb.interpolation = RigidbodyInterpolation2D.Interpolate;
            var col = go.AddComponent<CircleCollider2D>(); col.radius = 0.30f;
            player = go.AddComponent<Player>();
            // A warm point light is parented to the player and raised 0.3 units. Player receives
            // it through the lite field.
            var lgo = new GameObject("PlayerLight"); lgo.transform.SetParent(go.transform, false);
            lgo.transform.localPosition = new Vector3(0f, 0.3f, 0f);
            var l2 = lgo.AddComponent<Light2D>();
            l2.lightType = Light2D.LightType.Point;
            l2.color = new Color(1f, 0.74f, 0.45f);
            l2.intensity = 0.9f;
            l2.pointLightOuterRadius = 2.6f;
            l2.pointLightInnerRadius = 0.5f;
            l2.falloffIntensity = 0.5f;
            player.lite = l2;
        }

        void BuildUI()
        {
            var go = new GameObject("Canvas");
            var c = go.AddComponent<Canvas>(); c.renderMode = RenderMode.ScreenSpaceOverlay;
            var scaler = go.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            // The canvas scales from a 1280x720 reference, so every position and size given to Mk
            // and MkChild is in those reference pixels.
            scaler.referenceResolution = new Vector2(1280, 720);
            go.AddComponent<GraphicRaycaster>();
            var font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");

            uObjective = Mk(c, font, 22, new Color(0.85f, 0.82f, 0.72f), TextAnchor.UpperLeft, new Vector2(0, 1), new Vector2(0, 1), new Vector2(0, 1), new Vector2(20, -16), new Vector2(640, 60));
            uStatus = Mk(c, font, 20, new Color(0.80f, 0.74f, 0.50f), TextAnchor.UpperRight, new Vector2(1, 1), new Vector2(1, 1), new Vector2(1, 1), new Vector2(-20, -16), new Vector2(420, 40));
            // The whisper and subtitle texts start with zero alpha. HandleVisualTimers raises and
            // fades their alpha from whisperFade and subT.
            uWhisper = Mk(c, font, 18, new Color(0.60f, 0.65f, 0.75f, 0f), TextAnchor.LowerLeft, new Vector2(0, 0), new Vector2(0, 0), new Vector2(0, 0), new Vector2(20, 18), new Vector2(560, 60));
            uSub = Mk(c, font, 22, new Color(0.86f, 0.84f, 0.76f, 0f), TextAnchor.LowerCenter, new Vector2(0.5f, 0), new Vector2(0.5f, 0), new Vector2(0.5f, 0), new Vector2(0, 92), new Vector2(900, 120));
            uPrompt = Mk(c, font, 22, new Color(1f, 0.95f, 0.7f), TextAnchor.LowerCenter, new Vector2(0.5f, 0), new Vector2(0.5f, 0), new Vector2(0.5f, 0), new Vector2(0, 40), new Vector2(900, 40));

            // The overlay is a full-screen, 90% opaque panel holding the title, body and hint.
            // ShowCard shows it and CloseOverlay or DismissIntro hide it.
            overlay = new GameObject("Overlay"); overlay.transform.SetParent(c.transform, false);
            var orf = overlay.AddComponent<RectTransform>(); orf.anchorMin = Vector2.zero; orf.anchorMax = Vector2.one;
            orf.offsetMin = Vector2.zero; orf.offsetMax = Vector2.zero;
            var bg = overlay.AddComponent<Image>();
            bg.color = new Color(0.02f, 0.02f, 0.03f, 0.90f); bg.raycastTarget = false;
            uTitle = MkChild(overlay.transform, font, 40, new Color(0.88f, 0.85f, 0.74f), TextAnchor.UpperCenter, new Vector2(0.5f, 1), new Vector2(0, -70), new Vector2(1000, 140));
            uBody = MkChild(overlay.transform, font, 24, new Color(0.82f, 0.80f, 0.73f), TextAnchor.MiddleCenter, new Vector2(0.5f, 0.5f), new Vector2(0, 10), new Vector2(900, 460));
            uHint = MkChild(overlay.transform, font, 30, new Color(1f, 0.90f, 0.5f), TextAnchor.LowerCenter, new Vector2(0.5f, 0), new Vector2(0, 54), new Vector2(1000, 60));
            overlay.SetActive(false);

            // The fade and flash images are created after the overlay, and later UI siblings draw
            // on top. This lets them cover the cards as well as the world.
            uFade = FullImg(c, new Color(0, 0, 0, 0));
            uFlash = FullImg(c, new Color(1f, 0.95f, 0.8f, 0f));
        }

        /// <summary>
        /// Mk creates a non-raycast, rich-text Text directly under the canvas. Text wraps
        /// horizontally and overflows vertically, so long lines grow downward past the given height
        /// instead of being cut off.
        /// </summary>
        Text Mk(Canvas c, Font f, int size, Color col, TextAnchor a, Vector2 aMin, Vector2 aMax, Vector2 piv, Vector2 pos, Vector2 sz)
        {
            var go = new GameObject("T"); go.transform.SetParent(c.transform, false);
            var t = go.AddComponent<Text>(); t.font = f; t.fontSize = size; t.color = col; t.alignment = a;
            t.supportRichText = true; t.raycastTarget = false; t.horizontalOverflow = HorizontalWrapMode.Wrap;
            t.verticalOverflow = VerticalWrapMode.Overflow;
            var r = t.rectTransform; r.anchorMin = aMin; r.anchorMax = aMax; r.pivot = piv; r.anchoredPosition = pos; r.sizeDelta = sz;
            return t;
        }
        /// <summary>
        /// MkChild uses the same vector for both anchors and the pivot. For example, (0.5, 1) pins
        /// the text's top centre to the overlay's top centre, and pos offsets it from there.
        /// </summary>
        Text MkChild(Transform parent, Font f, int size, Color col, TextAnchor a, Vector2 anchor, Vector2 pos, Vector2 sz)
        {
            var go = new GameObject("T"); go.transform.SetParent(parent, false);
            var t = go.AddComponent<Text>(); t.font = f; t.fontSize = size; t.color = col; t.alignment = a;
            t.supportRichText = true; t.raycastTarget = false; t.horizontalOverflow = HorizontalWrapMode.Wrap;
            t.verticalOverflow = VerticalWrapMode.Overflow;
            var r = t.rectTransform; r.anchorMin = anchor; r.anchorMax = anchor; r.pivot = anchor; r.anchoredPosition = pos; r.sizeDelta = sz;
            return t;
        }
        /// <summary>
        /// FullImg makes an image stretched to all four canvas edges with zero offsets. Only its
        /// color alpha is animated afterwards.
        /// </summary>
        Image FullImg(Canvas c, Color col)
        {
            var go = new GameObject("Img"); go.transform.SetParent(c.transform, false);
            var im = go.AddComponent<Image>(); im.color = col; im.raycastTarget = false;
            var r = im.rectTransform; r.anchorMin = Vector2.zero; r.anchorMax = Vector2.one; r.offsetMin = Vector2.zero; r.offsetMax = Vector2.zero;
            return im;
        }

        // ------------------------------------------------------------------ floors
        void LoadFloor(Floor f, string marker)
        {
            floor = f;
            // Everything built for the previous floor hangs under worldRoot, so destroying it
            // removes every tile, interactable and ghost at once.
            if (worldRoot != null) Destroy(worldRoot.gameObject);
            worldRoot = new GameObject("World").transform;
            // These collections refer to objects under the old root or to the old layout, so they
            // are emptied before the builder refills them.
            inter.Clear(); ghosts.Clear(); markers.Clear(); spot.Clear();

            bool[,] walls = new bool[W, H];
            // Ground and Cellar are matched explicitly, and any other Floor value is built as the
            // basement maze.
            if (f == Floor.Ground) BuildGround(walls);
            else if (f == Floor.Cellar) BuildCellar(walls);
            else BuildBasement(walls);

            // Every cell gets a sprite. Walls use sorting order 0 with a collider, floors use
            // order -2 without one. The basement uses stone for both, while other floors alternate
            // two floor sprites in a checkerboard by (x + y) parity.
            for (int x = 0; x < W; x++)
                for (int y = 0; y < H; y++)
                {
                    if (walls[x, y])
                        Tile(x, y, f == Floor.Basement ? Art.Stone : Art.Wall, 0, true);
                    else
                        Tile(x, y, f == Floor.Basement ? Art.Stone : ((x + y) % 2 == 0 ? Art.Floor : Art.FloorAlt), -2, false);
                }

            // A marker that is null or missing from this floor's markers falls back to the
            // builder's entranceDefault.
            Vector2 spawn = marker != null && markers.ContainsKey(marker) ? markers[marker] : entranceDefault;
            player.transform.position = spawn;
            // The camera jumps straight to the spawn point instead of easing there across the
            // level, and LateUpdate takes over easing from the next frame.
            cam.transform.position = new Vector3(spawn.x, spawn.y, -10f);

            // The guide ghost was destroyed along with the old world, so one is recreated on every
            // load once the candle is lit.
            if (player.candleLit && !escaped) SpawnGuide();
            // During escape on Ground or Cellar, an entity appears at that floor's down connector.
            // That is (15, -13) next to the cellar door, or (23, -9) next to the hatch.
            if (escape && !escaped && f != Floor.Basement) SpawnEntity(DownConnector(f));

            SetFloorLook();
            // FloodCheck runs after the builder has placed all interactables, so it can warn about
            // any that sit outside the entrance's reachable region.
            FloodCheck(walls);
            whisperT = Random.Range(5f, 9f);
        }

        /// <summary>
        /// Tile places one cell sprite under worldRoot. Both flip tests reduce to the parity of x +
        /// y because 5, 7, 11 and 13 are odd. For example, x=1 and y=2 give 33 and 27, both odd, so
        /// neither flip happens, and each tile is flipped on both axes or on neither.
        /// </summary>
        void Tile(int x, int y, Sprite s, int order, bool collide)
        {
            var go = new GameObject("t");
            go.transform.SetParent(worldRoot);
            go.transform.position = new Vector3(x, -y, 0);
            var sr = go.AddComponent<SpriteRenderer>();
            sr.sprite = s; sr.sortingOrder = order; sr.sharedMaterial = Materials.Lit;
            sr.flipX = ((x * 7 + y * 13) & 1) == 0;
            sr.flipY = ((x * 5 + y * 11) & 1) == 0;
            if (collide) go.AddComponent<BoxCollider2D>().size = Vector2.one;
        }

        /// <summary>
        /// Only these kinds are recorded in collected and are never rebuilt after Consume. Doors,
        /// the shelf, the hatch and stairs always reappear.
        /// </summary>
        static bool OneTime(Kind k) =>
            k == Kind.Loot || k == Kind.Note || k == Kind.Candle || k == Kind.Lantern ||
            k == Kind.Matches || k == Kind.CellarKey || k == Kind.PryBar;

        /// <summary>
        /// AddInter records the position in spot, builds an id such as "Ground:3:4" from floor and
        /// grid cell, and returns null without creating anything if a one-time item with that id
        /// was already taken. Otherwise it creates a scaled, lit sprite with an Interactable and
        /// adds it to inter.
        /// </summary>
        Interactable AddInter(Kind k, int x, int y, int payload = 0, float range = 1.3f, bool icon = false)
        {
            spot[k] = new Vector2(x, -y);
            string id = $"{(int)floor}:{x}:{y}";
            if (OneTime(k) && collected.Contains(id)) return null;
            var go = new GameObject(k.ToString());
            go.transform.SetParent(worldRoot);
            go.transform.position = new Vector3(x, -y, 0);
            var sr = go.AddComponent<SpriteRenderer>();
            sr.sprite = SpriteFor(k);
            sr.sortingOrder = 10;
            sr.sharedMaterial = Materials.Lit;
            go.transform.localScale = Vector3.one * ScaleFor(k);
            var it = go.AddComponent<Interactable>();
            it.kind = k; it.payload = payload; it.id = id; it.range = range; it.introIcon = icon;
            inter.Add(it);
            return it;
        }

        /// <summary>
        /// The two door kinds share a sprite, and any kind not listed falls back to the loot
        /// sprite.
        /// </summary>
        Sprite SpriteFor(Kind k)
        {
            switch (k)
            {
                case Kind.Matches: return Art.Matches;
                case Kind.Candle: return Art.Candle;
                case Kind.Lantern: return Art.Lantern;
                case Kind.Loot: return Art.Loot;
                case Kind.Note: return Art.Note;
                case Kind.CellarKey: return Art.Key;
                case Kind.PryBar: return Art.PryBar;
                case Kind.CellarDoor: return Art.Door;
                case Kind.Hatch: return Art.Hatch;
                case Kind.Shelf: return Art.Shelf;
                case Kind.FrontDoor: return Art.Door;
                case Kind.UpStairs: return Art.Up;
                default: return Art.Loot;
            }
        }

        /// <summary>
        /// Doors, the hatch, the shelf and stairs are drawn at full tile size, and pickups are
        /// shrunk to 70%.
        /// </summary>
        float ScaleFor(Kind k)
        {
            switch (k) { case Kind.CellarDoor: case Kind.FrontDoor: case Kind.Hatch: case Kind.Shelf: case Kind.UpStairs: return 1.0f; default: return 0.70f; }
        }

        /// <summary>
        /// CreateGhost places the sprite on a child "vis" object under the ghost, so Ghost can move
        /// the visual separately. The starting position is stored as home, which Respawn restores.
        /// </summary>
        Ghost CreateGhost(GhostMode m, Vector2 wpos, float speed)
        {
            var go = new GameObject("Ghost_" + m);
            go.transform.SetParent(worldRoot);
            go.transform.position = wpos;
            var g = go.AddComponent<Ghost>();
            g.mode = m; g.home = wpos; g.speed = speed;
            var vis = new GameObject("vis"); vis.transform.SetParent(go.transform, false);
            var sr = vis.AddComponent<SpriteRenderer>();
            sr.sprite = m == GhostMode.Entity ? Art.Entity : (m == GhostMode.Guide ? Art.Guide : Art.Ghost);
            // Order 30 keeps ghosts above tiles (order 0) and interactables (order 10).
            sr.sortingOrder = 30; sr.sharedMaterial = Materials.Unlit;
            g.vis = vis.transform; g.sr = sr;
            ghosts.Add(g);
            return g;
        }

        void SpawnEntity(Vector2 w) => CreateGhost(GhostMode.Entity, w, 3f);
        void AddGhost(GhostMode m, int x, int y, float sp) => CreateGhost(m, new Vector2(x, -y), sp);
        void SpawnGuide()
        {
            // The guide appears just up and to the right of the player with speed 0. It receives
            // the CurrentGoal method itself rather than a fixed position, so each call returns the
            // goal for the current flags.
            var g = CreateGhost(GhostMode.Guide, (Vector2)player.transform.position + new Vector2(0.6f, 0.6f), 0f);
            g.guideTarget = CurrentGoal;
        }
        Vector2 DownConnector(Floor f) => f == Floor.Ground ? new Vector2(15f, -13f) : new Vector2(23f, -9f);

        // ---- level builders ----
        void Wall(bool[,] w, int x, int y, int ww, int hh) { for (int a = x; a < x + ww; a++) for (int b = y; b < y + hh; b++) if (a > 0 && a < W - 1 && b > 0 && b < H - 1) w[a, b] = true; }
        /// <summary>
        /// Border marks the outer ring of cells as walls. Wall only fills interior cells, so the
        /// two never overlap.
        /// </summary>
        void Border(bool[,] w) { for (int x = 0; x < W; x++) { w[x, 0] = true; w[x, H - 1] = true; } for (int y = 0; y < H; y++) { w[0, y] = true; w[W - 1, y] = true; } }

        /// <summary>
        /// Coordinates below are grid cells, with y counting downward. A marker like "D" (15, -12)
        /// is already in world form, one cell above the cellar door at (15, 13).
        /// </summary>
        void BuildGround(bool[,] w)
        {
            Border(w);
            Wall(w, 8, 5, 1, 3); Wall(w, 11, 5, 4, 1); Wall(w, 18, 6, 1, 3); Wall(w, 22, 7, 3, 1);
            Wall(w, 8, 10, 5, 1); Wall(w, 20, 10, 1, 3);
            entranceDefault = new Vector2(4, -3);
            markers["START"] = new Vector2(4, -3);
            markers["D"] = new Vector2(15, -12);

            AddInter(Kind.Matches, 3, 4, 0, 1.2f, true);
            AddInter(Kind.Candle, 6, 4, 0, 1.2f, true);
            AddInter(Kind.CellarKey, 25, 3, 0, 1.3f, false);
            AddInter(Kind.PryBar, 26, 12, 0, 1.3f, false);
            AddInter(Kind.CellarDoor, 15, 13, 0, 1.3f, false);
            AddInter(Kind.FrontDoor, 1, 8, 0, 1.4f, false);
            AddInter(Kind.Note, 10, 9, 1, 1.3f, false);
            AddInter(Kind.Note, 21, 4, 2, 1.3f, false);
            AddInter(Kind.Note, 6, 12, 3, 1.3f, false);
            // Each loot entry's index is its payload, and LootEntry uses it as an index into the
            // Ground loot table. Eight spots read indices 0 to 7.
            int[,] loot = { { 12, 3 }, { 22, 3 }, { 9, 6 }, { 24, 8 }, { 5, 9 }, { 17, 9 }, { 13, 12 }, { 22, 11 } };
            for (int i = 0; i < loot.GetLength(0); i++) AddInter(Kind.Loot, loot[i, 0], loot[i, 1], i, 1.3f, false);
        }

        void BuildCellar(bool[,] w)
        {
            Border(w);
            Wall(w, 9, 4, 1, 4); Wall(w, 9, 4, 5, 1); Wall(w, 16, 8, 4, 1); Wall(w, 12, 11, 5, 1);
            entranceDefault = new Vector2(4, -3);
            markers["U"] = new Vector2(5, -3);
            markers["H"] = new Vector2(21, -9);

            AddInter(Kind.UpStairs, 4, 3, 0, 1.3f, false);
            AddInter(Kind.Lantern, 24, 12, 0, 1.3f, false);
            AddInter(Kind.Shelf, 24, 9, 0, 1.3f, false);
            // The hatch exists only after the shelf has been pushed. On the push itself, Interact
            // adds it directly because this builder does not run again until the next load.
            if (shelfPushed) AddInter(Kind.Hatch, 23, 9, 0, 1.3f, false);
            AddInter(Kind.Note, 6, 7, 4, 1.3f, false);
            AddInter(Kind.Note, 16, 3, 5, 1.3f, false);
            int[,] loot = { { 5, 5 }, { 22, 7 }, { 14, 11 } };
            for (int i = 0; i < loot.GetLength(0); i++) AddInter(Kind.Loot, loot[i, 0], loot[i, 1], i, 1.3f, false);
            // After escaping, the wraith is not rebuilt on later visits.
            if (!escaped) AddGhost(GhostMode.Wraith, 18, 5, 2.3f);
        }

        /// <summary>
        /// BuildBasement carves a maze, then opens a 5x3 central room at columns 13 to 17 and rows
        /// 6 to 8, plus the cells (1, 1) and (2, 1) next to the stairs.
        /// </summary>
        void BuildBasement(bool[,] w)
        {
            GenMaze(w);
            for (int x = 13; x <= 17; x++) for (int y = 6; y <= 8; y++) w[x, y] = false;
            for (int x = 1; x <= 2; x++) w[x, 1] = false;
            entranceDefault = new Vector2(1, -1);
            markers["U"] = new Vector2(1, -1);
            centerPos = new Vector2(15, -7);

            AddInter(Kind.UpStairs, 1, 1, 0, 1.3f, false);

            var bodies = new GameObject("Bodies");
            bodies.transform.SetParent(worldRoot);
            bodies.transform.position = centerPos;
            bodies.transform.localScale = Vector3.one * 1.5f;
            var bsr = bodies.AddComponent<SpriteRenderer>();
            bsr.sprite = Art.Bodies; bsr.sortingOrder = 5; bsr.sharedMaterial = Materials.Lit;

            // distribute content across open cells, ordered by distance from the entrance
            var open = new List<Vector2Int>();
            // Open cells are collected outside the centre block (columns 12 to 18, rows 5 to 9)
            // and the entrance corner, so notes, loot and wraiths land in corridors.
            for (int x = 2; x < W - 1; x++)
                for (int y = 1; y < H - 1; y++)
                    if (!w[x, y] && !(x >= 12 && x <= 18 && y >= 5 && y <= 9) && !(x <= 3 && y <= 2))
                        open.Add(new Vector2Int(x, y));
            // The sort is by Manhattan distance from the entrance cell (1, 1), so a fraction in
            // Place means "that far along" from nearest to farthest.
            open.Sort((p, q) => (Mathf.Abs(p.x - 1) + Mathf.Abs(p.y - 1)).CompareTo(Mathf.Abs(q.x - 1) + Mathf.Abs(q.y - 1)));
            // Place picks the open cell at fraction frac of the sorted list. With 80 cells, 0.45
            // gives index 36. The clamp keeps frac * Count in range, and an empty list places
            // nothing.
            void Place(float frac, System.Action<int, int> place)
            {
                if (open.Count == 0) return;
                var p = open[Mathf.Clamp((int)(frac * open.Count), 0, open.Count - 1)];
                place(p.x, p.y);
            }
            Place(0.45f, (x, y) => AddInter(Kind.Note, x, y, 6, 1.3f, false));
            Place(0.75f, (x, y) => AddInter(Kind.Note, x, y, 7, 1.3f, false));
            Place(0.30f, (x, y) => AddInter(Kind.Loot, x, y, 0, 1.3f, false));
            Place(0.88f, (x, y) => AddInter(Kind.Loot, x, y, 1, 1.3f, false));
            if (!escaped)
            {
                Place(0.55f, (x, y) => AddGhost(GhostMode.Wraith, x, y, 2.5f));
                Place(0.68f, (x, y) => AddGhost(GhostMode.Wraith, x, y, 2.5f));
            }
        }

        /// <summary>
        /// GenMaze is a depth-first backtracker. It fills the grid, starts at (1, 1) and moves two
        /// cells at a time into solid cells, carving the cell in between. Only odd coordinates
        /// become rooms, so column 28 and row 14 stay solid next to the border. The fixed seed
        /// gives the same maze on every load.
        /// </summary>
        void GenMaze(bool[,] w)
        {
            for (int x = 0; x < W; x++) for (int y = 0; y < H; y++) w[x, y] = true;
            var rng = new System.Random(20260611);
            var stack = new Stack<Vector2Int>();
            var cur = new Vector2Int(1, 1);
            w[cur.x, cur.y] = false; stack.Push(cur);
            int[] dx = { 0, 0, 2, -2 }, dy = { 2, -2, 0, 0 };
            while (stack.Count > 0)
            {
                var c = stack.Peek();
                var opts = new List<int>();
                for (int d = 0; d < 4; d++)
                {
                    int nx = c.x + dx[d], ny = c.y + dy[d];
                    if (nx >= 1 && nx <= W - 2 && ny >= 1 && ny <= H - 2 && w[nx, ny]) opts.Add(d);
                }
                if (opts.Count == 0) { stack.Pop(); continue; }
                int d2 = opts[rng.Next(opts.Count)];
                // Halving the step (0 or ±1) gives the wall cell between the current room and the
                // new one, which is opened to link them.
                w[c.x + dx[d2] / 2, c.y + dy[d2] / 2] = false;
                w[c.x + dx[d2], c.y + dy[d2]] = false;
                stack.Push(new Vector2Int(c.x + dx[d2], c.y + dy[d2]));
            }
        }

        // flood fill from entrance; warns about unreachable interactables (log only, does not strand)
        void FloodCheck(bool[,] w)
        {
            var vis = new bool[W, H];
            var q = new Queue<Vector2Int>();
            var p0 = new Vector2Int(Mathf.RoundToInt(entranceDefault.x), Mathf.RoundToInt(-entranceDefault.y));
            if (p0.x < 0 || p0.x >= W || p0.y < 0 || p0.y >= H || w[p0.x, p0.y])
            { Debug.LogWarning($"[PELRITO] entrance blocked on {floor}"); return; }
            vis[p0.x, p0.y] = true; q.Enqueue(p0);
            int[] dx = { 1, -1, 0, 0 }, dy = { 0, 0, 1, -1 };
            while (q.Count > 0)
            {
                var c = q.Dequeue();
                for (int d = 0; d < 4; d++)
                {
                    int nx = c.x + dx[d], ny = c.y + dy[d];
                    if (nx < 0 || nx >= W || ny < 0 || ny >= H || vis[nx, ny]) continue;
                    if (w[nx, ny]) continue;
                    vis[nx, ny] = true; q.Enqueue(new Vector2Int(nx, ny));
                }
            }
            foreach (var it in inter)
            {
                int x = Mathf.RoundToInt(it.transform.position.x);
                int y = Mathf.RoundToInt(-it.transform.position.y);
                if (x >= 0 && x < W && y >= 0 && y < H && !vis[x, y])
                    Debug.LogWarning($"[PELRITO] unreachable {it.kind} at {x},{y} on {floor}");
            }
        }

        // ------------------------------------------------------------------ loop
        void Update()
        {
            // invulnT counts down here regardless of state. Invuln stays true until it drops to 0
            // or below.
            if (invulnT > 0f) invulnT -= Time.deltaTime;
            if (shotMode) ShotTick();

            // Visual timers and queued messages advance in every state, so fades and delayed lines
            // keep running behind overlays.
            HandleVisualTimers();
            ProcessQueue();

            var kb = Keyboard.current;
            // Without a keyboard, all three flags stay false and no key actions fire.
            bool e = kb != null && kb.eKey.wasPressedThisFrame;
            bool esc = kb != null && kb.escapeKey.wasPressedThisFrame;
            bool r = kb != null && kb.rKey.wasPressedThisFrame;

            switch (state)
            {
                case GameState.Intro:
                    // While the intro card is shown, only E does anything, and it just hides the
                    // card. After that, Intro behaves like Play until TryLight switches the state
                    // to Play.
                    if (introCard) { if (e) DismissIntro(); }
                    else { InteractScan(e); Ambient(StoryData.WhispersAmbient, 12f, 20f); }
                    break;
                case GameState.Play:
                    InteractScan(e);
                    // The reveal triggers once when the player comes within 2.2 units of the
                    // basement centre, and centerReached stops it from repeating.
                    if (floor == Floor.Basement && !centerReached && Vector2.Distance(player.transform.position, centerPos) < 2.2f)
                        CenterReveal();
                    // During escape, whispers switch to the entity pool and come every 4 to 8
                    // seconds instead of every 12 to 20.
                    Ambient(escape ? StoryData.EntityWhispers : StoryData.WhispersAmbient, escape ? 4f : 12f, escape ? 8f : 20f);
                    break;
                case GameState.Reading:
                    if (e || esc) CloseOverlay(GameState.Play);
                    break;
                case GameState.Dead:
                    if (e) Respawn();
                    break;
                case GameState.Won:
                    // On the win card, R restarts and Esc quits the application.
                    if (r) Restart(); else if (esc) Quit();
                    break;
            }
            UpdateHud();
        }

        /// <summary>
        /// The camera follows in LateUpdate, after movement for the frame has happened. The camera
        /// is aimed ahead of the player's velocity, clamped so the view stays inside the grid, and
        /// eased toward that target.
        /// </summary>
        void LateUpdate()
        {
            if (player == null || cam == null) return;
            if (shakeT > 0f) shakeT -= Time.deltaTime;
            // Velocity is capped at 5 before scaling, so the look-ahead never exceeds 5 × 0.22 =
            // 1.1 units.
            Vector2 lead = Vector2.ClampMagnitude(player.Vel, 5f) * 0.22f;
            float halfH = cam.orthographicSize, halfW = halfH * cam.aspect;
            // With a 16:9 view, halfW is 4.2 × 1.78 ≈ 7.47, so x is clamped to about 7.47 to 21.53
            // and y to -10.8 to -4.2. If the view is wider or taller than the grid, that axis is
            // centred instead.
            float minX = halfW, maxX = W - 1 - halfW, minY = -(H - 1) + halfH, maxY = -halfH;
            Vector3 target = player.transform.position + new Vector3(lead.x, lead.y, 0f);
            float tx = minX <= maxX ? Mathf.Clamp(target.x, minX, maxX) : (W - 1) / 2f;
            float ty = minY <= maxY ? Mathf.Clamp(target.y, minY, maxY) : -(H - 1) / 2f;
            // Each frame covers Time.deltaTime × 6.5 of the remaining distance. At 60 fps that is
            // about 11%, giving a smooth follow that slows near the target.
            Vector3 desired = Vector3.Lerp(cam.transform.position, new Vector3(tx, ty, -10f), Time.deltaTime * 6.5f);
            if (shakeT > 0f)
            {
                // Shake strength falls linearly from shakeAmp to 0 over 0.4 seconds. Perlin values
                // minus 0.5, times 2, give an offset of up to ±amp on each axis.
                float amp = shakeAmp * (shakeT / 0.4f);
                desired += new Vector3(Mathf.PerlinNoise(Time.time * 34f, 1f) - 0.5f, Mathf.PerlinNoise(2f, Time.time * 34f) - 0.5f, 0f) * amp * 2f;
            }
            cam.transform.position = desired;
        }

        /// <summary>
        /// A new shake replaces the current one and restarts the 0.4-second decay, even if it is
        /// weaker.
        /// </summary>
        public void Shake(float amp) { shakeAmp = amp; shakeT = 0.4f; }

        // ---- interactions ----
        void InteractScan(bool ePressed)
        {
            // InteractScan picks the closest interactable within its own range. The starting
            // distance of 999 just means none has been found yet, and destroyed entries compare
            // equal to null and are skipped.
            Interactable best = null; float bd = 999f;
            foreach (var it in inter)
            {
                if (it == null) continue;
                float d = Vector2.Distance(it.transform.position, player.transform.position);
                if (d < it.range && d < bd) { bd = d; best = it; }
            }
            nearest = best;
            // The prompt is cleared on any frame with nothing in range, so it disappears as soon
            // as the player walks away.
            uPrompt.text = nearest != null ? PromptFor(nearest) : "";
            if (nearest != null && ePressed) Interact(nearest);
        }

        /// <summary>
        /// This is the result of the last scan. It is only read inside InteractScan right after
        /// being set.
        /// </summary>
        Interactable nearest;

        /// <summary>
        /// The cellar door, hatch and front door prompts change with hasKey, hasPryBar and escape,
        /// so they show whether the action will succeed.
        /// </summary>
        string PromptFor(Interactable it)
        {
            switch (it.kind)
            {
                case Kind.Matches: return "[E] take the matches";
                case Kind.Candle: return "[E] take the candle";
                case Kind.Lantern: return "[E] take the lantern";
                case Kind.Loot: return "[E] take it";
                case Kind.Note: return "[E] read";
                case Kind.CellarKey: return "[E] take the key";
                case Kind.PryBar: return "[E] take the pry bar";
                case Kind.CellarDoor: return hasKey ? "[E] unlock the cellar" : "[E] (locked — need a key)";
                case Kind.Shelf: return "[E] move the shelving";
                case Kind.Hatch: return hasPryBar ? "[E] pry the hatch" : "[E] (bolted — need a pry bar)";
                case Kind.FrontDoor: return escape ? "[E] OUT" : "[E] (it won't open)";
                case Kind.UpStairs: return "[E] go up";
            }
            return "[E]";
        }

        void Interact(Interactable it)
        {
            switch (it.kind)
            {
                case Kind.Matches:
                    hasMatches = true; Consume(it);
                    Toast(StoryData.MatchesLine, 3.2f); Sfx(SfxGen.Pickup);
                    // TryLight runs after either pickup. Whichever of matches or candle is taken
                    // second lights the candle, and the first call returns early.
                    TryLight(); break;
                case Kind.Candle:
                    hasCandle = true; Consume(it);
                    Toast(StoryData.CandleLine, 3.2f); Sfx(SfxGen.Pickup);
                    TryLight(); break;
                case Kind.Lantern:
                    hasLantern = true; player.hasLantern = true; Consume(it);
                    Toast(StoryData.LanternLine, 5f);
                    Sfx(SfxGen.Pickup); break;
                case Kind.CellarKey:
                    hasKey = true; Consume(it);
                    Toast(StoryData.KeyLine, 3.2f); Sfx(SfxGen.Pickup); break;
                case Kind.PryBar:
                    hasPryBar = true; Consume(it);
                    Toast(StoryData.PryBarLine, 3.2f); Sfx(SfxGen.Pickup); break;
                case Kind.Loot:
                    // The loot payload indexes the current floor's loot table. Its cost is added
                    // to money before the item is consumed.
                    var ld = LootEntry(it.payload); money += ld.cost; Consume(it);
                    Toast(ld.name + "  (+$" + ld.cost + ")", 3.2f); Sfx(SfxGen.Pickup); break;
                case Kind.Note:
                    // Notes are not consumed, so they can be reread. notesRead is a set, so each
                    // payload counts once toward the page total.
                    notesRead.Add(it.payload); OpenReading(it.payload); break;
                case Kind.CellarDoor:
                    if (!hasKey) { Toast(StoryData.CellarLockedLine, 3.2f); break; }
                    Toast(StoryData.CellarOpenLine, 3.2f);
                    Transition(Floor.Cellar, "U"); break;
                case Kind.UpStairs:
                    // Going up from the cellar lands at "D" beside the cellar door, and going up
                    // from the basement lands at "H" beside the hatch.
                    if (floor == Floor.Cellar) Transition(Floor.Ground, "D");
                    else if (floor == Floor.Basement) Transition(Floor.Cellar, "H");
                    break;
                case Kind.Shelf:
                    if (!shelfPushed)
                    {
                        shelfPushed = true;
                        Toast(StoryData.ShelfLine, 4f);
                        // The hatch is added to the live floor immediately. BuildCellar recreates
                        // it on later loads because shelfPushed stays true.
                        AddInter(Kind.Hatch, 23, 9, 0, 1.3f, false);
                        Sfx(SfxGen.Boom);
                    }
                    break;
                case Kind.Hatch:
                    if (!hasPryBar) { Toast(StoryData.HatchStuckLine, 3.2f); break; }
                    Toast(StoryData.HatchOpenLine, 3.2f);
                    Sfx(SfxGen.Boom);
                    Transition(Floor.Basement, "U"); break;
                case Kind.FrontDoor:
                    if (!escape) { Toast(StoryData.FrontDoorLockedLine, 3.2f); break; }
                    // Using the front door during escape sets escaped before Win. That stops
                    // OnCaught, and no ghosts are built on any later floor load.
                    escaped = true; Toast(StoryData.FrontDoorOpenLine, 3.2f); Win(); break;
            }
        }

        /// <summary>
        /// Consume records the id first, so a later LoadFloor skips this item, then removes it from
        /// inter and destroys the object. Doors and stairs never come here.
        /// </summary>
        void Consume(Interactable it)
        {
            collected.Add(it.id);
            inter.Remove(it);
            if (it != null) Destroy(it.gameObject);
        }

        (string name, int cost) LootEntry(int i)
        {
            var list = floor == Floor.Ground ? StoryData.LootGround : floor == Floor.Cellar ? StoryData.LootCellar : StoryData.LootBasement;
            return i >= 0 && i < list.Length ? list[i] : ("Trinket", 25);
        }

        /// <summary>
        /// TryLight does nothing once the candle is lit or until both items are held. The first
        /// success flashes the screen, ends Intro by setting Play, brightens the ground floor and
        /// spawns the guide.
        /// </summary>
        void TryLight()
        {
            if (player.candleLit) return;
            if (!(hasMatches && hasCandle)) return;
            player.candleLit = true;
            Sfx(SfxGen.Match);
            flashT = 0.7f;
            Toast(StoryData.RevealLine, 5.5f);
            state = GameState.Play;
            SetFloorLook();
            SpawnGuide();
        }

        /// <summary>
        /// CenterReveal runs once. Setting escape changes whispers, the light colour, prompts, the
        /// guide's goal and the objective, and makes LoadFloor spawn entities on the upper floors.
        /// Payload 8 is marked read here without a physical note, and two follow-up lines are
        /// queued 3.8 and 7.6 seconds later.
        /// </summary>
        void CenterReveal()
        {
            centerReached = true;
            escape = true;
            notesRead.Add(8);
            Sfx(SfxGen.Sting);
            Shake(0.55f);
            Toast(StoryData.CenterRevealLine, 4f);
            QueueMsg(3.8f, StoryData.EntityManifestLine);
            QueueMsg(7.6f, StoryData.VictimsFreedLine);
            SpawnEntity(centerPos + new Vector2(0.4f, -0.6f));
            SetFloorLook();
        }

        /// <summary>
        /// The floor is rebuilt first, then the screen is set fully black and fades out over 0.55
        /// seconds, so the rebuild is hidden. Every transition leaves the game in Play.
        /// </summary>
        void Transition(Floor f, string marker)
        {
            LoadFloor(f, marker);
            fadeT = 0.55f;
            uFade.color = new Color(0, 0, 0, 1);
            state = GameState.Play;
        }

        /// <summary>
        /// A catch only counts in Play or Intro and never after escaping. The entity has its own
        /// line, and other ghosts pick a random one from DeathLines.
        /// </summary>
        public void OnCaught(bool byEntity)
        {
            if (state != GameState.Play && state != GameState.Intro) return;
            if (escaped) return;
            state = GameState.Dead;
            string line = byEntity ? StoryData.DeathByEntity : StoryData.DeathLines[Random.Range(0, StoryData.DeathLines.Length)];
            Sfx(SfxGen.Boom);
            Shake(0.7f);
            ShowCard("<size=30>—</size>", line, StoryData.DeadHint);
        }

        /// <summary>
        /// Respawn keeps the current floor and all progress. The player goes to this floor's
        /// entranceDefault, every ghost returns home, and 1.8 seconds of invulnerability plus a
        /// short flash follow.
        /// </summary>
        void Respawn()
        {
            CloseOverlay(GameState.Play);
            player.transform.position = entranceDefault;
            foreach (var g in ghosts) if (g != null) g.transform.position = g.home;
            invulnT = 1.8f; flashT = 0.3f;
        }

        void Win()
        {
            state = GameState.Won;
            Sfx(SfxGen.Free);
            // The summary reports money and how many distinct pages were read out of 8. The bonus
            // text is added only when all 8 payloads are in notesRead.
            string s = "You burst from Greveholm as the sky goes grey, and the door slams the cold back inside.\n\nThe valuables will fetch $" + money + ".\nFive of the lost are free of its heart.\nYou read " + notesRead.Count + " of 8 pages of the truth.";
            if (notesRead.Count >= 8) s += StoryData.WinAllNotes;
            ShowCard(StoryData.WinTitle, s, StoryData.WinHint);
        }

        /// <summary>
        /// Restart resets every progress flag and the collected set, so all pickups reappear, then
        /// rebuilds the ground floor and shows the intro card again, as Awake does.
        /// </summary>
        void Restart()
        {
            money = 0; notesRead.Clear(); collected.Clear();
            hasMatches = hasCandle = hasLantern = hasKey = hasPryBar = false;
            shelfPushed = escape = escaped = centerReached = false;
            player.candleLit = false; player.hasLantern = false;
            CloseOverlay(GameState.Intro);
            LoadFloor(Floor.Ground, "START");
            ShowCard(StoryData.Title + "\n<size=22>" + StoryData.Subtitle + "</size>", StoryData.Intro, StoryData.IntroHint);
            introCard = true;
            state = GameState.Intro;
        }

        void Quit() { Application.Quit(); }

        // ---- overlays ----
        void ShowCard(string title, string body, string hint)
        {
            overlay.SetActive(true);
            uTitle.text = title; uBody.text = body; uHint.text = hint; uPrompt.text = "";
        }
        /// <summary>
        /// CloseOverlay hides the card and sets the next state together, so input handling switches
        /// on the next Update.
        /// </summary>
        void CloseOverlay(GameState next) { overlay.SetActive(false); state = next; }
        void OpenReading(int id)
        {
            state = GameState.Reading;
            // The note payload is used directly as an index into NoteTitles and Notes.
            ShowCard(StoryData.NoteTitles[id], StoryData.Notes[id], "[E] close");
        }
        /// <summary>
        /// DismissIntro hides the card but leaves the state as Intro, and AllowMove becomes true
        /// through introCard being false.
        /// </summary>
        void DismissIntro() { overlay.SetActive(false); introCard = false; }

        /// <summary>
        /// A new toast replaces the current text. Its alpha is Clamp01(subT), so it stays fully
        /// visible until the last second and then fades out.
        /// </summary>
        void Toast(string s, float dur = 3.2f) { uSub.text = s; subT = dur; }
        /// <summary>
        /// The due time is stored as an absolute time. For example, a 3.8-second delay queued at
        /// time 100 shows at or after time 103.8.
        /// </summary>
        void QueueMsg(float delay, string s) { queue.Add((Time.time + delay, s)); }
        void ProcessQueue()
        {
            // Iterating backwards lets RemoveAt drop due entries without skipping the next one.
            for (int i = queue.Count - 1; i >= 0; i--)
                if (Time.time >= queue[i].at) { Toast(queue[i].s, 4f); queue.RemoveAt(i); }
        }
        /// <summary>
        /// When the countdown expires, Ambient picks a random line from the pool, restarts the
        /// countdown within [min, max), shows the line for 4.5 seconds and plays the whisper clip
        /// if it exists.
        /// </summary>
        void Ambient(string[] pool, float min, float max)
        {
            whisperT -= Time.deltaTime;
            if (whisperT <= 0f)
            {
                whisperT = Random.Range(min, max);
                uWhisper.text = pool[Random.Range(0, pool.Length)];
                whisperFade = 4.5f;
                if (SfxGen.Whisper) aSfx.PlayOneShot(SfxGen.Whisper, 0.5f);
            }
        }

        void HandleVisualTimers()
        {
            // Flash alpha scales with the time left, at 90% peak. A flash of 0.7 starts at 0.9,
            // and Respawn's 0.3 starts at about 0.39.
            if (flashT > 0f) { flashT -= Time.deltaTime; uFlash.color = new Color(1f, 0.95f, 0.8f, Mathf.Clamp01(flashT / 0.7f) * 0.9f); }
            else uFlash.color = new Color(1f, 0.95f, 0.8f, 0);
            // Fade alpha is flashT-style: fadeT / 0.55, so it starts fully black right after a
            // transition. When fadeT has run out, alpha is forced to 0 except in Dead, where it is
            // left at its last value.
            if (fadeT > 0f) { fadeT -= Time.deltaTime; uFade.color = new Color(0, 0, 0, Mathf.Clamp01(fadeT / 0.55f)); }
            else if (state != GameState.Dead) uFade.color = new Color(0, 0, 0, 0);
            if (subT > 0f) { subT -= Time.deltaTime; var c = uSub.color; uSub.color = new Color(c.r, c.g, c.b, Mathf.Clamp01(subT)); }
            else { var c = uSub.color; uSub.color = new Color(c.r, c.g, c.b, 0); }
            // The whisper line is fully visible until its last second, then fades to 0, and its
            // peak alpha is 0.8.
            if (whisperFade > 0f) { whisperFade -= Time.deltaTime; var c = uWhisper.color; uWhisper.color = new Color(c.r, c.g, c.b, Mathf.Clamp01(whisperFade) * 0.8f); }
            if (overlay != null && overlay.activeSelf && uHint != null)
            {
                // While any card is shown, the hint's alpha pulses between 0.1 and 1.0 and its
                // scale between 0.95 and 1.05, in step with each other.
                float pulse = 0.55f + 0.45f * Mathf.Sin(Time.time * 3.4f);
                var c = uHint.color; uHint.color = new Color(c.r, c.g, c.b, pulse);
                uHint.transform.localScale = Vector3.one * (1f + 0.05f * Mathf.Sin(Time.time * 3.4f));
            }
        }

        /// <summary>
        /// The status line is rebuilt every frame from money, the page count and the lantern flag.
        /// </summary>
        void UpdateHud()
        {
            uStatus.text = "$" + money + "    pages " + notesRead.Count + "/8" + (player.hasLantern ? "    [F] lantern" : "");
            // The objective is chosen from floor and flags in Intro and Play. It is blanked for
            // overlay states and left unchanged in any other case.
            if (state == GameState.Intro && !introCard) uObjective.text = StoryData.ObjFindLight;
            else if (state == GameState.Play)
            {
                if (floor == Floor.Ground) uObjective.text = player.candleLit ? StoryData.ObjAct1 : StoryData.ObjFindLight;
                else if (floor == Floor.Cellar) uObjective.text = shelfPushed ? StoryData.ObjAct2Bar : StoryData.ObjAct2;
                else uObjective.text = escape ? StoryData.ObjEscape : StoryData.ObjMaze;
            }
            if (state == GameState.Reading || state == GameState.Dead || state == GameState.Won) uObjective.text = "";
        }

        void SetFloorLook()
        {
            // The ground floor brightens from 0.012 to 0.040 once the candle is lit. The cellar is
            // 0.024 and the basement 0.014, all very dim next to the player's light.
            float lit = floor == Floor.Ground ? (player.candleLit ? 0.040f : 0.012f) : (floor == Floor.Cellar ? 0.024f : 0.014f);
            globalLight.intensity = lit;
            // The ambient colour turns dark red for the whole escape and is blue-grey otherwise.
            globalLight.color = escape ? new Color(0.45f, 0.16f, 0.18f) : new Color(0.30f, 0.36f, 0.52f);
        }

        /// <summary>
        /// CurrentGoal walks the progression order for the current floor and returns the next
        /// target's position. Any kind missing from spot falls back to the player's own position,
        /// and a missing player gives Vector2.zero.
        /// </summary>
        Vector2 CurrentGoal()
        {
            if (player == null) return Vector2.zero;
            Vector2 P = player.transform.position;
            Vector2 G(Kind k) => spot.ContainsKey(k) ? spot[k] : P;
            if (!player.candleLit)
                return spot.ContainsKey(Kind.Candle) ? spot[Kind.Candle] : (spot.ContainsKey(Kind.Matches) ? spot[Kind.Matches] : P);
            if (floor == Floor.Ground)
            {
                if (escape) return G(Kind.FrontDoor);
                if (!hasKey) return G(Kind.CellarKey);
                if (!hasPryBar) return G(Kind.PryBar);
                return G(Kind.CellarDoor);
            }
            if (floor == Floor.Cellar)
            {
                if (escape) return G(Kind.UpStairs);
                if (!player.hasLantern) return G(Kind.Lantern);
                if (!shelfPushed) return G(Kind.Shelf);
                return G(Kind.Hatch);
            }
            // In the basement, the goal is the centre until it has been reached, then the stairs
            // back up.
            if (!escape) return centerPos;
            return G(Kind.UpStairs);
        }

        // ---- shot automation ----
        void ShotTick()
        {
            shotT += Time.deltaTime;
            if (introCard && shotT > 0.8f) DismissIntro();
            if (!shotDark && shotT > 1.6f) { shotDark = true; ScreenCapture.CaptureScreenshot("/logs/shot_dark.png"); }
            if (!player.candleLit && shotT > 2.3f) { hasMatches = hasCandle = true; TryLight(); }
            if (shotT > 2.7f) { player.useExtMove = true; player.extMove = new Vector2(1, 0); }
            if (!shotLit && shotT > 4.2f) { shotLit = true; ScreenCapture.CaptureScreenshot("/logs/shot_lit.png"); }
            if (shotT > 5.6f) Quit();
        }

        /// <summary>
        /// Sfx skips missing clips, and the source is played as a one-shot, so overlapping effects
        /// don't cut each other off.
        /// </summary>
        void Sfx(AudioClip c) { if (c != null && aSfx != null) aSfx.PlayOneShot(c); }
    }
}
