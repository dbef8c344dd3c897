using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using HexaLines;
using HexaLines.GameObjects;
using HexaLines.GameObjects.Cells;
using HexaLines.GameSettings;
using HexaLines.Menus;
using HexaLines.Sounds;
using Xunit;

// One Windows Forms thread, one settings folder and one shared Cell.Rand: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HexaLines.Tests
{
    /// <summary>
    /// ApplicationData (XDG_CONFIG_HOME under Mono) points at a fresh folder for this test run,
    /// so the machine's own Settings.xml is never read or written.
    /// </summary>
    static class TestEnv
    {
        static readonly string configHome = MakeConfigHome();

        static string MakeConfigHome()
        {
            string dir = Path.Combine(Path.GetTempPath(), "hexalines-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
            return dir;
        }

        /// <summary>The path the game itself writes to.</summary>
        public static string SettingsFile
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Hexalines\Settings.xml"; }
        }

        /// <summary>Starts the next test from the first-run state: no settings file.</summary>
        public static void Reset()
        {
            Assert.StartsWith(configHome, Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            if (File.Exists(SettingsFile))
                File.Delete(SettingsFile);
        }

        public static Settings SavedSettings()
        {
            using (var reader = new StreamReader(SettingsFile))
                return (Settings)new XmlSerializer(typeof(Settings)).Deserialize(reader);
        }

        /// <summary>Runs the Windows Forms timers until done() holds, for at most ms.</summary>
        public static void Pump(Func<bool> done, int ms = 15000)
        {
            var sw = Stopwatch.StartNew();
            while (!done() && sw.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            Assert.True(done(), "timed out");
        }

        /// <summary>A Game as Form1 builds it, without a form: every seat human until set.</summary>
        public static Game NewGame(int level, out Settings settings, int gameMode = 0)
        {
            Reset();
            Cell.FillCellsList(gameMode);
            settings = new Settings();
            var game = new Game(level, 30, new GameStatus(), settings, new SoundProvider(settings));
            game.ReDrawGame += delegate { };
            return game;
        }

        /// <summary>Board position of a cell index, relative to the plan centre and shift.</summary>
        public static Point Rel(Game game, Point index)
        {
            int x = (index.X - game.LevelCells) * game.CProps.CellWidth;
            if (Math.Abs(index.Y - game.LevelCells) % 2 != 0)
                x += game.CProps.CellWidth / 2;
            return new Point(x + game.GamePlanShift.X, (index.Y - game.LevelCells) * (game.CProps.Radius + game.CProps.TopHeight) + game.GamePlanShift.Y);
        }

        /// <summary>
        /// A tile with one line through the given sides, in ring order, and exits at its two ends.
        /// </summary>
        public static Cell Line(params int[] sides)
        {
            var cell = new Cell();
            for (int k = 0; k + 1 < sides.Length; k++)
                cell.MiddleLines[sides[k], sides[k + 1]] = cell.MiddleLines[sides[k + 1], sides[k]] = true;
            cell.MiddleLines[sides[0], sides[0]] = cell.MiddleLines[sides[sides.Length - 1], sides[sides.Length - 1]] = true;
            for (int i = 0; i < 6; i++)
                cell.Exits[i] = cell.MiddleLines[i, i] ? Cell.WhoseIsType.NoOne : Cell.WhoseIsType.Null;
            cell.RotateLines(0);
            cell.RecalculateSegmentLengths();
            return cell;
        }

        /// <summary>
        /// Red, on the move, places the last of three tiles that lead its colour from the centre's
        /// side 0 through (1,1), (1,2) and (1,3) into blue's source at the centre's side 4.
        /// </summary>
        public static void PourRedIntoBlueSource(Game game)
        {
            game.AddCellToIndex(new Point(1, 1), Line(3, 4));
            game.AddCellToIndex(new Point(1, 2), Line(1, 2, 3));
            game.NextCell = Line(0, 1);
            game.ClickOnPoint(Rel(game, new Point(1, 3)));
        }

        /// <summary>A tile with no line and no exit.</summary>
        public static Cell Blank()
        {
            var cell = new Cell();
            for (int i = 0; i < 6; i++)
                cell.Exits[i] = Cell.WhoseIsType.Null;
            return cell;
        }

        public static bool[,] Copy(bool[,] lines)
        {
            return (bool[,])lines.Clone();
        }
    }

    /// <summary>
    /// Form1 built as Program.Main builds it (not shown, so no notice box), sized as Form1_Load
    /// sizes it, and driven through its own input handlers. Each input is followed by a paint, as
    /// the Invalidate after it would bring.
    /// </summary>
    class TestForm : Form1
    {
        /// <summary>settingsFile, when given, is the Settings.xml text in place before the form is built.</summary>
        public static TestForm Start(int seed = 1, string settingsFile = null)
        {
            TestEnv.Reset();
            if (settingsFile != null)
            {
                new Settings().SaveSettings();
                File.WriteAllText(TestEnv.SettingsFile, settingsFile);
            }
            Cell.Rand = new Random(seed);
            var form = new TestForm();
            form.Width = 640;
            form.Height = 800;
            form.Draw();
            return form;
        }

        public void Down(Point p) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0)); }
        public void Drag(Point p) { OnMouseMove(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0)); }
        public void Up(Point p) { OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0)); Draw(); }
        public void ClickAt(Point p) { Down(p); Up(p); }
        public void Key(Keys key) { OnKeyDown(new KeyEventArgs(key)); Draw(); }

        public void Draw()
        {
            if (IsDisposed)
                return;
            using (var bmp = new Bitmap(ClientSize.Width, ClientSize.Height))
            using (var g = Graphics.FromImage(bmp))
                OnPaint(new PaintEventArgs(g, ClientRectangle));
        }

        T Field<T>(string name)
        {
            return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
        }

        public Game Game { get { return Field<Game>("game"); } }
        public Settings Settings { get { return Field<Settings>("settings"); } }
        public GameStatus.StatusType Status { get { return Field<GameStatus>("gameStatus").Status; } }
        public MyMenu MainMenu { get { return Field<MyMenu>("mainMenu"); } }
        public MyMenu SettingsMenu { get { return Field<MyMenu>("settingsMenu"); } }
        public int BottomPanel { get { return Field<HitTests.GUIHitTests>("guiHitTest").BottomPanelHeight; } }
        public int TutorPanel { get { return 99 * 2; } }

        public Point Item(MyMenu menu, int i)
        {
            return new Point(menu.MenuRect.X + menu.MenuRect.Width / 2, menu.MenuRect.Y + menu.Items[i].Rect.Y + menu.Items[i].Rect.Height / 2);
        }

        /// <summary>Window point of a cell index; bottom is the height of the panel below the plan.</summary>
        public Point OnPlan(Point index, int bottom)
        {
            Point rel = TestEnv.Rel(Game, index);
            return new Point(rel.X + ClientSize.Width / 2, rel.Y + (ClientSize.Height - bottom) / 2);
        }

        public Point OnPlan(Point index) { return OnPlan(index, BottomPanel); }

        /// <summary>Starts a game from the main menu, as Enter on "New game" does.</summary>
        public Game NewGame()
        {
            Key(Keys.Enter);
            Assert.Equal(GameStatus.StatusType.Active, Status);
            return Game;
        }

        /// <summary>Places the next tile at the red source's neighbour and waits for both computers.</summary>
        public Point PlayFirstRound()
        {
            var red = new Point(1, 1);
            ClickAt(OnPlan(red));
            Assert.NotNull(Game.Cells[1, 1]);
            TestEnv.Pump(() => Game.OnTheMove == Cell.WhoseIsType.Player1);
            return red;
        }
    }
}
