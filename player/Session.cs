// One run of the game driven by typed commands: builds the boot scene, feeds touches and presses, prints the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public sealed class Session
    {
        /// <summary>Game time run after each command so that a following show sees the result.</summary>
        public static float SettleSeconds = 2f;

        /// <summary>
        /// Every line the session prints goes to this writer.
        /// </summary>
        private readonly TextWriter output;
        /// <summary>
        /// These three counts track how many of EngineHost's Exceptions, OpenedUrls and Log entries
        /// have already been handled. PrintHostOutput moves each count forward, so every entry is
        /// printed at most once, whichever command produced it.
        /// </summary>
        private int exceptionsSeen;
        private int urlsSeen;
        private int logSeen;
        /// <summary>The object that hold pressed down, until release lets it go.</summary>
        private Component held;

        /// <summary>The stand-ins' log lines that the player prints: what a person would see or feel.</summary>
        private static readonly string[] Shown = { "[popup]", "[share]", "[leaderboard]", "[haptic]", "[ads]", "[iap]", "[android]" };

        /// <summary>
        /// Set by the quit command or when the game asks to quit through QuitRequested. Program
        /// stops reading input once it is true.
        /// </summary>
        public bool Quit { get; private set; }

        /// <summary>The game's static fields as a new process has them, put back at each start in this process.</summary>
        private static readonly List<KeyValuePair<FieldInfo, object>> gameStatics = typeof(GameController).Assembly.GetTypes()
            .Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly)
            .Select(f => new KeyValuePair<FieldInfo, object>(f, f.GetValue(null))).ToList();

        public Session(string dataDir, TextWriter output)
        {
            this.output = output;
            EngineHost.Reset();
            // gameStatics was read when Session's static fields were initialised, which happens
            // before any constructor runs. Writing those values back gives a later Session in the
            // same process the same starting static state as the first one. Fields that are const
            // or readonly were never captured, so they keep whatever they hold.
            foreach (KeyValuePair<FieldInfo, object> field in gameStatics)
            {
                field.Key.SetValue(null, field.Value);
            }
            // CreateDirectory does nothing when the folder exists. GetFullPath resolves a relative
            // --data against the current directory now, so the stored path stays fixed.
            Directory.CreateDirectory(dataDir);
            EngineHost.DataPath = Path.GetFullPath(dataDir);
            EngineHost.QuitRequested += OnQuitRequested;
            // The scenes and prefabs are registered before LoadSceneNow is called, so they are in
            // place when the boot scene runs.
            BootScene.Register();
            MainMenuScene.Register();
            GameScene.Register();
            GameSceneHex.Register();
            TutorialScene.Register();
            GamePrefabs.Register();
            EngineHost.LoadSceneNow(BootScene.Name);
            // A fixed two seconds of game time, not SettleSeconds, lets the boot scene do its
            // timed work before the first output. PrintHostOutput then reports what it logged.
            Settle(2f);
            PrintHostOutput();
        }

        /// <summary>Application.Quit: as the engine does before it quits, every object gets OnApplicationQuit.</summary>
        private void OnQuitRequested()
        {
            // Only the first quit request is passed on to EngineHost.Quit. Later requests only
            // find Quit already true.
            if (!Quit)
            {
                EngineHost.Quit();
            }
            Quit = true;
        }

        /// <summary>Runs one command line and writes what it prints.</summary>
        public void Run(string command)
        {
            // Splitting on a null separator splits on any whitespace, and RemoveEmptyEntries drops
            // the gaps, so "  tap   2 " gives ["tap", "2"]. A null command, a blank line and a
            // line starting with "#" all return here without printing anything.
            string[] words = (command ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return;
            }
            // A failing command prints a single "error:" line instead of ending the session, and
            // the host output is still printed after it. Because the action comes first in each
            // case, a throwing action also skips the Settle that follows it.
            try
            {
                switch (words[0])
                {
                    case "show": Show(); break;
                    case "drag": Need(words, 3); Drag(SlotOf(words[1]), words.Skip(2).ToArray()); break;
                    case "tap": Need(words, 2); Tap(SlotOf(words[1])); break;
                    // The words after the handler are joined with single spaces into one argument,
                    // so "click A.B some text" looks for the handler "A.B some text".
                    case "click": Need(words, 2); Click(words[1], words.Length > 2 ? string.Join(" ", words.Skip(2)) : null); Settle(); break;
                    case "hold": Need(words, 2); Hold(words[1]); Settle(); break;
                    case "release": Release(); Settle(); break;
                    // The seconds are parsed in the invariant culture, so "0.5" is half a second
                    // on any machine. A negative value, as in "wait -1", falls back to
                    // SettleSeconds inside Settle.
                    case "wait": Need(words, 2); Settle(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
                    case "pause": EngineHost.SetPaused(true); Settle(); break;
                    case "resume": EngineHost.SetPaused(false); Settle(); break;
                    case "back": EngineHost.PressKey(KeyCode.Escape); Settle(); break;
                    case "answer": Need(words, 2); Answer(words[1]); Settle(); break;
                    // quit runs no further game time; Program's loop sees Quit and stops reading
                    // input.
                    case "quit": EngineHost.Quit(); Quit = true; break;
                    default: throw new ArgumentException("unknown command " + words[0]);
                }
            }
            catch (Exception e)
            {
                // An exception thrown inside a method called through reflection arrives wrapped in
                // TargetInvocationException. Every such layer is peeled off, so the printed
                // message is the game's own.
                while (e is TargetInvocationException && e.InnerException != null)
                {
                    e = e.InnerException;
                }
                // Newlines become spaces so each error takes exactly one output line.
                output.WriteLine("error: " + e.Message.Replace('\n', ' '));
            }
            PrintHostOutput();
        }

        /// <summary>
        /// The count includes the command word itself, so Need(words, 3) for drag asks for a slot
        /// and at least one target word.
        /// </summary>
        private static void Need(string[] words, int count)
        {
            if (words.Length < count)
            {
                throw new ArgumentException("too few arguments for " + words[0]);
            }
        }

        private static int SlotOf(string word)
        {
            // A word that is not a number makes int.Parse throw FormatException, which Run prints
            // as an error like any other.
            int slot = int.Parse(word, CultureInfo.InvariantCulture);
            if (slot < 1 || slot > 3)
            {
                throw new ArgumentException("slot must be 1, 2 or 3");
            }
            return slot;
        }

        private static void Settle(float seconds = -1)
        {
            // When no duration is given (the default is -1) or the duration is negative,
            // SettleSeconds of game time is run instead.
            EngineHost.RunSeconds(seconds < 0 ? SettleSeconds : seconds);
        }

        // ---- native dialog, share, leaderboard stand-ins ----

        private void Answer(string word)
        {
            // The word is checked before the dialog, so a bad word is reported even when no dialog
            // is open.
            if (word != "yes" && word != "no")
            {
                throw new ArgumentException("answer yes or no");
            }
            if (TheNextFlow.UnityPlugins.MobileNativePopups.Pending == null)
            {
                throw new InvalidOperationException("no dialog is open");
            }
            TheNextFlow.UnityPlugins.MobileNativePopups.Answer(word == "yes");
        }

        private void PrintHostOutput()
        {
            // Exceptions are printed by type name and message with newlines flattened, one line
            // each.
            for (; exceptionsSeen < EngineHost.Exceptions.Count; exceptionsSeen++)
            {
                Exception e = EngineHost.Exceptions[exceptionsSeen];
                output.WriteLine("exception: " + e.GetType().Name + ": " + e.Message.Replace('\n', ' '));
            }
            for (; urlsSeen < EngineHost.OpenedUrls.Count; urlsSeen++)
            {
                output.WriteLine("opened: " + EngineHost.OpenedUrls[urlsSeen]);
            }
            // Every new log line is counted, but only lines that begin with one of the Shown tags
            // are printed. The others are skipped for good.
            for (; logSeen < EngineHost.Log.Count; logSeen++)
            {
                string line = EngineHost.Log[logSeen];
                if (Shown.Any(tag => line.StartsWith(tag)))
                {
                    output.WriteLine(line);
                }
            }
        }

        // ---- show ----

        private void Show()
        {
            // The sections always come in this order: scene, popups, an optional dialog, texts,
            // buttons, state lines, then a square or hex board with its tray, and finally any
            // tutorial board.
            output.WriteLine("scene: " + EngineHost.CurrentScene);
            List<GameObject> all = EngineHost.AllObjects.Where(g => g != null && g.activeInHierarchy).ToList();
            // A popup is an active top-level object whose name starts with "Canvas" or contains
            // "(Clone)", so root canvases and instantiated copies are both listed, by name.
            List<string> popups = all.Where(g => g.transform.parent == null && (g.name.StartsWith("Canvas") || g.name.Contains("(Clone)"))).Select(g => g.name).ToList();
            output.WriteLine("popups: " + (popups.Count == 0 ? "(none)" : string.Join(", ", popups)));
            TheNextFlow.UnityPlugins.MobileNativePopups.Dialog dialog = TheNextFlow.UnityPlugins.MobileNativePopups.Pending;
            if (dialog != null)
            {
                output.WriteLine("dialog: " + dialog.Title + ": " + dialog.Message + " [" + string.Join("] [", dialog.Buttons) + "]");
            }
            output.WriteLine("texts:");
            // Texts appear in AllObjects order. Only texts that are on screen, enabled and
            // non-empty are listed, and line breaks become " / " to keep each one on one line.
            foreach (GameObject go in all.Where(OnScreen))
            {
                Text text = go.GetComponent<Text>();
                if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
                {
                    output.WriteLine("  " + go.name + ": " + text.text.Replace("\n", " / "));
                }
            }
            // Only interactable buttons are listed. A nameable click handler takes precedence.
            // Otherwise a button with an EventTrigger is shown as "hold" with the trigger's
            // runtime type name, which is the name the hold command accepts.
            List<Button> buttons = ShownButtons().Where(b => b.interactable).ToList();
            output.WriteLine("buttons:" + (buttons.Count == 0 ? " (none)" : ""));
            foreach (Button button in buttons)
            {
                string handler = Handlers(button).FirstOrDefault();
                EventTrigger trigger = button.GetComponent<EventTrigger>();
                output.WriteLine("  " + button.name + ": " + (handler != null ? "click " + handler : trigger != null ? "hold " + trigger.GetType().Name : "(does nothing)"));
            }
            ShowState(all.Where(OnScreen).ToList());
            // The square board is checked first, so when both controllers exist only the square
            // board is printed. The tutorial board below is checked on its own and can print as
            // well.
            if (GameController.instance != null && GameController.instance.boardMono != null && GameController.instance.boardMono.matrixFill != null)
            {
                ShowSquare(GameController.instance);
            }
            else if (GameControllerHex.instance != null && GameControllerHex.instance.board != null)
            {
                ShowHex(GameControllerHex.instance);
            }
            TutorialStepController step = ActiveTutorialStep();
            if (step != null && step.board != null && step.board.matrixFill != null)
            {
                output.WriteLine("tutorial board (row from the top, column from the left):");
                GameObject[,] m = step.board.matrixFill;
                // The tutorial's matrixFill is indexed [row, column], unlike the square board's
                // [column, row]. So the width comes from GetLength(1) and the lambda reads m[r,
                // c].
                WriteGrid(m.GetLength(1), m.GetLength(0), (c, r) => m[r, c] != null ? '#' : '.');
                output.WriteLine("tutorial blocks:");
                TutorialBlock[] blocks = step.GetComponentsInChildren<TutorialBlock>();
                for (int slot = 1; slot <= blocks.Length; slot++)
                {
                    GameObject[,] b = blocks[slot - 1].matrix;
                    // A tutorial block with no matrix, or with no child tiles left, counts as
                    // placed. Passing zero columns and rows makes WriteShape print "(empty)" and
                    // no grid.
                    bool placed = b == null || blocks[slot - 1].transform.childCount == 0;
                    WriteShape(slot, placed ? 0 : b.GetLength(1), placed ? 0 : b.GetLength(0), (c, r) => b[r, c] != null, "");
                }
            }
        }

        /// <summary>The state that icons and bars show: the settings toggles, the medal bar, the game-over picture.</summary>
        private void ShowState(List<GameObject> shown)
        {
            foreach (GameObject go in shown)
            {
                // ShowState only sees on-screen objects, so a settings panel outside the view
                // prints no toggle lines. A toggle reads "off" only when its image shows exactly
                // the off sprite; any other sprite reads "on".
                SoundMusicToogle toggles = go.GetComponent<SoundMusicToogle>();
                if (toggles != null)
                {
                    output.WriteLine("sound: " + (toggles.imgButtonToogleSound.sprite == toggles.spriteSoundOff ? "off" : "on"));
                    output.WriteLine("music: " + (toggles.imgButtonToogleMusic.sprite == toggles.spriteMusicOff ? "off" : "on"));
                }
                ButtonToggle toggle = go.GetComponent<ButtonToggle>();
                if (toggle != null)
                {
                    // The label is the object's name with "Button" removed and lower-cased, so an
                    // object named "ButtonX" prints as "x".
                    output.WriteLine(go.name.Replace("Button", "").ToLowerInvariant() + ": " + (go.GetComponent<Button>().image.sprite == toggle.spriteOff ? "off" : "on"));
                }
                CanvasMainGame bar = go.GetComponent<CanvasMainGame>();
                if (bar != null && bar.progressBar != null && bar.progressBar.gameObject.activeInHierarchy)
                {
                    // The next medal is medalNext if it is active, otherwise medalHighest if that
                    // is active, otherwise "none".
                    Image next = bar.medalNext.gameObject.activeInHierarchy ? bar.medalNext : bar.medalHighest.gameObject.activeInHierarchy ? bar.medalHighest : null;
                    // The bar's Value is rounded to a whole number in the invariant culture, so
                    // 37.6 prints as "38%".
                    output.WriteLine(string.Format(CultureInfo.InvariantCulture, "medal bar: {0:0}% (medal {1}, next {2})",
                        bar.progressBar.Value, bar.medalCurrent.sprite.name, next != null ? next.sprite.name : "none"));
                }
                CanvasGameOver over = go.GetComponent<CanvasGameOver>();
                // The picture line appears only while the main image shows spriteBombExploded; any
                // other game-over picture prints nothing.
                if (over != null && over.mainImage != null && over.mainImage.gameObject.activeInHierarchy && over.mainImage.sprite == over.spriteBombExploded)
                {
                    output.WriteLine("picture: " + over.mainImage.sprite.name);
                }
            }
        }

        /// <summary>
        /// Ice is tested by tag before any bomb, so an iced tile reads '*' even if it carries a
        /// bomb. Bomb counts above 9 read '+' and negative counts read '0', so 12 gives '+' and 4
        /// gives '4'.
        /// </summary>
        private static char SquareCell(GameObject tile)
        {
            if (tile == null)
            {
                return '.';
            }
            if (tile.tag == "TileIce")
            {
                return '*';
            }
            Tile t = tile.GetComponent<Tile>();
            if (t != null && t.isHaveBomb)
            {
                return t.bombCount > 9 ? '+' : (char)('0' + Mathf.Max(0, t.bombCount));
            }
            return '#';
        }

        private void ShowSquare(GameController gc)
        {
            GameObject[,] m = gc.boardMono.matrixFill;
            // matrixFill is indexed [column, row], so GetLength(0) is the width printed first and
            // passed as the column count below.
            output.WriteLine("board " + m.GetLength(0) + "x" + m.GetLength(1) + " (COL from the left, ROW from the top; # filled, . empty, * ice, digit bomb, o hint):");
            // The hint marks are matched against the board's own cell objects in matrix, not
            // against the tiles in matrixFill. A cell shows 'o' only while it is empty, so a
            // filled cell always shows its tile.
            HashSet<GameObject> hinted = HintCells(gc.boardMono.transform, gc.boardMono.spriteHint, gc.boardMono.matrix.Cast<GameObject>());
            WriteGrid(m.GetLength(0), m.GetLength(1), (c, r) => m[c, r] == null && hinted.Contains(gc.boardMono.matrix[c, r]) ? 'o' : SquareCell(m[c, r]));
            output.WriteLine("tray:");
            // Tray always returns exactly three entries, so slots 1 to 3 can be indexed without a
            // range check.
            List<GameObject> blocks = Tray(gc.blockListMono != null ? gc.blockListMono.listBlocks : null);
            for (int slot = 1; slot <= 3; slot++)
            {
                Block block = blocks[slot - 1] != null ? blocks[slot - 1].GetComponent<Block>() : null;
                GameObject[,] b = block != null ? block.matrix : null;
                // "(cannot fit)" is added only for a block whose canFillStatus is false; empty
                // slots never get a note.
                WriteShape(slot, b == null ? 0 : b.GetLength(0), b == null ? 0 : b.GetLength(1), (c, r) => b[c, r] != null, block == null || block.canFillStatus ? "" : " (cannot fit)");
            }
            output.WriteLine("magic hats: " + GameData.GetSharedGamedata().numMagicHat);
        }

        private void ShowHex(GameControllerHex gh)
        {
            BoardHex board = gh.board.GetComponent<BoardHex>();
            if (board == null || board.hexMatrixFill == null)
            {
                return;
            }
            // The fill matrix has a side of 2n+1, so the radius is (side - 1) / 2. For example, a
            // side of 9 gives n = 4.
            int n = (board.hexMatrixFill.GetLength(0) - 1) / 2;
            output.WriteLine("board hex radius " + n + " (rows by R, +" + n + " at the top; cells by Q from the left; # filled, . empty, digit bomb, o hint):");
            HashSet<GameObject> hinted = HintCells(board.transform, board.spriteHint, board.hexMatrix.Cast<GameObject>());
            // Rows run from r = +n down to -n. For each row, q runs over the values that keep |q|,
            // |r| and |q + r| within n. With n = 2, row r = 2 has q from -2 to 0 (three cells) and
            // row r = 0 has q from -2 to 2 (five cells).
            for (int r = n; r >= -n; r--)
            {
                int q1 = Mathf.Max(-n, -r - n);
                int q2 = Mathf.Min(n, -r + n);
                StringBuilder line = new StringBuilder(string.Format("  r{0,3} q{1,3}..{2,2}  ", r, q1, q2));
                // Each cell takes two characters, so indenting by |r| spaces shifts each row half
                // a cell per step away from the middle row. This draws the board as a hexagon.
                line.Append(' ', Math.Abs(r));
                for (int q = q1; q <= q2; q++)
                {
                    GameObject tile = Utilities.GetHexMatrixValue(board.hexMatrixFill, n, new Hex(q, r, -q - r));
                    // A cell starts as 'o' when a hint mark lies on the board's cell object there,
                    // otherwise '.'. A tile in the fill matrix then replaces it with '#' or a bomb
                    // digit, using the same digits as the square board.
                    char ch = hinted.Contains(Utilities.GetHexMatrixValue(board.hexMatrix, n, new Hex(q, r, -q - r))) ? 'o' : '.';
                    if (tile != null)
                    {
                        TileHex t = tile.GetComponent<TileHex>();
                        ch = t != null && t.isHaveBomb ? (t.bombCount > 9 ? '+' : (char)('0' + Mathf.Max(0, t.bombCount))) : '#';
                    }
                    line.Append(ch).Append(' ');
                }
                // TrimEnd removes the space left after the last cell.
                output.WriteLine(line.ToString().TrimEnd());
            }
            output.WriteLine("tray (cells as q,r offsets from the block's centre):");
            BlockListHex list = gh.blockList != null ? gh.blockList.GetComponent<BlockListHex>() : null;
            List<GameObject> blocks = Tray(list != null ? list.listBlocks : null);
            for (int slot = 1; slot <= 3; slot++)
            {
                BlockHex block = blocks[slot - 1] != null ? blocks[slot - 1].GetComponent<BlockHex>() : null;
                if (block == null || block.blockInfo == null)
                {
                    output.WriteLine("  " + slot + ": (empty)");
                    continue;
                }
                // A hex block is printed as the q,r offsets of its blockInfo points rather than as
                // a grid.
                output.WriteLine("  " + slot + ": " + string.Join(" ", block.blockInfo.points.Select(p => p.q + "," + p.r)) + (block.canFillStatus ? "" : " (cannot fit)"));
            }
            output.WriteLine("magic hats: " + GameData.GetSharedGamedata().numMagicHat);
        }

        /// <summary>A block in its slot, row by row, or "(empty)" when it has no cells.</summary>
        private void WriteShape(int slot, int cols, int rows, Func<int, int, bool> filled, string note)
        {
            // The note is printed only for a block with columns. Callers pass zero columns and
            // zero rows for an empty slot, so it prints "(empty)" and no rows.
            output.WriteLine("  " + slot + ":" + (cols == 0 ? " (empty)" : note));
            for (int r = 0; r < rows; r++)
            {
                StringBuilder line = new StringBuilder("     ");
                for (int c = 0; c < cols; c++)
                {
                    line.Append(filled(c, r) ? '#' : '.');
                }
                output.WriteLine(line.ToString());
            }
        }

        /// <summary>The board's cells that the idle hint marks: under the copies that RunHint lays on the board with the hint sprite.</summary>
        private static HashSet<GameObject> HintCells(Transform board, Sprite hint, IEnumerable<GameObject> cells)
        {
            // Iterating a Transform visits only its direct children. So a mark is an active direct
            // child of the board showing the hint sprite, and a cell counts as hinted when a mark
            // sits within 0.01 world units of it.
            List<Vector3> marks = new List<Vector3>();
            foreach (Transform child in board)
            {
                SpriteRenderer sr = child.GetComponent<SpriteRenderer>();
                if (child.gameObject.activeInHierarchy && sr != null && sr.sprite == hint)
                {
                    marks.Add(child.position);
                }
            }
            // Null cells are skipped, and each remaining cell is compared with every mark.
            return new HashSet<GameObject>(cells.Where(cell => cell != null && marks.Any(p => (p - cell.transform.position).magnitude < 0.01f)));
        }

        private void WriteGrid(int cols, int rows, Func<int, int, char> cell)
        {
            // The header shows each column number modulo 10, so twelve columns read
            // "012345678901". Row numbers are right-aligned in two places.
            StringBuilder head = new StringBuilder("     ");
            for (int c = 0; c < cols; c++)
            {
                head.Append(c % 10);
            }
            output.WriteLine(head.ToString());
            for (int r = 0; r < rows; r++)
            {
                StringBuilder line = new StringBuilder(string.Format("  {0,2} ", r));
                for (int c = 0; c < cols; c++)
                {
                    line.Append(cell(c, r));
                }
                output.WriteLine(line.ToString());
            }
        }

        /// <summary>The tray's blocks by slot (1..3 from the left, by the third of the screen each sits in).</summary>
        private static List<GameObject> Tray(ArrayList listBlocks)
        {
            // Each block goes to the third of the screen that its home position falls in, using x
            // * 3 / width. For example, x = 700 on a 1080-pixel screen gives 1.94, which becomes
            // index 1, slot 2. Clamp keeps points off either edge in slots 1 or 3.
            List<GameObject> slots = new List<GameObject> { null, null, null };
            if (listBlocks == null)
            {
                return slots;
            }
            foreach (object o in listBlocks)
            {
                GameObject go = o as GameObject;
                if (go == null)
                {
                    continue;
                }
                Block b = go.GetComponent<Block>();
                BlockHex h = go.GetComponent<BlockHex>();
                // posInBlockList is used when the object has a Block or BlockHex, otherwise its
                // current position. A block already lifted away from the tray is therefore still
                // sorted by that stored point.
                Vector3 home = b != null ? b.posInBlockList : h != null ? h.posInBlockList : go.transform.position;
                float x = Camera.main.WorldToScreenPoint(home).x;
                int index = Mathf.Clamp((int)(x * 3 / Screen.width), 0, 2);
                // A block whose third is already taken goes to the first slot that is still free.
                if (slots[index] != null)
                {
                    index = slots.IndexOf(null);
                }
                slots[index] = go;
            }
            return slots;
        }

        private static TutorialStepController ActiveTutorialStep()
        {
            // The steps stand side by side; the one on screen is nearest the camera.
            float x = Camera.main != null ? Camera.main.transform.position.x : 0f;
            // With no main camera the step nearest x = 0 is taken. Only active objects whose
            // TutorialStepController is enabled count.
            return EngineHost.AllObjects.Where(g => g != null && g.activeInHierarchy)
                .Select(g => g.GetComponent<TutorialStepController>()).Where(s => s != null && s.enabled)
                .OrderBy(s => Mathf.Abs(s.transform.position.x - x)).FirstOrDefault();
        }

        // ---- drag and tap ----

        private static GameObject TrayBlock(int slot)
        {
            GameObject block = null;
            // The square game is checked first, then the hex game, then the tutorial. In the
            // tutorial, slots follow the order of GetComponentsInChildren.
            if (GameController.instance != null && GameController.instance.blockListMono != null)
            {
                block = Tray(GameController.instance.blockListMono.listBlocks)[slot - 1];
            }
            else if (GameControllerHex.instance != null && GameControllerHex.instance.blockList != null)
            {
                block = Tray(GameControllerHex.instance.blockList.GetComponent<BlockListHex>().listBlocks)[slot - 1];
            }
            else
            {
                TutorialStepController step = ActiveTutorialStep();
                TutorialBlock[] blocks = step != null ? step.GetComponentsInChildren<TutorialBlock>() : new TutorialBlock[0];
                block = slot <= blocks.Length ? blocks[slot - 1].gameObject : null;
            }
            if (block == null)
            {
                throw new InvalidOperationException("no block in slot " + slot);
            }
            return block;
        }

        private static void Touch(Vector3 worldPoint, TouchPhase phase)
        {
            // The touch is placed by projecting the world point through the main camera. Each call
            // lasts exactly one frame with finger 0, and the touches are then cleared so later
            // frames see no finger.
            Vector3 screen = Camera.main.WorldToScreenPoint(worldPoint);
            EngineHost.SetTouches(new Touch { fingerId = 0, position = new Vector2(screen.x, screen.y), phase = phase });
            EngineHost.Frame();
            EngineHost.SetTouches();
        }

        private void Tap(int slot)
        {
            GameObject block = TrayBlock(slot);
            Vector3 at = block.transform.position;
            // A tap is a Began frame followed by an Ended frame at the block's position, with no
            // Moved frame between them.
            Touch(at, TouchPhase.Began);
            Touch(at, TouchPhase.Ended);
            Settle();
        }

        /// <summary>
        /// Touches the block and moves the finger until the point the game reads (the square block's top-left tile,
        /// the hex block's centre tile, the tutorial block's first tile, or the block itself for the hat) is on the
        /// target cell's centre, then lets go. The finger follows the error the game's own lift leaves.
        /// </summary>
        private void Drag(int slot, string[] target)
        {
            GameObject block = TrayBlock(slot);
            Func<Vector3> anchor;
            Vector3 goal;
            bool hat = target[0] == "hat";
            // hatBounds comes from the square controller if there is one, otherwise from the hex
            // controller.
            GameObject hatBounds = GameController.instance != null ? GameController.instance.hatBounds
                : GameControllerHex.instance != null ? GameControllerHex.instance.hatBounds : null;
            if (hat)
            {
                if (hatBounds == null || !hatBounds.activeInHierarchy)
                {
                    throw new InvalidOperationException("no magic hat here");
                }
                // For the hat, the goal is the centre of its BoxCollider2D bounds and the anchor
                // is the block's own position.
                goal = hatBounds.GetComponent<BoxCollider2D>().bounds.center;
                anchor = () => block.transform.position;
            }
            else
            {
                if (target.Length < 2)
                {
                    throw new ArgumentException("drag SLOT COL ROW, drag SLOT Q R or drag SLOT hat");
                }
                // The two numbers are column and row on the square board, q and r on the hex
                // board, and column and row in the tutorial.
                int a = int.Parse(target[0], CultureInfo.InvariantCulture);
                int b = int.Parse(target[1], CultureInfo.InvariantCulture);
                goal = CellCentre(block, a, b, out anchor);
            }
            // z is dropped from the goal, the finger and, through Flat, the anchor, so every
            // distance is measured in the screen's plane.
            goal.z = 0;
            Vector3 finger = block.transform.position;
            finger.z = 0;
            Touch(finger, TouchPhase.Began);
            // Only the square game is checked for a pickup: after Began, gameObjectToDrag must be
            // this block. Otherwise the finger is lifted before the error, so no touch is left
            // down.
            if (GameController.instance != null && GameController.instance.gameObjectToDrag != block)
            {
                Touch(finger, TouchPhase.Ended);
                throw new InvalidOperationException("the touch did not pick up the block in slot " + slot);
            }
            Vector3 start = finger;
            // The finger is moved by the gap between the goal and the anchor now. For example, a
            // finger at (0,0), an anchor at (-0.5,0.5) and a goal at (1,1) give an aim of
            // (1.5,0.5), assuming the game keeps the anchor's offset from the finger.
            Vector3 aim = finger + (goal - Flat(anchor()));
            // Six even Moved steps give the game a sequence of moves rather than a single jump to
            // the aim.
            for (int k = 1; k <= 6; k++)
            {
                finger = Vector3.Lerp(start, aim, k / 6f);
                Touch(finger, TouchPhase.Moved);
            }
            // Up to four corrections follow. After each frame the anchor's remaining gap to the
            // goal is measured; a gap under 0.005 stops the loop, and anything larger moves the
            // finger by that gap.
            for (int k = 0; k < 4; k++)
            {
                EngineHost.Frame();
                Vector3 error = goal - Flat(anchor());
                if (error.magnitude < 0.005f)
                {
                    break;
                }
                finger += error;
                Touch(finger, TouchPhase.Moved);
            }
            // Once more in place: the game reads the cell from where the previous move left the block.
            Touch(finger, TouchPhase.Moved);
            EngineHost.Frame();
            // The release comes a frame after the last move, at the same point.
            Touch(finger, TouchPhase.Ended);
            Settle();
        }

        private static Vector3 Flat(Vector3 v)
        {
            return new Vector3(v.x, v.y, 0);
        }

        private static Vector3 CellCentre(GameObject block, int a, int b, out Func<Vector3> anchor)
        {
            if (GameController.instance != null)
            {
                GameObject[,] m = GameController.instance.boardMono.matrix;
                // The first number indexes GetLength(0) and the second GetLength(1), matching the
                // [column, row] layout that Show prints.
                if (a < 0 || b < 0 || a >= m.GetLength(0) || b >= m.GetLength(1))
                {
                    throw new ArgumentException("no cell " + a + " " + b + " on the board");
                }
                Block mono = block.GetComponent<Block>();
                // The anchor is read again every time it is called, so it follows the block as the
                // game moves it.
                anchor = () => mono.getTopLeftTileRect().center;
                return m[a, b].transform.position;
            }
            if (GameControllerHex.instance != null)
            {
                BoardHex board = GameControllerHex.instance.board.GetComponent<BoardHex>();
                // A centre may lie off the board, out to the N + N/2 that the board searches, when the block's cells land on it.
                int n = (board.hexMatrix.GetLength(0) - 1) / 2;
                // Integer division gives the reach: n = 4 gives 6 and n = 3 gives 4. A centre
                // passes only when |q|, |r| and |q + r| are all within that reach.
                int reach = n + n / 2;
                if (Mathf.Abs(a) > reach || Mathf.Abs(b) > reach || Mathf.Abs(a + b) > reach)
                {
                    throw new ArgumentException("no centre q=" + a + " r=" + b + " that the board can take");
                }
                BlockHex mono = block.GetComponent<BlockHex>();
                anchor = () => mono.getCenter();
                // The hex coordinate is turned into a point in the board's layout and then into
                // world space through the board's transform.
                return board.transform.TransformPoint(Layout.HexToPixel(board.hexLayout, new Hex(a, b, -a - b)));
            }
            TutorialStepController step = ActiveTutorialStep();
            TutorialBlock tb = block.GetComponent<TutorialBlock>();
            anchor = () => tb.matrix[0, 0].transform.position;
            // GetPosition is given row b and then column a, matching the tutorial's [row, column]
            // matrices. The anchor is the block's first tile, matrix[0, 0].
            return step.board.GetPosition(b, a);
        }

        // ---- hold and release ----

        /// <summary>Presses down on the shown object that holds the component (an EventTrigger such as ButtonReview) and keeps it held.</summary>
        private void Hold(string typeName)
        {
            // Only one object can be held at a time; the hold must be released before another
            // hold.
            if (held != null)
            {
                throw new InvalidOperationException(held.name + " is held; release it first");
            }
            // Types are looked up in the game's assembly by short or full name, and the first
            // match wins when two types share a short name.
            Type type = typeof(GameController).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName || t.FullName == typeName);
            // The type must be a Behaviour, so its enabled flag can be checked, and must take
            // pointer-down events.
            if (type == null || !typeof(Behaviour).IsAssignableFrom(type) || !typeof(IPointerDownHandler).IsAssignableFrom(type))
            {
                throw new ArgumentException("no component type " + typeName + " that takes a press");
            }
            // The last matching enabled component on an on-screen object is taken. This is the
            // most recently made one, the same top-most rule that Click uses.
            Component target = EngineHost.AllObjects.Where(g => g != null && g.activeInHierarchy && OnScreen(g))
                .SelectMany(g => g.GetComponents<Component>()).LastOrDefault(c => type.IsInstanceOfType(c) && ((Behaviour)c).enabled);
            if (target == null)
            {
                throw new InvalidOperationException("no shown object with " + typeName);
            }
            ((IPointerDownHandler)target).OnPointerDown(new PointerEventData());
            // held is set only after OnPointerDown returns, so a throwing press leaves nothing
            // held.
            held = target;
        }

        /// <summary>Lets go of the held object.</summary>
        private void Release()
        {
            if (held == null)
            {
                throw new InvalidOperationException("nothing is held");
            }
            // held is cleared before OnPointerUp is called, so nothing stays held even if that
            // call throws. A held component that does not take pointer-up events is simply let go.
            IPointerUpHandler target = held as IPointerUpHandler;
            held = null;
            target?.OnPointerUp(new PointerEventData());
        }

        // ---- click ----

        /// <summary>Presses the shown button whose onClick calls the handler (with the argument), as a finger would.</summary>
        private void Click(string what, string arg)
        {
            // A handler must contain a dot after its first character, so "Foo" and ".Bar" are
            // refused but "A.B" passes.
            if (what.LastIndexOf('.') <= 0)
            {
                throw new ArgumentException("click Component.Method [ARG]");
            }
            string command = arg == null ? what : what + " " + arg;
            // The whole string, handler plus argument, must match one of the button's handler
            // names, ignoring case.
            List<Button> matching = ShownButtons().Where(b => Handlers(b).Any(h => string.Equals(h, command, StringComparison.OrdinalIgnoreCase))).ToList();
            // Among the matching buttons, the last interactable one is pressed as the one on top.
            // If every match is non-interactable, the error names the last of them.
            Button button = matching.LastOrDefault(b => b.interactable);
            if (button == null)
            {
                throw new InvalidOperationException(matching.Count > 0 ? matching.Last().name + " is not interactable" : "no button on the screen calls " + command);
            }
            button.OnPointerClick(new PointerEventData());
        }

        /// <summary>
        /// The private listeners field is read by reflection from the UnityEvent type this program
        /// links against. Handlers casts its value to a list of UnityAction.
        /// </summary>
        private static readonly FieldInfo listenersField = typeof(UnityEngine.Events.UnityEvent).GetField("listeners", BindingFlags.Instance | BindingFlags.NonPublic);
        /// <summary>
        /// ButtonShop's private productID names the product that its own listener buys.
        /// </summary>
        private static readonly FieldInfo productIdField = typeof(ButtonShop).GetField("productID", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>The active buttons inside the camera's view, in the order they were made (later ones on top).</summary>
        private static List<Button> ShownButtons()
        {
            // Buttons keep AllObjects order. IsActive requires the button to be enabled and its
            // object active.
            return EngineHost.AllObjects.Where(g => g != null && g.activeInHierarchy && OnScreen(g))
                .Select(g => g.GetComponent<Button>()).Where(b => b != null && b.IsActive()).ToList();
        }

        /// <summary>What the button's onClick listeners call, as "Component.Method [ARG]"; listeners that call nothing nameable are left out.</summary>
        private static IEnumerable<string> Handlers(Button button)
        {
            // Each listener is named by its Target. A PersistentCall gives its target's type, the
            // method and the argument, with a bool written as "true" or "false" and other values
            // in the invariant culture, so 1.5 reads "1.5". Listeners of any other kind, or with a
            // non-public method, produce no name.
            foreach (UnityEngine.Events.UnityAction call in (List<UnityEngine.Events.UnityAction>)listenersField.GetValue(button.onClick))
            {
                if (call.Target is PersistentCall persistent)
                {
                    object a = persistent.argument;
                    yield return persistent.target.GetType().Name + "." + persistent.method + " "
                        + (a is bool b ? (b ? "true" : "false") : System.Convert.ToString(a, CultureInfo.InvariantCulture));
                }
                else if (call.Target is ButtonShop shop)
                {
                    // ButtonShop adds its own listener in Awake: it buys the product that LoadData gave it.
                    yield return ("Purchaser.BuyProductID " + productIdField.GetValue(shop)).Trim();
                }
                else if (call.Target is Component component && call.Method.IsPublic)
                {
                    yield return component.GetType().Name + "." + call.Method.Name;
                }
            }
        }

        /// <summary>
        /// Whether the object stands inside the camera's view. UI under a canvas without a camera is laid out in screen
        /// pixels, the rest in world units. The game-over popups rest their main panel on the screen's centre in pixels
        /// (CanvasGameOver.Start) but slide the panels inside it along x to points in world units
        /// (CanvasGameOverContinue), so each axis of a point inside a popup's main panel is read both from the world's
        /// origin and from where the popup rests the panel.
        /// </summary>
        private static bool OnScreen(GameObject go)
        {
            Camera camera = Camera.main;
            if (camera == null)
            {
                // Without a main camera every object counts as on screen.
                return true;
            }
            Vector3 p = go.transform.position;
            Transform root = go.transform;
            Vector3 rest = Vector3.zero;
            // The walk climbs to the root. When a CanvasGame's panelMain is the current ancestor,
            // its originalPos becomes the rest point, and the outermost such panel wins because
            // later matches overwrite earlier ones.
            while (root.parent != null)
            {
                CanvasGame owner = root.parent.GetComponent<CanvasGame>();
                if (owner != null && owner.panelMain == root.gameObject)
                {
                    rest = (Vector3)restField.GetValue(owner);
                }
                root = root.parent;
            }
            Canvas canvas = root.GetComponent<Canvas>();
            // Under a canvas without a camera, a position is in pixels, so a point inside the
            // screen rectangle is accepted directly.
            if (canvas != null && canvas.worldCamera == null && p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height)
            {
                return true;
            }
            Vector3 world = camera.WorldToScreenPoint(p);
            // The point's offset from the rest point is measured from the camera's own position. A
            // panel slid along x by world units is then judged as if it rested where the popup
            // sets it.
            Vector3 fromRest = camera.WorldToScreenPoint(p - rest + camera.transform.position);
            // Each axis may pass on either reading, so x can pass on the world reading and y on
            // the rest reading.
            return (Within(world.x, Screen.width) || Within(fromRest.x, Screen.width)) && (Within(world.y, Screen.height) || Within(fromRest.y, Screen.height));
        }

        private static readonly FieldInfo restField = typeof(CanvasGame).GetField("originalPos", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// Half a pixel of slack is allowed past each edge, so the range is -0.5 to size + 0.5.
        /// </summary>
        private static bool Within(float value, float size)
        {
            return value >= -0.5f && value <= size + 0.5f;
        }
    }
}
