/*
 * Drives the program through its window, one test per job. TestForm.Start opens the form,
 * optionally on given settings-file text, and NewGame starts a game. Key, ClickAt, Down, Drag and
 * Up then feed input, and the assertions read the shared status, the game and the settings. Screen
 * points for plan cells and menu items come from OnPlan and Item, while panel corners and zoom
 * buttons are fixed offsets from the window edges. TestEnv.SavedSettings rereads what was written
 * to disk, and TestEnv.Pump waits while the computer seats move. Job08, Job18 and Job19 work on
 * Game or Helpers directly, without a form.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using HexaLines.GameObjects;
using HexaLines.GameObjects.Cells;
using HexaLines.GameSettings;
using HexaLines.Other;
using Xunit;
using Status = HexaLines.GameObjects.GameStatus.StatusType;
using Whose = HexaLines.GameObjects.Cells.Cell.WhoseIsType;

namespace HexaLines.Tests
{
    /// <summary>One short test for each job of ../shared/JOBS.md (17, sounds, stays silent here).</summary>
    public class JobTests
    {
        [Fact]
        public void Job01_StartShowsMainMenuWritesSettingsAndFollowsCulture()
        {
            // The thread culture is kept so it can be put back, because the form's first language
            // follows it and a leftover cs-CZ would carry into later tests on this thread.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // Under cs-CZ a first run is expected to settle on language 1.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("cs-CZ");
                var form = TestForm.Start();

                Assert.Equal(Status.MainMenu, form.Status);
                // Starting alone writes the settings file, before any setting is changed.
                Assert.True(File.Exists(TestEnv.SettingsFile));
                // The free build is locked on, and its first notice text reads FREE.
                Assert.True(form.Settings.DemoVersion);
                Assert.Equal("FREE", form.Settings.DemoVersionText[0]);
                Assert.NotEmpty(form.Settings.AnimStates);
                Assert.Equal(1, form.Settings.Language);

                // Once a language is chosen, the culture no longer decides.
                form.Settings.Language = 0;
                // LanguageSet must be saved with the choice, or the next TestForm would read
                // language 1 from the culture again instead of the saved 0.
                form.Settings.LanguageSet = true;
                form.Settings.SaveSettings();
                Assert.Equal(0, new TestForm().Settings.Language);

                // A file in another format is replaced by the defaults, which load as on a first run.
                form = TestForm.Start(settingsFile: "<?xml version=\"1.0\"?><Options />");
                // The culture is still cs-CZ, so the replacement defaults give language 1 again,
                // and the rewritten file reads back.
                Assert.Equal(1, form.Settings.Language);
                Assert.NotNull(TestEnv.SavedSettings());
            }
            finally
            {
                // Runs even when an assertion fails, so the culture is always restored.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Job02_NewGameIsTheFreeGameAndTheSecondOneShowsTheNotice()
        {
            var form = TestForm.Start();
            Game first = form.NewGame();

            // The first game is the free one: a level-2 plan, the human in seat one and computers
            // in the other two, where each computer seat gets an AI and the human seat none.
            Assert.Equal(2, first.LevelCells);
            Assert.Equal(new[] { Game.PlayerTypes.Player, Game.PlayerTypes.Computer, Game.PlayerTypes.Computer }, first.PlayerType);
            Assert.Null(first.ComputerAI[0]);
            Assert.NotNull(first.ComputerAI[1]);
            Assert.NotNull(first.ComputerAI[2]);
            Assert.Equal(0, form.Settings.GameMode);

            // Enter pauses into the main menu with Resume, item 1, selected; Up moves to New Game
            // at 0.
            form.Key(Keys.Enter);
            form.Key(Keys.Up);
            Assert.Equal(0, form.MainMenu.SelectedItem);
            // A second new game is held behind the notice: the status changes but the running game
            // object stays.
            form.ClickAt(form.Item(form.MainMenu, 0));
            Assert.Equal(Status.DemoAlertFromMenu, form.Status);
            Assert.Same(first, form.Game);

            // Left dismisses the notice, and only then does a new game replace the old one.
            form.Key(Keys.Left);
            Assert.Equal(Status.Active, form.Status);
            Assert.NotSame(first, form.Game);
        }

        [Fact]
        public void Job03_ClickPlacesTheNextTileOnAnAccessiblePositionOnly()
        {
            var form = TestForm.Start();
            Game game = form.NewGame();
            Cell next = game.NextCell;

            // (2, 0) is on the plan, but not beside a placed cell.
            form.ClickAt(form.OnPlan(new Point(2, 0)));
            // The refused click leaves the position empty, keeps the same next tile and keeps red
            // on the move.
            Assert.Null(game.Cells[2, 0]);
            Assert.Same(next, game.NextCell);
            Assert.Equal(Whose.Player1, game.OnTheMove);

            // (1,1) touches the centre, so the click is accepted: the very tile object offered as
            // next is placed, owned by red, and lifts red above the starting point.
            form.ClickAt(form.OnPlan(new Point(1, 1)));
            Assert.Same(next, game.Cells[1, 1]);
            Assert.Equal(Whose.Player1, next.WhoseIs);
            Assert.True(game.PlayerPoints[0] > 1);
            Assert.NotSame(next, game.NextCell);
            // The fresh next tile already belongs to green, who moves next.
            Assert.Equal(Whose.Player2, game.NextCell.WhoseIs);

            // The computer seats move without input; Pump waits until the turn is back with red.
            TestEnv.Pump(() => game.OnTheMove == Whose.Player1);
            // Any entry of AccessibleCells is a legal spot, so the first one is used; after it the
            // turn passes to green.
            Point second = game.AccessibleCells[0];
            form.ClickAt(form.OnPlan(second));
            Assert.NotNull(game.Cells[second.X, second.Y]);
            Assert.Equal(Whose.Player2, game.OnTheMove);
        }

        [Fact]
        public void Job04_EachComputerSeatPlaysThenTheTurnComesBack()
        {
            var form = TestForm.Start();
            Game game = form.NewGame();
            // PlayFirstRound places red's tile, lets both computers answer and returns red's
            // placed index.
            form.PlayFirstRound();

            // (-1,-1) stands for a seat that has not placed a tile, so both computer seats must
            // have replaced it.
            Assert.Equal(2, game.ActualMoveIndex);
            Assert.NotEqual(new Point(-1, -1), game.PlayerLastCellIndex[1]);
            Assert.NotEqual(new Point(-1, -1), game.PlayerLastCellIndex[2]);
        }

        [Fact]
        public void Job05_DragTurnsYourOwnCellButNotARivals()
        {
            var form = TestForm.Start();
            Game game = form.NewGame();
            Point own = form.PlayFirstRound();
            // A green or blue tile, placed by the computers during the first round.
            Point rival = game.CellsOnPlan.First(i => game.Cells[i.X, i.Y].WhoseIs == Whose.Player2 || game.Cells[i.X, i.Y].WhoseIs == Whose.Player3);
            int rivalTurn = game.Cells[rival.X, rival.Y].GeneratorRotate;
            // Half the radius keeps the grab point well inside the hexagon.
            int r = game.CProps.Radius / 2;

            // A drag on a rival's tile must neither turn it nor use up red's move.
            Point at = form.OnPlan(rival);
            form.Down(new Point(at.X + r, at.Y));
            form.Drag(new Point(at.X + r / 2, at.Y - r));
            form.Up(new Point(at.X + r / 2, at.Y - r));
            Assert.Equal(rivalTurn, game.Cells[rival.X, rival.Y].GeneratorRotate);
            Assert.Equal(Whose.Player1, game.OnTheMove);

            Cell cell = game.Cells[own.X, own.Y];
            int turn = cell.GeneratorRotate;
            at = form.OnPlan(own);
            // A plain click on red's own placed tile does not end the move either.
            form.ClickAt(new Point(at.X + r, at.Y));
            Assert.Equal(Whose.Player1, game.OnTheMove);

            // A drag of a sixth of a turn, counter-clockwise.
            form.Down(new Point(at.X + r, at.Y));
            // 866/1000 approximates sin 60°, so the end point lies at the same distance as the
            // start but 60 degrees around the centre, one side step.
            form.Drag(new Point(at.X + r / 2, at.Y - r * 866 / 1000));
            form.Up(new Point(at.X + r / 2, at.Y - r * 866 / 1000));
            // GeneratorRotate rises by one and wraps 5 to 0; completing the turn also ends red's
            // move, so green is on.
            Assert.Equal((turn + 1) % 6, cell.GeneratorRotate);
            Assert.False(game.RotateTime);
            Assert.Equal(Whose.Player2, game.OnTheMove);
        }

        [Fact]
        public void Job06_PanelOrArrowTogglesTheModeAndADragPans()
        {
            var form = TestForm.Start();
            Game game = form.NewGame();

            // The bottom-left panel is the mode button; one click switches to MovePlan, and Right
            // switches the mode back.
            form.ClickAt(new Point(40, form.ClientSize.Height - 20));
            Assert.Equal(Game.OperationModes.MovePlan, game.OperationMode);
            form.Key(Keys.Right);
            Assert.Equal(Game.OperationModes.RotateCell, game.OperationMode);

            var from = new Point(100, 100);
            form.Down(from);
            // A drag of (5, 4) leaves the plan where it was.
            form.Drag(new Point(105, 104));
            form.Up(new Point(105, 104));
            Assert.Equal(Point.Empty, game.GamePlanShift);

            form.Down(from);
            form.Drag(new Point(140, 130));
            form.Up(new Point(140, 130));
            // A drag of (40, 30) shifts the plan by exactly that offset.
            Assert.Equal(new Point(40, 30), game.GamePlanShift);
        }

        [Fact]
        public void Job07_MagnifiersAndArrowsZoomWithinBounds()
        {
            var form = TestForm.Start();
            Game game = form.NewGame();
            int radius = game.CProps.Radius;
            int w = form.ClientSize.Width;

            // At x = width - 44 the hit tests give ZoomIN at y 38 and ZoomOUT at y 112; one click
            // of each returns to the starting radius.
            form.ClickAt(new Point(w - 44, 38));
            Assert.True(game.CProps.Radius > radius);
            form.ClickAt(new Point(w - 44, 112));
            Assert.Equal(radius, game.CProps.Radius);

            // Twenty presses reach the upper bound; one more leaves the radius unchanged.
            for (int i = 0; i < 20; i++)
                form.Key(Keys.Up);
            int max = game.CProps.Radius;
            form.Key(Keys.Up);
            Assert.Equal(max, game.CProps.Radius);
            // At the cap half the radius is at least 90; at the floor, reached by thirty presses
            // down, at most 16.
            Assert.True(max / 2 >= 90);

            for (int i = 0; i < 30; i++)
                form.Key(Keys.Down);
            int min = game.CProps.Radius;
            form.Key(Keys.Down);
            Assert.Equal(min, game.CProps.Radius);
            Assert.True(min / 2 <= 16);
        }

        [Fact]
        public void Job08_ACollisionDestroysTheCellRunIntoAndASourceReachedKillsItsPlayer()
        {
            Settings settings;
            // No window here: the game is built and started directly.
            Game game = TestEnv.NewGame(2, out settings);
            game.StartGame();

            // Red: centre side 0 -> (1,1) 3..2 -> (2,1) 5..3; green: centre side 2 -> (3,2) 5..0.
            game.AddCellToIndex(new Point(1, 1), TestEnv.Line(2, 3));
            game.AddCellToIndex(new Point(3, 2), TestEnv.Line(5, 0));
            game.AddCellToIndex(new Point(2, 1), TestEnv.Line(3, 4, 5));

            // Red is on the move, so red's tile at (2,1) joins and green's tile at (3,2) is the
            // one destroyed; red's colour reaches (2,1) side 3 and one removal is queued for
            // animation.
            Assert.Null(game.Cells[3, 2]);
            Assert.Equal(Whose.Player1, game.Cells[2, 1].Exits[3]);
            Assert.Single(game.AnimRemovedCells);

            game = TestEnv.NewGame(2, out settings);
            game.StartGame();
            TestEnv.PourRedIntoBlueSource(game);

            // Blue's source is the centre's side 4, as red's is side 0 and green's side 2; once
            // reached, blue is dead with no points and that side carries no colour.
            Assert.False(game.PlayerIsAlive[2]);
            Assert.Equal(0, game.PlayerPoints[2]);
            Assert.Equal(Whose.Null, game.Cells[2, 2].Exits[4]);
            // Green moves after the pour, and green's click skips the dead blue seat and hands the
            // turn to red.
            Assert.Equal(Whose.Player2, game.OnTheMove);
            game.ClickOnPoint(TestEnv.Rel(game, game.AccessibleCells[0]));
            Assert.Equal(Whose.Player1, game.OnTheMove);
        }

        [Fact]
        public void Job09_AFullPlanEndsTheGameSavesTheStatisticsAndAClickShowsAchievements()
        {
            var form = TestForm.Start();
            Game game = form.NewGame();

            // The plan is filled through the game's own AddCellToIndex, as the tutorial fills it.
            while (game.AccessibleCells.Count > 0)
            {
                var cell = new Cell();
                cell.GenerateLines();
                game.AddCellToIndex(game.AccessibleCells[0], cell);
            }
            form.Draw();

            Assert.Equal(Status.EndOfGameMenu, form.Status);
            // A level-2 plan has 3·4 + 3·2 + 1 = 19 positions; 18 placed tiles fill all but the
            // centre, which CellsOnPlan does not count.
            Assert.Equal(18, game.CellsOnPlan.Count);
            Assert.Equal(18, game.VisibleCells.Count);
            // The finished game is counted in the saved file, both for seat one and in the total.
            Assert.Equal(1, TestEnv.SavedSettings().FinishedGames[0]);
            Assert.Equal(1, TestEnv.SavedSettings().SumFinishedGames);

            // Any click on the end screen leads to the achievements and drops the game.
            form.ClickAt(new Point(10, 10));
            Assert.Equal(Status.Achievements, form.Status);
            Assert.Null(form.Game);
        }

        [Fact]
        public void Job10_PauseGoesToTheMenuAndResumeReturnsToTheSameGame()
        {
            var form = TestForm.Start();
            Game game = form.NewGame();

            // The bottom-right button pauses; the menu opens on Resume, item 1, which is active
            // because a game exists.
            form.ClickAt(new Point(form.ClientSize.Width - 40, form.ClientSize.Height - 20));
            Assert.Equal(Status.MainMenu, form.Status);
            Assert.Equal(1, form.MainMenu.SelectedItem);
            Assert.True(form.MainMenu.Items[1].IsActive);
            form.Key(Keys.Enter);
            Assert.Equal(Status.Active, form.Status);

            // Enter in a running game also opens the menu, and clicking Resume returns to the same
            // Game object.
            form.Key(Keys.Enter);
            Assert.Equal(Status.MainMenu, form.Status);
            form.ClickAt(form.Item(form.MainMenu, 1));
            Assert.Equal(Status.Active, form.Status);
            Assert.Same(game, form.Game);
        }

        [Fact]
        public void Job11_UndoTakesBackTheMoveAndTheComputersMovesAndOffersTheSameTile()
        {
            var form = TestForm.Start();
            Game game = form.NewGame();
            // The lines are copied now, so the later comparison is against the tile as first
            // offered.
            bool[,] tile = TestEnv.Copy(game.NextCell.MiddleLines);
            form.PlayFirstRound();

            // The pause menu opens on item 1; Down selects item 2, the undo item.
            form.Key(Keys.Enter);
            form.Key(Keys.Down);
            Assert.Equal(2, form.MainMenu.SelectedItem);
            form.Key(Keys.Enter);

            Assert.Equal(Status.Active, form.Status);
            // The undo takes back red's move and both computer replies: an empty plan, red to
            // move, the same tile, and every seat back at its starting point of 1.
            Assert.Empty(game.CellsOnPlan);
            Assert.Equal(Whose.Player1, game.OnTheMove);
            Assert.Equal(tile, game.NextCell.MiddleLines);
            Assert.Equal(new[] { 1, 1, 1 }, game.PlayerPoints);
            // After one undo no further undo is offered.
            Assert.False(form.Settings.CanUndoMove);
        }

        [Fact]
        public void Job12_TheTutorialLetsYouAddOnceThenRotateAndReturnsToTheMenu()
        {
            var form = TestForm.Start();
            // Main-menu item 3 opens the tutorial; each click on the bottom-left panel turns one
            // page.
            form.ClickAt(form.Item(form.MainMenu, 3));
            Assert.Equal(Status.Tutorial, form.Status);
            var panel = new Point(10, form.ClientSize.Height - 10);

            form.ClickAt(panel);
            // On page 1 exactly one tile may be added: a second click is refused and TutorCanAdd
            // turns false.
            Assert.Equal(1, form.Settings.TutorActivePage);
            Game game = form.Game;
            form.ClickAt(form.OnPlan(new Point(1, 1), form.TutorPanel));
            Assert.NotNull(game.Cells[1, 1]);
            form.ClickAt(form.OnPlan(new Point(2, 1), form.TutorPanel));
            Assert.Null(game.Cells[2, 1]);
            Assert.False(form.Settings.TutorCanAdd);

            // Right arrow turns pages as well; on page 3 the placed tile turns with the same
            // 60-degree drag used in Job05.
            form.Key(Keys.Right);
            form.Key(Keys.Right);
            Assert.Equal(3, form.Settings.TutorActivePage);
            Cell cell = game.Cells[1, 1];
            int turn = cell.GeneratorRotate;
            int r = game.CProps.Radius / 2;
            Point at = form.OnPlan(new Point(1, 1), form.TutorPanel);
            form.Down(new Point(at.X + r, at.Y));
            form.Drag(new Point(at.X + r / 2, at.Y - r * 866 / 1000));
            form.Up(new Point(at.X + r / 2, at.Y - r * 866 / 1000));
            Assert.Equal((turn + 1) % 6, cell.GeneratorRotate);

            // Three more clicks, for pages 4 to 6; the last leaves for the main menu and drops the
            // tutorial game.
            for (int page = 4; page <= 6; page++)
                form.ClickAt(panel);
            Assert.Equal(Status.MainMenu, form.Status);
            Assert.Null(form.Game);
        }

        [Fact]
        public void Job13_AchievementsSelectStarsResetStatisticsAndGoBack()
        {
            var form = TestForm.Start();
            // With no game, Resume and Undo are inactive, so Down jumps from 0 to 3; the next Down
            // reaches the achievements item.
            form.Key(Keys.Down);
            Assert.Equal(3, form.MainMenu.SelectedItem);
            form.Key(Keys.Down);
            form.Key(Keys.Enter);
            Assert.Equal(Status.Achievements, form.Status);

            // Clicking a star's stored position selects it; Right then two Lefts leave the
            // selection one below.
            form.ClickAt(form.Settings.AchievPositions[5]);
            Assert.Equal(5, form.Settings.AchievSelectedStar);
            form.Key(Keys.Right);
            form.Key(Keys.Left);
            form.Key(Keys.Left);
            Assert.Equal(4, form.Settings.AchievSelectedStar);
            // A click at the right edge, near no star, keeps the selection.
            form.ClickAt(new Point(form.ClientSize.Width - 3, form.ClientSize.Height / 2));
            Assert.Equal(4, form.Settings.AchievSelectedStar);

            // Non-zero statistics are saved first so the reset has something to clear in the file.
            form.Settings.MaxScore[1] = 70;
            form.Settings.WonGames[2] = 3;
            form.Settings.SaveSettings();
            form.ClickAt(form.Item(form.Settings.ResetButton, 0));
            Assert.Equal(new int[3], TestEnv.SavedSettings().MaxScore);
            Assert.Equal(new int[3], TestEnv.SavedSettings().WonGames);

            // On the achievements screen, item 7 of SettingsMenu is the one that leads back.
            form.ClickAt(form.Item(form.SettingsMenu, 7));
            Assert.Equal(Status.MainMenu, form.Status);
        }

        [Fact]
        public void Job14_SoundsAndLanguageCycleAndSaveButTheLockedItemsShowTheNotice()
        {
            var form = TestForm.Start();
            form.ClickAt(form.Item(form.MainMenu, 5));
            Assert.Equal(Status.SettingsMenu, form.Status);

            // Item 5 changes the sound setting and saves it at once.
            form.ClickAt(form.Item(form.SettingsMenu, 5));
            Assert.Equal(1, TestEnv.SavedSettings().Sounds);
            // Down selects the next item, where Right sets language 1 and saves LanguageSet along
            // with it.
            form.Key(Keys.Down);
            form.Key(Keys.Right);
            Assert.Equal(1, form.Settings.Language);
            Assert.True(TestEnv.SavedSettings().LanguageSet);
            Assert.Equal(1, TestEnv.SavedSettings().Language);

            // Plan size is locked in the free build: the notice appears, and neither the setting
            // nor the item's parameter moves; any click closes the notice.
            form.ClickAt(form.Item(form.SettingsMenu, 3));
            Assert.Equal(Status.DemoAlertFromSettings, form.Status);
            Assert.Equal(2, form.Settings.GamePlanSize);
            Assert.Equal(0, form.SettingsMenu.Items[3].SelectedParameter);
            form.ClickAt(new Point(10, 10));
            Assert.Equal(Status.SettingsMenu, form.Status);
            // Item 1 is locked the same way; Enter also closes the notice, and seat two stays a
            // computer.
            form.ClickAt(form.Item(form.SettingsMenu, 1));
            Assert.Equal(Status.DemoAlertFromSettings, form.Status);
            form.Key(Keys.Enter);
            Assert.Equal(Status.SettingsMenu, form.Status);
            Assert.Equal(Game.PlayerTypes.Computer, form.Settings.PlayerType[1]);

            form.ClickAt(form.Item(form.SettingsMenu, 7));
            Assert.Equal(Status.MainMenu, form.Status);
        }

        [Fact]
        public void Job15_ExitShowsTheNoticeThenClosesTheWindow()
        {
            var form = TestForm.Start();
            bool closed = false;
            // Disposed marks the moment the window really closes.
            form.Disposed += delegate { closed = true; };

            // Up from item 0 wraps to the last item, exit.
            form.Key(Keys.Up);
            Assert.Equal(6, form.MainMenu.SelectedItem);
            form.Key(Keys.Enter);
            Assert.Equal(Status.DemoAlertBeforeEnd, form.Status);
            Assert.False(closed);

            // Exit first shows the notice; only the click on it closes the window.
            form.ClickAt(new Point(10, 10));
            Assert.True(closed);
        }

        [Fact]
        public void Job16_ArrowsMoveOverActiveItemsOnlyAndEnterChooses()
        {
            var form = TestForm.Start();
            // Down skips the inactive items 1 and 2; Up from 0 wraps to 6, and one more Up reaches
            // 5, the settings item.
            form.Key(Keys.Down);
            Assert.Equal(3, form.MainMenu.SelectedItem);
            form.Key(Keys.Up);
            Assert.Equal(0, form.MainMenu.SelectedItem);
            form.Key(Keys.Up);
            Assert.Equal(6, form.MainMenu.SelectedItem);
            form.Key(Keys.Up);
            form.Key(Keys.Enter);
            Assert.Equal(Status.SettingsMenu, form.Status);

            // In the settings menu Down lands on item 0; the Up that follows reaches the item
            // whose Enter goes back to the main menu.
            form.Key(Keys.Down);
            Assert.Equal(0, form.SettingsMenu.SelectedItem);
            form.Key(Keys.Up);
            form.Key(Keys.Enter);
            Assert.Equal(Status.MainMenu, form.Status);
        }

        [Fact]
        public void Job18_TheGeneratorWritesOnePatternPerRotationClass()
        {
            // A folder of its own, made the working directory, because the generator writes
            // output.csv there.
            string dir = Path.Combine(Path.GetTempPath(), "hexalines-gen-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string current = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = dir;
                // A fixed seed makes the generated rows repeatable.
                Cell.Rand = new Random(1);
                new Helpers().GenerateListOfCells2();
                string[] rows = File.ReadAllLines(Path.Combine(dir, "output.csv"));

                // 45 rows, the count FillCellsList reads per table; each row is 36 characters of x
                // or -, and no two rows match.
                Assert.Equal(45, rows.Length);
                Assert.All(rows, row => Assert.Matches("^[x-]{36}$", row));
                Assert.Equal(rows.Length, rows.Distinct().Count());
            }
            finally
            {
                // The working directory is put back first, so the folder is not in use when it is
                // deleted.
                Environment.CurrentDirectory = current;
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void Job19_BehindTheLockLargerPlansEliminatorAllHumanAndASeatOff()
        {
            Settings settings;
            // The cell array is 2·level + 1 wide: 7 for level 3, 9 for level 4.
            Assert.Equal(7, TestEnv.NewGame(3, out settings).Cells.GetLength(0));
            Assert.Equal(9, TestEnv.NewGame(4, out settings).Cells.GetLength(0));

            // With the extra argument 1 every seat is played by clicks, in the order red, green,
            // blue, red, and four clicks place four tiles.
            Game game = TestEnv.NewGame(3, out settings, 1);
            game.StartGame();
            foreach (Whose seat in new[] { Whose.Player1, Whose.Player2, Whose.Player3, Whose.Player1 })
            {
                Assert.Equal(seat, game.OnTheMove);
                game.ClickOnPoint(TestEnv.Rel(game, game.AccessibleCells[0]));
            }
            Assert.Equal(4, game.CellsOnPlan.Count);

            game = TestEnv.NewGame(2, out settings);
            // A seat switched off before StartGame is dead from the start, the centre's side 2
            // stays uncoloured, and the turn passes from red straight to blue.
            game.PlayerType[1] = Game.PlayerTypes.Off;
            game.StartGame();
            Assert.False(game.PlayerIsAlive[1]);
            Assert.Equal(Whose.Null, game.Cells[2, 2].Exits[2]);
            game.ClickOnPoint(TestEnv.Rel(game, game.AccessibleCells[0]));
            Assert.Equal(Whose.Player3, game.OnTheMove);
        }
    }
}
