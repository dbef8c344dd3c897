/*
 * Checks the rules under the jobs directly, mostly on games from TestEnv.NewGame without a window:
 * plan geometry and neighbour links, how a cell's lines rotate and measure, the shipped tile
 * tables, colour flow and scoring, end-of-game statistics, undo, menu band layout, hit tests and
 * saving settings. Tiles come from TestEnv.Line and TestEnv.Blank and go in through
 * AddCellToIndex, so each score follows only from the tiles given. Only the settings tests open a
 * TestForm.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using HexaLines.GameObjects;
using HexaLines.GameObjects.Cells;
using HexaLines.GameSettings;
using HexaLines.HitTests;
using HexaLines.Menus;
using Xunit;
using Whose = HexaLines.GameObjects.Cells.Cell.WhoseIsType;

namespace HexaLines.Tests
{
    /// <summary>The rules the jobs rest on, grouped by the part that holds them.</summary>
    public class RuleTests
    {
        [Theory]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        public void PlanIndexesAndNeighboursHoldUpToThePlanEdges(int level)
        {
            Settings settings;
            Game game = TestEnv.NewGame(level, out settings);
            // The centre index is (level, level); a breadth-first walk from it collects every
            // position reachable through ReturnNearbyCells.
            var centre = new Point(level, level);
            var plan = new HashSet<Point> { centre };
            var todo = new Queue<Point>(plan);
            int corners = 0;
            while (todo.Count > 0)
            {
                Point p = todo.Dequeue();
                var isNearby = new bool[6];
                Point[] nearby = game.ReturnNearbyCells(p, isNearby);
                int count = 0;
                for (int i = 0; i < 6; i++)
                {
                    if (!isNearby[i])
                        continue;
                    count++;
                    var back = new bool[6];
                    // Each link must be mutual: direction (i + ReverseDir) % 6 from the neighbour
                    // leads back to p and is flagged as inside the plan.
                    Assert.Equal(p, game.ReturnNearbyCells(nearby[i], back)[(i + Game.ReverseDir) % 6]);
                    Assert.True(back[(i + Game.ReverseDir) % 6]);
                    if (plan.Add(nearby[i]))
                        todo.Enqueue(nearby[i]);
                }
                // Only the six plan corners have exactly three neighbours.
                if (count == 3)
                    corners++;

                // The centre of a cell and points near its sides and its top and bottom corners.
                Point at = TestEnv.Rel(game, p);
                // Probes stay 2 pixels inside half the cell width and 3 inside the radius, so each
                // lies within p's hexagon and must map back to p.
                int w = game.CProps.CellWidth / 2 - 2, h = game.CProps.Radius - 3;
                foreach (var d in new[] { new Size(0, 0), new Size(-w, 0), new Size(w, 0), new Size(0, -h), new Size(0, h) })
                    Assert.Equal(p, game.ReturnCellIndex(at + d));
            }
            // Rings around the centre: level 2 gives 19 positions, 3 gives 37, 4 gives 61.
            Assert.Equal(3 * level * level + 3 * level + 1, plan.Count);
            Assert.Equal(6, corners);
        }

        [Fact]
        public void SegmentLengthsAndReachabilityFollowTheLinesThroughRotation()
        {
            // Sides 0 and 2 of this tile are joined and each measures 4, while side 1 has no way
            // to side 0.
            Cell cell = TestEnv.Line(0, 1, 2);
            Assert.Equal(new[] { 4, 0, 4, 0, 0, 0 }, cell.SegmentLength);
            Assert.True(cell.CanGOFromTO[0, 2]);
            Assert.False(cell.CanGOFromTO[0, 1]);

            // Side i + 1 moves to slot i: the line now wraps through 5, 0 and 1.
            cell.RotateLines(1);
            Assert.True(cell.CanGOFromTO[5, 1] && cell.CanGOFromTO[1, 5]);
            Assert.False(cell.CanGOFromTO[0, 2]);
            Assert.Equal(Whose.Null, cell.Exits[0]);
            // Lengths are recalculated after rotating; old side 2 lands in slot 1 and old side 0
            // in slot 5, hence 4 at indexes 1 and 5.
            cell.RecalculateSegmentLengths();
            Assert.Equal(new[] { 0, 4, 0, 0, 0, 4 }, cell.SegmentLength);

            // GeneratorRotate sums modulo 6: 1 + 4 + 3 = 8, so 2, and the original 0–2 link now
            // joins sides 4 and 0.
            cell.RotateLines(4);
            cell.RotateLines(3);
            Assert.Equal(2, cell.GeneratorRotate);
            Assert.True(cell.CanGOFromTO[4, 0]);

            // The first cell has length-1 segments on sides 0, 2 and 4, the sides seats one to
            // three start from.
            cell.GenerateFirstCell();
            Assert.Equal(new[] { 1, 0, 1, 0, 1, 0 }, cell.SegmentLength);
        }

        [Fact]
        public void FillCellsListReadsEveryRowOfTheShippedDataForBothModes()
        {
            // Modes 0 and 1 each load a table, and rows 0 to 44 of it are checked.
            foreach (int mode in new[] { 0, 1 })
            {
                Cell.FillCellsList(mode);
                for (int row = 0; row < 45; row++)
                {
                    var cell = new Cell();
                    cell.GenerateLines(row, 0);
                    int exits = 0;
                    for (int i = 0; i < 6; i++)
                    {
                        // Every open exit, marked NoOne, needs a segment of at least 3, and the
                        // line table must be symmetric.
                        if (cell.Exits[i] == Whose.NoOne)
                        {
                            exits++;
                            Assert.True(cell.SegmentLength[i] >= 3);
                        }
                        for (int j = 0; j < 6; j++)
                            Assert.Equal(cell.MiddleLines[i, j], cell.MiddleLines[j, i]);
                    }
                    Assert.True(exits > 0);
                }
                // Row 45 is past the end, so each table holds exactly 45 rows.
                Assert.Throws<IndexOutOfRangeException>(() => new Cell().GenerateLines(45, 0));
            }
        }

        [Fact]
        public void ColourFlowScoresPathLengthsAndTheMoversColourGoesFirst()
        {
            Settings settings;
            Game game = TestEnv.NewGame(2, out settings);
            game.StartGame();

            // Red and green each extend from their sources to 4 points, while blue keeps the
            // starting 1.
            game.AddCellToIndex(new Point(1, 1), TestEnv.Line(2, 3));
            game.AddCellToIndex(new Point(3, 2), TestEnv.Line(5, 0));
            // Beside the centre's side 3, where no colour comes out: the tile stays grey.
            game.AddCellToIndex(new Point(2, 3), TestEnv.Line(0, 1));
            Assert.Equal(new[] { 4, 4, 1 }, game.PlayerPoints);
            Assert.Equal(Whose.Player1, game.Cells[1, 1].Exits[2]);
            Assert.Equal(Whose.NoOne, game.Cells[2, 3].Exits[0]);

            // Green is on the move, so green flows first and destroys red's tile.
            game.OnTheMove = Whose.Player2;
            game.AddCellToIndex(new Point(2, 1), TestEnv.Line(3, 4, 5));
            // Red's tile at (1,1) goes and green's at (3,2) stays, the reverse of Job08 where red
            // moved; green rises to 8, red falls back to 1, and (1,1) is free again.
            Assert.Null(game.Cells[1, 1]);
            Assert.NotNull(game.Cells[3, 2]);
            Assert.Equal(Whose.Player2, game.Cells[2, 1].Exits[5]);
            Assert.Equal(new[] { 1, 8, 1 }, game.PlayerPoints);
            Assert.Contains(new Point(1, 1), game.AccessibleCells);
        }

        [Fact]
        public void EndOfGameNamesTheWinnerOrADrawAndCountsStatisticsAndAchievements()
        {
            Settings settings;
            Game game = TestEnv.NewGame(2, out settings);
            game.StartGame();
            // Prior statistics: a high score above this game's, 14 finished games, play yesterday
            // on a one-day streak and nine games that day.
            settings.MaxScore[0] = 100;
            settings.SumFinishedGames = 14;
            settings.LastPlayedTime = DateTime.Today.AddDays(-1);
            settings.DayInLinePlayed = 1;
            settings.TodayPlayed = 9;
            // Red's tile at (1,1) is the only scoring one; blanks fill the rest.
            game.AddCellToIndex(new Point(1, 1), TestEnv.Line(3, 4));
            while (game.AccessibleCells.Count > 0)
                game.AddCellToIndex(game.AccessibleCells[0], TestEnv.Blank());

            Assert.Equal(Whose.Player1, game.WhoWon);
            Assert.Equal(new[] { 1, 0, 0 }, settings.WonGames);
            Assert.Equal(new[] { 1, 0, 0 }, settings.FinishedGames);
            // The average takes every human seat: (4 + 1 + 1) / 3.
            Assert.Equal(2, settings.AverageScore[0]);
            // 100 stays because red's 4 is lower.
            Assert.Equal(100, settings.MaxScore[0]);
            // Play on the day before restarts today's count at 1 and lengthens the streak to 2.
            Assert.Equal(1, settings.TodayPlayed);
            Assert.Equal(2, settings.DayInLinePlayed);
            Assert.True(settings.Achievements[0] && settings.Achievements[3] && settings.Achievements[18] && settings.Achievements[21]);
            Assert.False(settings.Achievements[1] || settings.Achievements[15] || settings.Achievements[19] || settings.Achievements[22]);
            // The saved total moves from 14 to 15.
            Assert.Equal(15, TestEnv.SavedSettings().SumFinishedGames);

            // Three equal scores.
            game = TestEnv.NewGame(2, out settings);
            game.StartGame();
            while (game.AccessibleCells.Count > 0)
                game.AddCellToIndex(game.AccessibleCells[0], TestEnv.Blank());
            // All three seats end on 1, so NoOne names the draw, no seat gets a win, and MaxScore
            // takes 1.
            Assert.Equal(Whose.NoOne, game.WhoWon);
            Assert.Equal(new[] { 0, 0, 0 }, settings.WonGames);
            Assert.Equal(1, settings.MaxScore[0]);
            Assert.Equal(1, settings.FinishedGames[0]);

            // Green's seat is off and blue's source is reached: red is left alone and wins.
            game = TestEnv.NewGame(2, out settings);
            game.PlayerType[1] = Game.PlayerTypes.Off;
            game.StartGame();
            TestEnv.PourRedIntoBlueSource(game);
            // With green off and blue dead, red is the only seat alive and is named the winner.
            Assert.Equal(Whose.Player1, game.WhoWon);
            Assert.Equal(1, settings.WonGames[0]);
            Assert.True(settings.Achievements[10] && settings.Achievements[14]);

            // Red, the only human, is reached by blue on blue's move, then the plan fills: no human seat is left to average.
            game = TestEnv.NewGame(2, out settings);
            game.PlayerType[1] = game.PlayerType[2] = Game.PlayerTypes.Computer;
            game.StartGame();
            game.AddCellToIndex(new Point(1, 3), TestEnv.Line(0, 1));
            game.AddCellToIndex(new Point(1, 2), TestEnv.Line(1, 2, 3));
            // Putting blue on the move before the third tile makes blue's flow the one that goes
            // first.
            game.OnTheMove = Whose.Player3;
            game.AddCellToIndex(new Point(1, 1), TestEnv.Line(3, 4));
            Assert.False(game.PlayerIsAlive[0]);
            while (game.AccessibleCells.Count > 0)
                game.AddCellToIndex(game.AccessibleCells[0], TestEnv.Blank());
            // No human seat is alive, so the average stays 0, yet the game is still counted.
            Assert.Equal(0, settings.AverageScore[0]);
            Assert.Equal(1, settings.FinishedGames[0]);

            // Red's last tile both fills the plan and leaves red alone: the game is counted once.
            game = TestEnv.NewGame(2, out settings);
            game.PlayerType[1] = Game.PlayerTypes.Off;
            game.StartGame();
            var route = new List<Point> { new Point(1, 1), new Point(1, 2), new Point(1, 3) };
            // Blanks fill every spot except the three route cells, which PourRedIntoBlueSource
            // then fills.
            while (game.AccessibleCells.Count > route.Count)
                game.AddCellToIndex(game.AccessibleCells.Find(p => !route.Contains(p)), TestEnv.Blank());
            TestEnv.PourRedIntoBlueSource(game);
            Assert.True(game.AccessibleCells.Count == 0 && !game.PlayerIsAlive[2]);
            // Both endings come from one placement, yet each count rises by one only.
            Assert.Equal(1, settings.FinishedGames[0]);
            Assert.Equal(1, settings.SumFinishedGames);
        }

        [Fact]
        public void UndoOffersTheSameNextTileEveryTime()
        {
            // Seeded so the 200 runs draw varied but repeatable tiles, each placed at (1,1) beside
            // the centre and then undone.
            Cell.Rand = new Random(7);
            for (int i = 0; i < 200; i++)
            {
                Settings settings;
                Game game = TestEnv.NewGame(2, out settings);
                game.StartGame();
                bool[,] tile = TestEnv.Copy(game.NextCell.MiddleLines);
                game.ClickOnPoint(TestEnv.Rel(game, new Point(1, 1)));
                game.UndoMove();
                Assert.Equal(tile, game.NextCell.MiddleLines);
            }
        }

        [Fact]
        public void MenuBandsShareTheirEdgesAndCapTheCornerCut()
        {
            var menu = new MyMenu(true);
            for (int i = 0; i < 4; i++)
                menu.Items.Add(new MyMenu.MenuItem("a", "b"));
            // 300 high over 4 items gives bands of 75; item rects are relative to the menu, so
            // item 1 sits at x 0, y 75.
            menu.MenuRect = new Rectangle(10, 20, 200, 300);
            menu.RecalculatePositions();

            Assert.Equal(new Rectangle(0, 75, 200, 75), menu.Items[1].Rect);
            // The top-left border point moves in by the corner cut of 10: (10 + 10, 20).
            Assert.Equal(new Point(20, 20), menu.Items[0].BorderPoints[0]);
            // Neighbouring bands share edge points: item 0's points 5 and 4 are item 1's points 0
            // and 1.
            Assert.Equal(menu.Items[0].BorderPoints[5], menu.Items[1].BorderPoints[0]);
            Assert.Equal(menu.Items[0].BorderPoints[4], menu.Items[1].BorderPoints[1]);
            // Item 1's right corner is x 10 + 200 and y 20 + 75 + 10.
            Assert.Equal(new Point(210, 105), menu.Items[1].BorderPoints[2]);
            // The header's point 3 sits halfway between border points 2 and 3.
            Assert.Equal((menu.Items[3].BorderPoints[2].Y + menu.Items[3].BorderPoints[3].Y) / 2, menu.Items[3].HeaderPoints[3].Y);

            // Bands 15 high take a cut of 7, not 10.
            menu.MenuRect = new Rectangle(0, 0, 100, 60);
            menu.RecalculatePositions();
            // A band 15 high gives a cut of 15 / 2 = 7 in integer division.
            Assert.Equal(new Point(100, 7), menu.Items[0].BorderPoints[2]);
        }

        [Fact]
        public void HitTestsSplitTheScreenAndSkipInactiveItems()
        {
            var settings = new Settings();
            var hit = new GUIHitTests(82, 192, new GameStatus(), settings);
            hit.RectangleWholeWindow = new Rectangle(0, 0, 632, 773);

            // In a 632 by 773 window ZoomIN spans x 588 to 622 at y 38, 624 is already the plan,
            // and ZoomOUT lies at y 112.
            Assert.Equal(HitEnums.HitResults.ZoomIN, hit.GetGameHitResult(588, 38));
            Assert.Equal(HitEnums.HitResults.ZoomIN, hit.GetGameHitResult(622, 38));
            Assert.Equal(HitEnums.HitResults.GamePlan, hit.GetGameHitResult(624, 38));
            Assert.Equal(HitEnums.HitResults.ZoomOUT, hit.GetGameHitResult(588, 112));
            // The plan ends at y 690; from 691 the bottom panel starts, with the mode button on
            // the left and the menu button in the middle.
            Assert.Equal(HitEnums.HitResults.GamePlan, hit.GetGameHitResult(100, 690));
            Assert.Equal(HitEnums.HitResults.RotateMoveButton, hit.GetGameHitResult(100, 691));
            Assert.Equal(HitEnums.HitResults.MenuButton, hit.GetGameHitResult(316, 760));

            var menu = new MyMenu(true);
            for (int i = 0; i < 3; i++)
                menu.Items.Add(new MyMenu.MenuItem("a", "b"));
            menu.Items[1].IsActive = false;
            // Three bands 30 high; a point in the inactive middle band or outside the menu gives
            // -1.
            menu.MenuRect = new Rectangle(0, 0, 100, 90);
            menu.RecalculatePositions();
            Assert.Equal(0, hit.GetMenuItemIndex(50, 15, menu));
            Assert.Equal(-1, hit.GetMenuItemIndex(50, 45, menu));
            Assert.Equal(2, hit.GetMenuItemIndex(50, 75, menu));
            Assert.Equal(-1, hit.GetMenuItemIndex(150, 15, menu));

            settings.AchievPositions[3] = new Point(100, 100);
            settings.AchievSelectedStar = 7;
            // Star 3 at (100,100) with size 24: (112,88) is 12 off on each axis and hits, while
            // (113,100) is 13 off and misses, which returns the current selection, 7.
            Assert.Equal(3, hit.GetAchievHitResult(112, 88, 24, 24));
            Assert.Equal(7, hit.GetAchievHitResult(113, 100, 24, 24));
        }

        [Fact]
        public void SettingsSurviveSaveAndLoadButRuntimeFieldsAndTheFreeValuesAreSetAgain()
        {
            Settings saved = TestForm.Start().Settings;
            saved.MaxScore[2] = 42;
            saved.Achievements[7] = true;
            saved.Sounds = 1;
            saved.LastPlayedTime = new DateTime(2026, 1, 2);
            saved.TutorActivePage = 3;
            saved.GamePlanSize = 4;
            saved.SaveSettings();

            Settings loaded = new TestForm().Settings;
            Assert.NotSame(saved, loaded);
            Assert.Equal(42, loaded.MaxScore[2]);
            Assert.True(loaded.Achievements[7]);
            Assert.Equal(1, loaded.Sounds);
            Assert.Equal(new DateTime(2026, 1, 2), loaded.LastPlayedTime);
            // The tutorial page is not kept, so 3 loads as 0; the free lock is set again, and a
            // saved plan size of 4 comes back as the free size 2.
            Assert.Equal(0, loaded.TutorActivePage);
            Assert.True(loaded.DemoVersion);
            Assert.Equal(2, loaded.GamePlanSize);
        }

        [Fact]
        public void AnUnreadableSettingsFileKeepsTheFreeVersionLocked()
        {
            // Text that is not XML still yields a locked free build with plan size 2, and the
            // locked item still shows the notice without changing anything.
            var form = TestForm.Start(settingsFile: "not xml");
            Assert.True(form.Settings.DemoVersion);
            Assert.Equal(2, form.Settings.GamePlanSize);

            form.ClickAt(form.Item(form.MainMenu, 5));
            form.ClickAt(form.Item(form.SettingsMenu, 3));
            Assert.Equal(GameStatus.StatusType.DemoAlertFromSettings, form.Status);
            Assert.Equal(2, form.Settings.GamePlanSize);
            Assert.Equal(0, form.SettingsMenu.Items[3].SelectedParameter);
        }
    }
}
