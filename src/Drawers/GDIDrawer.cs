/*
 * Renders each screen of a hexagon-cell line game with GDI+ into an off-screen bitmap, then copies
 * that finished bitmap to the caller's Graphics in a single DrawImage.
 * RecalculateAppearancePositions must run before Draw and after every window size change: it
 * rebuilds the back buffer and its Graphics and, when a game exists, lays out the bottom panel,
 * the next-cell preview and the zoom buttons. RecalculateZoom separately rebuilds the board
 * outline from the current cell geometry. Draw chooses a painter from the shared GameStatus
 * (board, tutorial, end of game, menus, demo alert, achievements), and these read the shared Game,
 * Settings and menus while writing a few values back into them (menu item activity, next-cell
 * position, achievement star positions). Pens, brushes, fonts, string formats and point arrays are
 * fields reused across calls, so a painter sets the widths, colors and alignments it depends on
 * before drawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using HexaLines.GameObjects.Cells;
using HexaLines.Menus;

namespace HexaLines.Drawers
{
    public class GDIDrawer
    {
        private Pen penMenuBorder = new Pen(Color.Black, 1.0f);

        // kresleni buňky na herní plán
        Pen penCell = new Pen(Color.Black);
        SolidBrush brushCell = new SolidBrush(Color.Gray);
        /// <summary>
        /// Seven points: the six hexagon vertices plus the first one repeated, so DrawLines over
        /// the array closes the outline. DrawCell fills it for the cell it draws, and DrawFirstCell
        /// reuses whatever DrawCell last left here.
        /// </summary>
        Point[] drawHexaPoints = new Point[7];
        /// <summary>
        /// Scratch array that DrawCell and DrawFirstCell reallocate for each inner line, sized to
        /// that line's point count.
        /// </summary>
        private Point[] drawPoints;

        // kresleni odrazu na buňce
        Point[] drawReflectionPoints = new Point[5];

        // zoom tlačítko
        Pen penZoom = new Pen(Color.FromArgb(80,80,80));
        /// <summary>
        /// The zoom buttons use a dark and a slightly lighter pen; the constructor truncates both
        /// widths to whole pixels from dpiCoef, giving 1 below 192 DPI and 2 from 192 to 287 DPI.
        /// </summary>
        Pen penLightZoom = new Pen(Color.FromArgb(75,75,75));

        // kresleni na pozadi
        SolidBrush brushBack = new SolidBrush(Color.FromArgb(220, 220, 220));
        /// <summary>
        /// Shared by the tutorial, menu and achievements painters, each of which sets Width before
        /// drawing with it, because the previous painter may have left it tripled or doubled.
        /// </summary>
        Pen borderPen = new Pen(Color.FromArgb(64, 64, 64));
        Pen middleLinePen = new Pen(Color.FromArgb(160, 160, 160));

        // fonty a brushe
        Font fTutor = new Font(FontFamily.GenericSansSerif, 8.0f, FontStyle.Regular);
        Font fCredits = new Font(FontFamily.GenericSansSerif, 8.0f, FontStyle.Bold);

        Font fNumber = new Font(FontFamily.GenericSansSerif, 18.0f, FontStyle.Bold);

        Font fText = new Font(FontFamily.GenericSansSerif, 11.0f, FontStyle.Bold);
        Font fSmallText = new Font(FontFamily.GenericSansSerif, 9.0f, FontStyle.Bold);
        Font fSmallText2 = new Font(FontFamily.GenericSansSerif, 9.0f, FontStyle.Regular);
        Font fTitle = new Font(FontFamily.GenericSansSerif, 14.0f, FontStyle.Bold);
        Font fBigDemo = new Font(FontFamily.GenericSansSerif, 11.0f, FontStyle.Bold);

        Font fTinyText = new Font(FontFamily.GenericSansSerif, 9.0f, FontStyle.Regular);
        Font fTinyText2 = new Font(FontFamily.GenericSansSerif, 8.0f, FontStyle.Regular);
        Font fTinyBoldText = new Font(FontFamily.GenericSansSerif, 9.0f, FontStyle.Bold);

        Pen pYellowBorder = new Pen(Color.FromArgb(139, 129, 11));
        SolidBrush bYellow = new SolidBrush(Color.FromArgb(255, 255, 181));

        SolidBrush bTitle = new SolidBrush(Color.FromArgb(64, 64, 64));
        SolidBrush bTutor = new SolidBrush(Color.FromArgb(30, 30, 30));
        SolidBrush bArrow = new SolidBrush(Color.FromArgb(180, 180, 180));

        SolidBrush bMenuText = new SolidBrush(Color.FromArgb(64, 64, 64));
        SolidBrush bLightMenuText = new SolidBrush(Color.FromArgb(180, 180, 180));

        SolidBrush bMenuTitleText = new SolidBrush(Color.FromArgb(64, 64, 64));
        SolidBrush bLightMenuTitleText = new SolidBrush(Color.FromArgb(140, 140, 140));
        SolidBrush bTitleBackground = new SolidBrush(Color.FromArgb(180, 180, 180));

        SolidBrush bSelStar = new SolidBrush(Color.FromArgb(100, 100, 100));
        SolidBrush bSelStar2 = new SolidBrush(Color.FromArgb(110, 110, 110));

        SolidBrush bResetButton = new SolidBrush(Color.FromArgb(130, 130, 130));
        Pen pResetButton = new Pen(Color.FromArgb(140, 140, 140));

        // pri hrani
        Pen penTopLine = new Pen(Color.FromArgb(55, 55, 55)),
            penTopLine2 = new Pen(Color.FromArgb(70, 70, 70));
        /// <summary>
        /// Filled by RecalculateGameAppearPos with the five points of the bottom panel's top edge,
        /// which is flat except for a raised peak above the next-cell preview.
        /// </summary>
        Point[] panelTopLines = new Point[5];
        /// <summary>
        /// The same five points moved one scaled pixel down, drawn in a second gray beneath the
        /// first line.
        /// </summary>
        Point[] panelTopLines2 = new Point[5];

        /// <summary>
        /// The five top-edge points plus the bottom-right and bottom-left window corners, filled as
        /// the panel body.
        /// </summary>
        Point[] panelArea = new Point[7];
        StringFormat sfNumber = new StringFormat();
        /// <summary>
        /// Shared StringFormat whose Alignment and LineAlignment are overwritten by DrawEndScore,
        /// DrawDemoAlert, DrawAchievements and by DrawMenu through an alias; code that draws with
        /// it without setting both gets what the last painter left.
        /// </summary>
        StringFormat sfCenter = new StringFormat();

        SolidBrush panelBrush = new SolidBrush(Color.FromArgb(64, 64, 64));
        /// <summary>
        /// Configured in the constructor as right-aligned and vertically centered, so each score
        /// ends at the same x and sits centered on its row.
        /// </summary>
        StringFormat sfRight = new StringFormat();
        Font fPanel = new Font(FontFamily.GenericSansSerif, 8.0f, FontStyle.Bold);
        SolidBrush bPanel = new SolidBrush(Color.Black);
        Pen penPanelLine = new Pen(Color.FromArgb(64, 64, 64));

        SolidBrush bArrows = new SolidBrush(Color.FromArgb(50, 50, 50));

        SolidBrush bThermoMeter = new SolidBrush(Color.Black);
        Pen penThermo = new Pen(Color.Black);
        /// <summary>
        /// Bar colors indexed by player row 0 to 2; the Light array colors the thin strip painted
        /// over the lower part of each bar.
        /// </summary>
        Color[] colorThermo = { 
            Color.FromArgb(148, 0, 0), 
            Color.FromArgb(31, 128, 31), 
            Color.FromArgb(56, 90, 193)};
        Color[] colorThermoLight = { 
            Color.FromArgb(157, 0, 0), 
            Color.FromArgb(33, 136, 33), 
            Color.FromArgb(60, 97, 207)};

        /// <summary>
        /// DPI divided by 96, set in the constructor: 1.0 at 96 DPI, 2.0 at 192. Offsets are
        /// written as (int)(n * dpiCoef), so at 120 DPI (1.25) a 17-pixel distance becomes
        /// (int)21.25 = 21.
        /// </summary>
        float dpiCoef = 1;

        SolidBrush bAccessNumber = new SolidBrush(Color.FromArgb(64, 64, 64));
        SolidBrush bTriangle = new SolidBrush(Color.Black);
        Font fTriangle = new Font(FontFamily.GenericSansSerif, 8.0f, FontStyle.Bold);
        SolidBrush bFontTriangle = new SolidBrush(Color.Black);
        StringFormat sfTriangle = new StringFormat();

        /// <summary>
        /// Marker colors for each player's last placed cell; the Light array colors the smaller
        /// core drawn on top.
        /// </summary>
        Color[] colorLastAddedCell = {
            Color.FromArgb(153,0,0),
            Color.FromArgb(29,122,29),
            Color.FromArgb(39,63,135)};
        Color[] colorLastAddedCellLight = {
            Color.FromArgb(171,0,0),
            Color.FromArgb(31,128,31),
            Color.FromArgb(44,70,150)};

        /// <summary>
        /// Set only by RecalculateAppearancePositions; every window-relative position in the class
        /// is derived from it.
        /// </summary>
        Rectangle rectangleWholeWindow;
        /// <summary>
        /// Scratch point reused for each cell center in DrawGamePlan; DrawTutorialControls declares
        /// a local of the same name that hides it.
        /// </summary>
        Point cellCenter = new Point();
        /// <summary>
        /// Geometry for the next-cell preview, sized in the constructor (25 or 49) and kept apart
        /// from game.CProps so the preview does not follow the board's zoom.
        /// </summary>
        GameObjects.Cells.CellProps nextCProps = new GameObjects.Cells.CellProps();

        SolidBrush backBrush = new SolidBrush(Color.Black);
        /// <summary>
        /// Ten points of the board outline relative to the board center, filled by RecalculateZoom
        /// and shifted into window space by DrawGamePlan.
        /// </summary>
        Point[] gamePlanBorder = new Point[10];

        /// <summary>
        /// The dark pen is two pixels wider and is drawn first on the same points, so a one-pixel
        /// dark rim shows on each side of the lighter border.
        /// </summary>
        Pen penBorder = new Pen(Color.FromArgb(100, 100, 100)),
            penDarkBorder = new Pen(Color.FromArgb(90, 90, 90));
        /// <summary>
        /// Cell fill colors indexed by (int)WhoseIs, five entries; the dark array shades inner-line
        /// shadows and first-cell rings, and colorReflection fills the highlight polygon.
        /// </summary>
        Color[] colorBackground = {
                                      Color.FromArgb(255, 150, 108),
                                      Color.FromArgb(144, 238, 144),
                                      Color.FromArgb(163, 223, 243),
                                      Color.FromArgb(180, 180, 180),
                                      Color.FromArgb(130, 130, 130)};
        Color[] colorDarkBackground = {
                                          Color.FromArgb(235, 137, 99), 
                                          Color.FromArgb(132, 217, 132),
                                          Color.FromArgb(149, 204, 222),
                                          Color.FromArgb(166, 166, 166),
                                          Color.FromArgb(120, 120, 120)};
        Color[] colorReflection = {
                                      Color.FromArgb(255, 161, 124), 
                                      Color.FromArgb(174, 240, 174),
                                      Color.FromArgb(179, 229, 246),
                                      Color.FromArgb(188, 188, 188),
                                      Color.FromArgb(138, 138, 138)};
        /// <summary>
        /// Inner-line colors indexed by an exit's owner; the last two entries share one color.
        /// </summary>
        Color[] colorLine = { Color.Red, Color.LimeGreen, Color.RoyalBlue, Color.LightGray, Color.LightGray };
        Color colorBoldLine = Color.Black;

        Pen penLastCell = new Pen(Color.FromArgb(64, 64, 64), 2.0f);
        SolidBrush brush = new SolidBrush(Color.Black);

        Font fEndTitle1 = new Font(FontFamily.GenericSansSerif, 10.0f, FontStyle.Bold);
        Font fEndTitle2 = new Font(FontFamily.GenericSansSerif, 12.0f, FontStyle.Bold);
        SolidBrush bEndTitle1 = new SolidBrush(Color.Black);
        SolidBrush bEndTitle2 = new SolidBrush(Color.Black);
        Pen penEndLine = new Pen(Color.FromArgb(64, 64, 64));

        Font fWhite = new Font(FontFamily.GenericSansSerif, 8.0f, FontStyle.Regular);

        /// <summary>
        /// Private copies made by CopyBitmap from the low- or high-resolution resource set chosen
        /// in the constructor.
        /// </summary>
        private Bitmap bmpGameBack;
        private Bitmap bmpLogo;
        private Bitmap bmpMenuBack;
        public Bitmap bmpStar;
        private Bitmap bmpGreyStar;
        private Bitmap bmpRotate;
        private Bitmap bmpNoRotate;
        /// <summary>
        /// Shared ImageAttributes: the color key that DrawMenu or DrawAchievements sets on it stays
        /// in effect for the rotate icons drawn later in DrawGameControls.
        /// </summary>
        private ImageAttributes imgAtt = new ImageAttributes();

        /// <summary>
        /// Back buffer and its Graphics, replaced together by RecalculateAppearancePositions; every
        /// painter called from Draw writes into gOff and Draw then copies offBitmap to the screen.
        /// </summary>
        private Bitmap offBitmap;
        private Graphics gOff;

        public GameObjects.Game game;
        MyMenu mainMenu;
        MyMenu settingsMenu;
        /// <summary>
        /// Height of the score panel at the bottom of the window: 41 pixels below 192 DPI, 82 from
        /// 192 DPI up.
        /// </summary>
        private int bottomPanelHeight;

        private GameObjects.GameStatus gameStatus;
        private GameSettings.Settings settings;

        /// <summary>
        /// Zoom-button geometry precomputed by ZoomButton and drawn by DrawGameControls; the four
        /// lists are cleared and refilled together by RecalculateGameAppearPos.
        /// </summary>
        List<Rectangle> zoomDarkCircles = new List<Rectangle>();
        List<Rectangle> zoomLightCircles = new List<Rectangle>();
        List<Point[]> zoomDarkLines = new List<Point[]>();
        List<Point[]> zoomLightLines = new List<Point[]>();

        /// <summary>
        /// Paints the bottom panel during play and at game end: panel body and top edge, the
        /// next-cell preview, a row per player with a turn marker, score and bar, and while not at
        /// the end menu also the zoom and rotate controls, the remaining-cells counter and the menu
        /// hint. clipRect is the whole window; the panel occupies its last bottomPanelHeight
        /// pixels.
        /// </summary>
        private void DrawGameControls(Graphics g, Rectangle clipRect)
        {
            g.FillPolygon(panelBrush, panelArea);
            g.DrawLines(penTopLine2, panelTopLines2);
            g.DrawLines(penTopLine, panelTopLines);

            // A preview still at (0,0) has not been placed yet, so it is positioned before it is
            // drawn.
            if (game.NextCell.Position.X == 0 && game.NextCell.Position.Y == 0)
                RecalculateNextCellPosition();
            // The preview is drawn only while playing; at the end-of-game menu the panel shows
            // scores alone.
            if (game.NextCell != null && gameStatus.Status == GameObjects.GameStatus.StatusType.Active)
                DrawCell(g, game.NextCell, nextCProps, game.NextCell.Position);

            // The hard-coded panel distances below are in low-resolution pixels and are multiplied
            // by this 1 or 2.
            int offset = IsHighResolution ? 2 : 1;
            // x is the right edge of the score column: a margin of 41 while playing, when the
            // rotate icon sits at the panel's left, or 6 at game end, plus the widest of the three
            // score strings. Example: offset 1, playing, widest score 22 px wide gives x = 63.
            int x = (gameStatus.Status == GameObjects.GameStatus.StatusType.Active ? 41 : 6) * offset + (int) Math.Max(g.MeasureString(game.PlayerPoints[0].ToString(), fPanel).Width, Math.Max(g.MeasureString(game.PlayerPoints[1].ToString(), fPanel).Width, g.MeasureString(game.PlayerPoints[2].ToString(), fPanel).Width));
            // Rows start 9 scaled pixels below the panel top and are 12 apart; a 320-pixel-high
            // low-resolution window gives rows at 288, 300 and 312.
            int[] ys = { clipRect.Height - bottomPanelHeight + 9 * offset, 0, 0 };
            ys[1] = ys[0] + 12 * offset;
            ys[2] = ys[0] + 24 * offset;

            g.DrawString(game.PlayerPoints[0].ToString(), fPanel, bPanel, x, ys[0], sfRight);
            g.DrawString(game.PlayerPoints[1].ToString(), fPanel, bPanel, x, ys[1], sfRight);
            g.DrawString(game.PlayerPoints[2].ToString(), fPanel, bPanel, x, ys[2], sfRight);

            int r = 2 * offset;
            int j = IsHighResolution ? 1 : 0;

            // The row whose index equals (int)game.OnTheMove gets a filled dot; each other row
            // gets two small downward-pointing triangles stacked around its center line.
            for (int i = 0; i < 3; i++)
                if (i == (int)game.OnTheMove)
                    if (IsHighResolution)
                    {
                        // At high resolution the dot moves one pixel up and left and grows by
                        // offset.
                        g.FillEllipse(bPanel, x + 4 * offset - r - j, ys[i] - r - j, r * 2 + offset, r * 2 + offset);
                        g.DrawLine(penPanelLine, x + 4 * offset - r - j, ys[i] - offset, x + 4 * offset - r - j, ys[i] + offset);
                    }
                    else
                    {
                        g.FillEllipse(bPanel, x + 4 * offset - r, ys[i] - r, r * 2, r * 2);
                    }
                else
                {
                    g.FillPolygon(bArrows, new Point[] { 
                        new Point(x + 2 * offset - j, ys[i] - 3 * offset),
                        new Point(x + 7 * offset, ys[i] - 3 * offset),
                        new Point(x + 4 * offset, ys[i]) });
                    g.FillPolygon(bArrows, new Point[] { 
                        new Point(x + 2 * offset - j, ys[i] + 1 * offset),
                        new Point(x + 7 * offset, ys[i] + 1 * offset),
                        new Point(x + 4 * offset, ys[i] + 4 * offset) });
                }

            // thermoX is the bar length for the top score: window width minus the score column
            // minus 71 scaled pixels kept free on the right while playing, or only 17 at the
            // end-of-game menu.
            int thermoX = clipRect.Width - x - 71 * offset;
            // Bars are scaled to the highest score, so its bar spans thermoX. Example: thermoX 180
            // and scores 40, 20, 10 give 180, 90 and 45 pixels.
            int max = Math.Max(game.PlayerPoints[0], Math.Max(game.PlayerPoints[1], game.PlayerPoints[2]));
            // With no cells placed the divisor is fixed at 10 instead of the maximum score.
            if (game.CellsOnPlan.Count == 0)
                max = 10;
            if (gameStatus.Status == GameObjects.GameStatus.StatusType.EndOfGameMenu)
                thermoX = clipRect.Width - x - 17 * offset;
            for (int i = 0; i < 3; i++)
            {
                // Multiplying before dividing keeps the integer rounding to a single truncation at
                // the end.
                int length = game.PlayerPoints[i] * thermoX / max;
                bThermoMeter.Color = colorThermo[i];
                // Each bar is a full 9-pixel dark rectangle, then a 3-pixel lighter strip across
                // its lower part, then an outline over the full rectangle.
                g.FillRectangle(bThermoMeter, x + 9 * offset, ys[i] - 5 * offset, length, 9 * offset);
                bThermoMeter.Color = colorThermoLight[i];
                g.FillRectangle(bThermoMeter, x + 9 * offset, ys[i] + 1 * offset, length, 3 * offset);
                g.DrawRectangle(penThermo, x + 9 * offset, ys[i] - 5 * offset, length, 9 * offset);
            }

            // Zoom buttons, rotate icon, remaining-cells counter and menu hint are only shown
            // outside the end-of-game menu.
            if (gameStatus.Status != GameObjects.GameStatus.StatusType.EndOfGameMenu)
            {
                for (int i = 0; i < zoomDarkLines.Count; i++)
                    g.DrawLines(penZoom, zoomDarkLines[i]);

                for (int i = 0; i < zoomLightLines.Count; i++)
                    g.DrawLines(penLightZoom, zoomLightLines[i]);

                for (int i = 0; i < zoomDarkCircles.Count; i++)
                    g.DrawEllipse(penZoom, zoomDarkCircles[i].X, zoomDarkCircles[i].Y, zoomDarkCircles[i].Width, zoomDarkCircles[i].Height);

                for (int i = 0; i < zoomLightCircles.Count; i++)
                    g.DrawEllipse(penLightZoom, zoomLightCircles[i].X, zoomLightCircles[i].Y, zoomLightCircles[i].Width, zoomLightCircles[i].Height);

                // The rotate icon sits 7 pixels (14 when dpiCoef is at least 2) in from the
                // panel's top-left corner; the icon variant follows the operation mode and is
                // drawn through imgAtt, so it uses whatever color key is currently set there.
                int rotPos = 7;
                if (dpiCoef >= 2.0)
                    rotPos *= 2;
                if (game.OperationMode == GameObjects.Game.OperationModes.MovePlan)
                    g.DrawImage(bmpNoRotate, new Rectangle(rotPos, clipRect.Height - bottomPanelHeight + rotPos, bmpNoRotate.Width, bmpNoRotate.Height), 0, 0, bmpNoRotate.Width, bmpNoRotate.Height, GraphicsUnit.Pixel, imgAtt);
                else g.DrawImage(bmpRotate, new Rectangle(rotPos, clipRect.Height - bottomPanelHeight + rotPos, bmpRotate.Width, bmpRotate.Height), 0, 0, bmpRotate.Width, bmpRotate.Height, GraphicsUnit.Pixel, imgAtt);
                // triangle
                int number = 0;
                // 19, 37 and 61 equal 3n(n+1)+1 for n = 2, 3 and 4; other LevelCells values leave
                // 0. The value shown is that minus the placed cells minus one, and only once it
                // drops to 5 or less. Example: LevelCells 3 with 32 cells gives 37 − 32 − 1 = 4,
                // drawn at the top-left corner.
                if (game.LevelCells == 2)
                    number = 19;
                else if (game.LevelCells == 3)
                    number = 37;
                else if (game.LevelCells == 4)
                    number = 61;

                number = number - game.CellsOnPlan.Count - 1;
                if (number <= 5)
                    g.DrawString(number.ToString(), fNumber, bAccessNumber, (int)(2.0f * dpiCoef), (int)(-2.0f * dpiCoef));

                // Before any cell is placed, a right-pointing triangle (only when the setting
                // allows it) and the label "menu" are drawn on the lowest score row, 41 scaled
                // pixels left of the reserved right end.
                if (game.CellsOnPlan.Count == 0)
                {
                    int triangleHalfLength = (int)(5.0f * dpiCoef);
                    int triangleTall = (int)(10.0f * dpiCoef);
                    Point[] points = new Point[3];
                    points[0].X = clipRect.Width - x - 41 * offset;
                    points[0].Y = ys[2] - (int)(2.0f * dpiCoef);
                    points[1].X = points[0].X - triangleHalfLength;
                    points[1].Y = points[0].Y - triangleTall / 2;
                    points[2].X = points[0].X - triangleHalfLength;
                    points[2].Y = points[0].Y + triangleTall / 2;
                    if (settings.DisplayMenuArrow)
                        gOff.FillPolygon(bTriangle, points);

                    g.DrawString("menu", fTriangle, bFontTriangle, points[1].X + (int)(6.0f * dpiCoef), points[0].Y, sfTriangle);
                }

                // In demo version a line of text is centered at the top of the window.
                if (settings.DemoVersion)
                    g.DrawString(settings.DemoVersionText2[settings.Language], fPanel, bFontTriangle, clipRect.Width / 2, (int)(8.0f * dpiCoef), sfCenter);
            }
        }

        /// <summary>
        /// Clears the window, paints the menu background image and animated shapes, then the
        /// tutorial text panel occupying the bottom 99 scaled pixels: a page arrow, the page
        /// number, five lines of text, a divider and on some pages a next-cell preview. Draw calls
        /// this before DrawGamePlan, which paints the board over the area above the panel.
        /// </summary>
        private void DrawTutorialControls(Graphics g, Rectangle clipRect)
        {
            // top panel for text
            int topPanelHeight = (int)(99.0f * dpiCoef);
            g.FillRectangle(brushBack, clipRect);
            g.DrawImage(bmpMenuBack, 0, clipRect.Height - bmpMenuBack.Height, new Rectangle(0, 0, bmpMenuBack.Width, bmpMenuBack.Height), GraphicsUnit.Pixel);

            DrawBackground(g, clipRect);

            int triangleSize = (int)(15.0f * dpiCoef);
            int triangleOffset = (int)(4.0f * dpiCoef);
            Point[] points = new Point[3];
            // Right-pointing triangle at the panel's top-right corner. At dpiCoef 1 its tip is at
            // (width − 4, panelTop + 19) and its vertical base runs at x = width − 19 from
            // panelTop + 4 to panelTop + 34.
            points[0] = new Point(clipRect.Width - triangleOffset, clipRect.Height - topPanelHeight + triangleOffset + triangleSize);
            points[1] = new Point(clipRect.Width - triangleSize - triangleOffset, clipRect.Height - topPanelHeight + triangleOffset + 2 * triangleSize);
            points[2] = new Point(clipRect.Width - triangleSize - triangleOffset, clipRect.Height - topPanelHeight + triangleOffset);
            g.FillPolygon(bArrow, points);

            sfNumber.Alignment = StringAlignment.Far;
            sfNumber.LineAlignment = StringAlignment.Near;
            // Pages are stored from 0 but numbered from 1 on screen.
            g.DrawString((settings.TutorActivePage + 1).ToString(), fNumber, bArrow, clipRect.Width - triangleOffset - (int)(17.0f * dpiCoef), clipRect.Height - triangleOffset - (int)(25.0f * dpiCoef));

            int y = clipRect.Height - topPanelHeight + (int)(8.0f * dpiCoef);
            // TutorText is indexed by page and line, then by language; each page shows five lines
            // spaced 17 scaled pixels apart starting 8 pixels below the panel top.
            for (int i = 0; i < 5; i++)
            {
                g.DrawString(settings.TutorText[settings.TutorActivePage, i][settings.Language], fTutor, bTutor, (int)(3.0f * dpiCoef), y);
                y += (int)(17.0f * dpiCoef);
            }

            // The width is cast to a whole number of pixels: 2 at dpiCoef 1, 4 at dpiCoef 2.
            borderPen.Width = (int)(2.0f * dpiCoef);
            g.DrawLine(borderPen, 0, clipRect.Height - topPanelHeight, clipRect.Width, clipRect.Height - topPanelHeight);

            // The preview appears only on pages 1 and 2 and only when the tutorial allows adding,
            // centered 46 scaled pixels from the right edge and 21 below the panel's vertical
            // middle.
            if (settings.TutorCanAdd)
                if (settings.TutorActivePage == 1 || settings.TutorActivePage == 2)
                {
                    if (game.NextCell.Position.X == 0 && game.NextCell.Position.Y == 0)
                        RecalculateNextCellPosition();

                    Point cellCenter = new Point();
                    cellCenter.X = clipRect.Width - (int)(46.0f * dpiCoef);
                    cellCenter.Y = clipRect.Height - topPanelHeight / 2 + (int)(21.0f * dpiCoef);
                    if (game.NextCell != null)
                        DrawCell(g, game.NextCell, nextCProps, cellCenter);
                }
        }

        /// <summary>
        /// Paints the board area: a staggered tiled background that scrolls at a quarter of the
        /// board shift, the board outline, removal and collision animations, the first-cell
        /// animation, the visible cells, the cell at [LevelCells, LevelCells] with its rings, the
        /// rotating cell, and the last-move markers. Cell positions are relative to the board
        /// center, which sits at the clip center plus game.GamePlanShift.
        /// </summary>
        private void DrawGamePlan(Graphics g, Rectangle clipRect)
        {
            // Each row of tiles is shifted right by 0.596 of a tile width so rows are staggered; a
            // 200-pixel tile gives a 119-pixel step.
            int width = (int)(bmpGameBack.Width * 0.596f);
            // Quarter-speed scrolling wrapped into one tile; C# % keeps the dividend's sign.
            // Example with a 200×160 tile and shift (−100, 60): (−25, 15), then because Y is
            // positive it becomes (−25 − 119, 15 − 160) = (−144, −145).
            Point shift = new Point(game.GamePlanShift.X / 4 % bmpGameBack.Width, game.GamePlanShift.Y / 4 % bmpGameBack.Height);
            // Y is brought to zero or below so the first row starts at or above the top; moving up
            // one row also moves the stagger back one step, keeping the pattern continuous.
            if (shift.Y > 0)
            {
                shift.Y -= this.bmpGameBack.Height;
                shift.X -= width;
            }

            if (shift.X > 0)
                shift.X -= this.bmpGameBack.Width;

            Rectangle source = new Rectangle(0, 0, bmpGameBack.Width, bmpGameBack.Height);
            Rectangle destination = new Rectangle(0, 0, bmpGameBack.Width, bmpGameBack.Height);
            // Height / tileHeight + 1 rows, counted inclusively, cover the clip area from a start
            // above its top. Each row draws its main tile, tiles to the right until past the
            // width, and tiles to the left until one starts left of −tileWidth.
            for (int i = 0; i <= (clipRect.Height / bmpGameBack.Height) + 1; i++)
            {
                // draw left
                destination.Y = shift.Y + i * bmpGameBack.Height;
                destination.X = shift.X + i * width;
                // The row crossing the clip bottom is cropped, shrinking source and destination
                // together so the tile is cut rather than scaled and nothing spills into the area
                // below the clip.
                if (destination.Y + destination.Height > clipRect.Height)
                {
                    source.Height = destination.Height = clipRect.Height - destination.Y;
                }
                g.DrawImage(bmpGameBack, destination, source, GraphicsUnit.Pixel);

                // draw right
                int first = shift.X + i * width + bmpGameBack.Width;
                while (first < clipRect.Width)
                {
                    destination.X = first;
                    g.DrawImage(bmpGameBack, destination, source, GraphicsUnit.Pixel);
                    first += bmpGameBack.Width;
                }
                // draw negative
                for (int n = shift.X + (i * width) - this.bmpGameBack.Width; n > -this.bmpGameBack.Width; n -= this.bmpGameBack.Width)
                {
                    destination.X = n;
                    g.DrawImage(bmpGameBack, destination, source, GraphicsUnit.Pixel);
                }
            }

            // border
            if (gameStatus.Status != GameObjects.GameStatus.StatusType.Tutorial)
            {
                Point[] points = new Point[gamePlanBorder.Length];
                for (int i = 0; i < gamePlanBorder.Length; i++)
                {
                    points[i].X = gamePlanBorder[i].X + game.GamePlanShift.X + clipRect.Width / 2;
                    points[i].Y = gamePlanBorder[i].Y + game.GamePlanShift.Y + clipRect.Height / 2;
                }
                // Wide dark pass first, then the narrower border pass over the same points.
                g.DrawLines(penDarkBorder, points);
                g.DrawLines(penBorder, points);
            }

            // penCell is shared with DrawCell and DrawFirstCell, so color and width are reset
            // before these outlines.
            penCell.Color = Color.FromArgb(64, 64, 64);
            penCell.Width = game.CProps.OuterLineWidth;

            // pri startu se animuji buňky jedna po druhé
            for (int i = 0; i < game.AnimRemovedCells.Count; i++)
            {
                this.cellCenter.X = game.GamePlanShift.X + game.AnimRemovedCells[i].Position.X + clipRect.Width / 2;
                this.cellCenter.Y = game.GamePlanShift.Y + game.AnimRemovedCells[i].Position.Y + clipRect.Height / 2;
                for (int j = 0; j < 6; j++)
                {
                    drawHexaPoints[j].X = (game.CProps.LinePointsPosition[j].X * game.AnimRemovedCells[i].State) / 6 + cellCenter.X;
                    drawHexaPoints[j].Y = (game.CProps.LinePointsPosition[j].Y * game.AnimRemovedCells[i].State) / 6 + cellCenter.Y;
                }
                drawHexaPoints[6].X = (game.CProps.LinePointsPosition[0].X * game.AnimRemovedCells[i].State) / 6 + this.cellCenter.X;
                this.drawHexaPoints[6].Y = (game.CProps.LinePointsPosition[0].Y * game.AnimRemovedCells[i].State) / 6 + this.cellCenter.Y;
                g.DrawPolygon(this.penCell, this.drawHexaPoints);
            }

            // pri startu se animuji buňky jedna po druhé
            for (int i = 0; i < game.AnimCollisions.Count; i++)
            {
                cellCenter.X = game.GamePlanShift.X + game.AnimCollisions[i].Position.X + clipRect.Width / 2;
                cellCenter.Y = game.GamePlanShift.Y + game.AnimCollisions[i].Position.Y + clipRect.Height / 2;
                int minLineLength = game.CProps.InnerLineWidth * 2 + (game.CProps.InnerLineWidth * (6 - game.AnimCollisions[i].State)) / 6;
                int shadow = game.CProps.InnerBoldLineWidth - game.CProps.InnerLineWidth;
                brushCell.Color = Color.Black;
                g.FillEllipse(brushCell, cellCenter.X - (minLineLength + shadow) / 2, cellCenter.Y - (minLineLength + shadow) / 2, minLineLength + shadow, minLineLength + shadow);
                brushCell.Color = colorLine[(int)game.AnimCollisions[i].WhoseIs];
                g.FillEllipse(brushCell, cellCenter.X - minLineLength / 2, cellCenter.Y - minLineLength / 2, minLineLength, minLineLength);
            }

            // draw first cell
            if (game.TimerFirstCell.Enabled)
            {
                this.cellCenter.X = game.GamePlanShift.X + this.game.AnimFirstCell.Position.X + clipRect.Width / 2;
                this.cellCenter.Y = game.GamePlanShift.Y + this.game.AnimFirstCell.Position.Y + clipRect.Height / 2;

                if (IsHighResolution)
                    penCell.Width = 2;
                for (int i = 0; i < 6; i++)
                {
                    int color = 64 + ((game.AnimFirstCell.State - 7) * 43) / 17;
                    penCell.Color = Color.FromArgb(color, color, color);
                    g.DrawLine(penCell,
                        (game.CProps.LinePointsPosition[i].X * (game.AnimFirstCell.State - 6)) / 32 + cellCenter.X,
                        (game.CProps.LinePointsPosition[i].Y * (game.AnimFirstCell.State - 6)) / 32 + cellCenter.Y,
                        (game.CProps.LinePointsPosition[i].X * game.AnimFirstCell.State) / 32 + cellCenter.X,
                        (game.CProps.LinePointsPosition[i].Y * game.AnimFirstCell.State) / 32 + cellCenter.Y);
                }
            }

            // Only cells in VisibleCells are drawn; the cell being rotated is skipped while
            // rotation runs because it is drawn later with RotateCProps.
            for (int i = 0; i < this.game.VisibleCells.Count; i++)
                if (game.Cells[game.VisibleCells[i].X, game.VisibleCells[i].Y] != null)
                {
                    cellCenter.X = game.GamePlanShift.X + game.Cells[game.VisibleCells[i].X, game.VisibleCells[i].Y].Position.X + clipRect.Width / 2;
                    cellCenter.Y = game.GamePlanShift.Y + game.Cells[game.VisibleCells[i].X, game.VisibleCells[i].Y].Position.Y + clipRect.Height / 2;
                    if (game.Cells[game.VisibleCells[i].X, game.VisibleCells[i].Y] != game.CellToRotate || !this.game.RotateTime)    // pokud se nanima
                        DrawCell(g, game.Cells[game.VisibleCells[i].X, game.VisibleCells[i].Y], game.CProps, cellCenter);
                }

            // pridavana bunka je vzdy nejhorni
            cellCenter.X = game.GamePlanShift.X + game.Cells[game.LevelCells, game.LevelCells].Position.X + clipRect.Width / 2;
            cellCenter.Y = game.GamePlanShift.Y + game.Cells[game.LevelCells, game.LevelCells].Position.Y + clipRect.Height / 2;
            // The cell at [LevelCells, LevelCells] is drawn again after the loop so it lies above
            // its neighbours. DrawFirstCell redraws the border from drawHexaPoints as DrawCell
            // just left them, so these two calls must stay adjacent and use the same center.
            DrawCell(g, game.Cells[game.LevelCells, game.LevelCells], game.CProps, cellCenter);
            DrawFirstCell(g, game.Cells[game.LevelCells, game.LevelCells], game.CProps, cellCenter);

            // rotovana bunka
            if (game.RotateTime)
            {
                // The rotating cell is drawn last with its own RotateCProps geometry.
                cellCenter.X = game.GamePlanShift.X + game.CellToRotate.Position.X + clipRect.Width / 2;
                cellCenter.Y = game.GamePlanShift.Y + game.CellToRotate.Position.Y + clipRect.Height / 2;
                DrawCell(g, game.CellToRotate, game.RotateCProps, cellCenter);
            }

            // Markers are drawn in turn order starting with the player on the move: for OnTheMove
            // 1 the calls use 1, (1+4)%3 = 2 and (1+5)%3 = 0. usedPoints collects the marked cell
            // indices so markers sharing a cell are offset.
            List<Point> usedPoints = new List<Point>();

            DrawDot(g, clipRect, (int) game.OnTheMove, ref usedPoints);
            DrawDot(g, clipRect, ((int)game.OnTheMove + 4) % 3, ref usedPoints);
            DrawDot(g, clipRect, ((int)game.OnTheMove + 5) % 3, ref usedPoints);
        }

        /// <summary>
        /// Draws player i's marker on the last cell it placed, only when the player is alive, the
        /// stored index is not −1 and that cell exists.
        /// </summary>
        private void DrawDot(Graphics g, Rectangle clipRect, int i, ref List<Point> usedPoints)
        {
            // vykresleni poslední buňky
            if (game.PlayerIsAlive[i] && game.PlayerLastCellIndex[i].X != -1 && game.PlayerLastCellIndex[i].Y != -1 && game.Cells[game.PlayerLastCellIndex[i].X, game.PlayerLastCellIndex[i].Y] != null)
            {
                Point lastCellCenter = new Point(
                    game.GamePlanShift.X + game.Cells[game.PlayerLastCellIndex[i].X, game.PlayerLastCellIndex[i].Y].Position.X + clipRect.Width / 2,
                    game.GamePlanShift.Y + game.Cells[game.PlayerLastCellIndex[i].X, game.PlayerLastCellIndex[i].Y].Position.Y + clipRect.Height / 2);

                // Each earlier marker on the same cell index moves this one further up and left by
                // max(InnerLineWidth / 4, 1). Example: InnerLineWidth 8 puts a second marker 2
                // pixels off and a third 4 pixels off.
                int shift = 0;
                for (int j = 0; j < usedPoints.Count; j++)
                {
                    Point pnt = usedPoints[j];
                    if (pnt.X == game.PlayerLastCellIndex[i].X)
                        if (usedPoints[j].Y == game.PlayerLastCellIndex[i].Y)
                            shift += Math.Max(game.CProps.InnerLineWidth / 4, 1);

                }
                usedPoints.Add(game.PlayerLastCellIndex[i]);
                brush.Color = this.colorLastAddedCell[i];
                int length = game.CProps.InnerLineWidth;
                // A width of 5 is raised to 6, so the core drawn next is 3 pixels wide instead of
                // 2.
                if (length == 5)
                    length += 1;
                g.FillEllipse(brush, lastCellCenter.X - length / 2 - shift, lastCellCenter.Y - length / 2 - shift, length, length);
                // The core has half the outer diameter, the lighter player color and the same
                // shifted center.
                length = length / 2;
                brush.Color = this.colorLastAddedCellLight[i];
                g.FillEllipse(brush, lastCellCenter.X - length / 2 - shift, lastCellCenter.Y - length / 2 - shift, length, length);
            }
        }

        /// <summary>
        /// Draws three lines centered at the top of the window: EndGameStrings[0], the winner's
        /// string on a filled box, and EndGameStrings[5]. The winner's string is the entry one past
        /// the winner's enum value, and the box uses the same red, lime green, royal blue or light
        /// gray as the inner lines.
        /// </summary>
        private void DrawEndScore(Graphics gOff, Rectangle rectangleWholeWindow)
        {
            sfCenter.Alignment = StringAlignment.Center;
            sfCenter.LineAlignment = StringAlignment.Near;
            gOff.DrawString(settings.EndGameStrings[0][settings.Language], fEndTitle1, bEndTitle1, rectangleWholeWindow.Width / 2, (int)(0 * dpiCoef), sfCenter);
            if (game.WhoWon == GameObjects.Cells.Cell.WhoseIsType.Player1)
                bEndTitle2.Color = Color.Red;
            else
                if (game.WhoWon == GameObjects.Cells.Cell.WhoseIsType.Player2)
                    bEndTitle2.Color = Color.LimeGreen;
                else
                    if (game.WhoWon == GameObjects.Cells.Cell.WhoseIsType.Player3)
                        bEndTitle2.Color = Color.RoyalBlue;
                    else
                        bEndTitle2.Color = Color.LightGray;

            // The box is the measured text width plus 9 scaled pixels, centered, filled and then
            // outlined with the same rectangle.
            int width = (int)gOff.MeasureString(settings.EndGameStrings[(int)game.WhoWon + 1][settings.Language], fEndTitle2).Width + (int)(9.0f * dpiCoef);
            gOff.FillRectangle(bEndTitle2, rectangleWholeWindow.Width / 2 - width / 2 - (int)(2.0f * dpiCoef), (int)(18 * dpiCoef), width + (int)(1.0f * dpiCoef), (int)(24.0f * dpiCoef));
            gOff.DrawRectangle(penEndLine, rectangleWholeWindow.Width / 2 - width / 2 - (int)(2f * dpiCoef), (int)(18.0f * dpiCoef), width + (int)(1.0f * dpiCoef), (int)(24.0f * dpiCoef));

            gOff.DrawString(settings.EndGameStrings[(int)game.WhoWon + 1][settings.Language], fEndTitle2, bEndTitle1, rectangleWholeWindow.Width / 2, (int)(21 * dpiCoef), sfCenter);
            gOff.DrawString(settings.EndGameStrings[5][settings.Language], fEndTitle1, bEndTitle1, rectangleWholeWindow.Width / 2, (int)(43 * dpiCoef), sfCenter);
        }

        /// <summary>
        /// Draws a centered dialog box over the current menu: margins of 16 and a height of 160,
        /// both doubled at high resolution. Example: a 240-pixel-wide low-resolution window gives a
        /// 208×160 box starting at x 16.
        /// </summary>
        private void DrawDemoAlert(Graphics gOff, Rectangle rectangleWholeWindow)
        {
            int sizeCoef = 1;
            if (IsHighResolution)
                sizeCoef = 2;

            int width = rectangleWholeWindow.Width - 32 * sizeCoef;
            int height = 160 * sizeCoef;
            // These pens and brushes are created on every call and disposed at its end.
            Pen penBlack = new Pen(Color.FromArgb(64, 64, 64), sizeCoef);
            Pen penRed = new Pen(Color.FromArgb(235, 137, 99), sizeCoef);
            Pen penLightRed = new Pen(Color.FromArgb(255, 150, 108), sizeCoef);
            SolidBrush bBodyBack = new SolidBrush(Color.FromArgb(250, 225, 216));
            SolidBrush bTitleBack = new SolidBrush(Color.FromArgb(248, 209, 194));
            Pen penLine = new Pen(Color.FromArgb(235, 199, 194));

            int y = rectangleWholeWindow.Height / 2 - height / 2;
            gOff.FillRectangle(bBodyBack, 16 * sizeCoef, y, width, height);
            gOff.FillRectangle(bTitleBack, 16 * sizeCoef, y, width, 42 * sizeCoef);
            gOff.DrawLine(penLine, 16 * sizeCoef, y + 42 * sizeCoef, 16 * sizeCoef + width, y + 42 * sizeCoef);
            gOff.DrawRectangle(penBlack, 16 * sizeCoef, y, width, height);

            // Nested frames one step apart inside the outer black frame: two reddish, one lighter
            // reddish, then black again.
            gOff.DrawRectangle(penRed, 17 * sizeCoef, y + 1 * sizeCoef, width - 2 * sizeCoef, height - 2 * sizeCoef);
            gOff.DrawRectangle(penRed, 18 * sizeCoef, y + 2 * sizeCoef, width - 4 * sizeCoef, height - 4 * sizeCoef);
            gOff.DrawRectangle(penLightRed, 19 * sizeCoef, y + 3 * sizeCoef, width - 6 * sizeCoef, height - 6 * sizeCoef);
            gOff.DrawRectangle(penBlack, 20 * sizeCoef, y + 4 * sizeCoef, width - 8 * sizeCoef, height - 8 * sizeCoef);

            // The local fWhite hides the field and refers to the bold fSmallText, used for the two
            // headings and the last line; fBlack is the regular fSmallText2.
            Font fBlack = fSmallText2;
            Font fWhite = fSmallText;
            sfCenter.Alignment = StringAlignment.Center;
            SolidBrush bTextBrush = new SolidBrush(Color.Black);
            gOff.DrawString(settings.DemoAlertStrings[0][settings.Language], fBlack, bTextBrush, rectangleWholeWindow.Width / 2, y + 16 * sizeCoef, sfCenter);
            gOff.DrawString(settings.DemoAlertStrings[1][settings.Language], fWhite, bTextBrush, rectangleWholeWindow.Width / 2, y + 31 * sizeCoef, sfCenter);
            gOff.DrawString("- " + settings.DemoAlertStrings[2][settings.Language], fBlack, bTextBrush, 55 * sizeCoef, y + 51 * sizeCoef);
            gOff.DrawString("- " + settings.DemoAlertStrings[3][settings.Language], fBlack, bTextBrush, 55 * sizeCoef, y + 66 * sizeCoef);
            gOff.DrawString("- " + settings.DemoAlertStrings[4][settings.Language], fBlack, bTextBrush, 55 * sizeCoef, y + 81 * sizeCoef);
            gOff.DrawString("- " + settings.DemoAlertStrings[5][settings.Language], fBlack, bTextBrush, 55 * sizeCoef, y + 96 * sizeCoef);
            gOff.DrawString("- " + settings.DemoAlertStrings[6][settings.Language], fBlack, bTextBrush, 55 * sizeCoef, y + 111 * sizeCoef);
            gOff.DrawString(settings.DemoAlertStrings[7][settings.Language], fWhite, bTextBrush, rectangleWholeWindow.Width / 2, y + 143 * sizeCoef, sfCenter);
            penBlack.Dispose();
            penRed.Dispose();
            penLightRed.Dispose();
            bBodyBack.Dispose();
            bTitleBack.Dispose();
            penLine.Dispose();
            bTextBrush.Dispose();
        }

        /// <summary>
        /// Clears the window, paints the menu background image and animated shapes, then each
        /// visible item of menu: a centered title for plain items, or a header with a title and a
        /// row of options for items with parameters, each inside its border polygon. The selected
        /// item gets a thicker border, and drawLogo adds the logo and demo text.
        /// </summary>
        private void DrawMenu(Graphics g, Rectangle clipRect, MyMenu menu, bool drawLogo, bool drawMenuTitle)
        {
            // The main menu's item 1 and item 2 activity is refreshed from settings on every menu
            // draw, whichever menu is being drawn.
            mainMenu.Items[1].IsActive = settings.PlayingGameNow;
            mainMenu.Items[2].IsActive = settings.CanUndoMove;

            g.FillRectangle(brushBack, clipRect);
            g.DrawImage(bmpMenuBack, 0, clipRect.Height - bmpMenuBack.Height, new Rectangle(0, 0, bmpMenuBack.Width, bmpMenuBack.Height), GraphicsUnit.Pixel);

            DrawBackground(g, clipRect);

            for (int i = 0; i < menu.Items.Count; i++)
            {
                if (menu.Items[i].Visible)
                {
                    // vykreslit text
                    StringFormat sf = sfCenter;
                    // sf is the shared sfCenter object, not a copy, so the alignments set in this
                    // loop stay on sfCenter after DrawMenu returns.
                    sf.LineAlignment = StringAlignment.Center;
                    int x = 0, y = 0;

                    // A plain item's title is centered in its rectangle; it is drawn light when
                    // the item is inactive or when a demo alert is shown over the menu.
                    if (menu.Items[i].Parameters.Count == 0)
                    {
                        sf.Alignment = StringAlignment.Center;
                        x = menu.MenuRect.X + menu.MenuRect.Width / 2;
                        y = menu.MenuRect.Y + menu.Items[i].Rect.Y + menu.Items[i].Rect.Height / 2;

                        if (menu.Items[i].IsActive)
                        {
                            if (gameStatus.Status == GameObjects.GameStatus.StatusType.DemoAlertFromMenu || gameStatus.Status == GameObjects.GameStatus.StatusType.DemoAlertFromSettings || gameStatus.Status == GameObjects.GameStatus.StatusType.DemoAlertBeforeEnd)
                                g.DrawString(menu.Items[i].Title[settings.Language], fText, bLightMenuText, x, y, sf);
                            else 
                                g.DrawString(menu.Items[i].Title[settings.Language], fText, bMenuText, x, y, sf);
                        }
                        else
                            g.DrawString(menu.Items[i].Title[settings.Language], fText, bLightMenuText, x, y, sf);
                    }
                    else
                    {
                        // draw title background
                        g.FillPolygon(bTitleBackground, menu.Items[i].HeaderPoints);
                        // Header background polygon, then a divider between header points 3 and 4;
                        // the title with an added colon is centered at a quarter of the item
                        // height.
                        g.DrawLine(middleLinePen, menu.Items[i].HeaderPoints[3].X, menu.Items[i].HeaderPoints[3].Y, menu.Items[i].HeaderPoints[4].X, menu.Items[i].HeaderPoints[4].Y);

                        sf.Alignment = StringAlignment.Center;
                        x = menu.MenuRect.X + menu.MenuRect.Width / 2;
                        y = menu.MenuRect.Y + menu.Items[i].Rect.Y + menu.Items[i].Rect.Height / 4;

                        if (gameStatus.Status == GameObjects.GameStatus.StatusType.DemoAlertFromSettings)
                            g.DrawString(menu.Items[i].Title[settings.Language] + ":", fSmallText, bLightMenuTitleText, x, y, sf);
                        else
                            g.DrawString(menu.Items[i].Title[settings.Language] + ":", fSmallText, bMenuTitleText, x, y, sf);

                        // Options run left to right from 6 scaled pixels in, each advancing x by
                        // its measured width with " | " between them; only the selected option is
                        // dark, except during the settings demo alert. Example: options "Off" and
                        // "On" with SelectedParameter 1 draw "Off" light, the separator, then "On"
                        // dark.
                        sf.Alignment = StringAlignment.Near;
                        x = menu.MenuRect.X + (int)(dpiCoef * 6);
                        y = menu.MenuRect.Y + menu.Items[i].Rect.Y + menu.Items[i].Rect.Height * 3 / 4;

                        for (int j = 0; j < menu.Items[i].Parameters.Count; j++)
                        {
                            if (menu.Items[i].SelectedParameter == j)
                            {
                                if (gameStatus.Status == GameObjects.GameStatus.StatusType.DemoAlertFromSettings)
                                    g.DrawString(menu.Items[i].Parameters[j][settings.Language], fSmallText, bLightMenuText, x, y, sf);
                                else
                                    g.DrawString(menu.Items[i].Parameters[j][settings.Language], fSmallText, bMenuText, x, y, sf);
                            }
                            else
                                g.DrawString(menu.Items[i].Parameters[j][settings.Language], fSmallText, bLightMenuText, x, y, sf);

                            SizeF size = g.MeasureString(menu.Items[i].Parameters[j][settings.Language], fSmallText);
                            x += (int)size.Width;

                            if (j != menu.Items[i].Parameters.Count - 1)
                            {
                                g.DrawString(" | ", fSmallText2, bMenuText, x, y, sf);
                                size = g.MeasureString(" | ", fSmallText2);
                                x += (int)size.Width;
                            }
                        }
                        // In demo version items 0 to 4 get a small gray marker at the header's
                        // left: a filled 10×9 box with a bracket-shaped line rising above it,
                        // doubled at high resolution.
                        if (i >= 0 && i <= 4 && settings.DemoVersion)   // 0,1,2,3,4
                        {
                            SolidBrush b = new SolidBrush(Color.FromArgb(120, 120, 120));
                            int offset = 1;
                            if (IsHighResolution)
                                offset = 2;
                            Rectangle starR = new Rectangle(menu.MenuRect.X + 6 * offset, menu.MenuRect.Y + menu.Items[i].Rect.Y + menu.Items[i].Rect.Height / 4 - 2 * offset, 10 * offset, 9 * offset);
                            g.FillRectangle(b, starR);
                            Pen p = new Pen(b.Color, 2 * offset);
                            Point[] ps = new Point[6];
                            ps[0].X = starR.X + 2 * offset; ps[0].Y = starR.Y;
                            ps[1].X = starR.X + 2 * offset; ps[1].Y = starR.Y - 2 * offset;
                            ps[2].X = starR.X + 2 * offset; ps[2].Y = starR.Y - 3 * offset;
                            ps[3].X = starR.X + starR.Width - 2 * offset; ps[3].Y = starR.Y - 3 * offset;
                            ps[4].X = starR.X + starR.Width - 2 * offset; ps[4].Y = starR.Y - 2 * offset;
                            ps[5].X = starR.X + starR.Width - 2 * offset; ps[5].Y = starR.Y;
                            g.DrawLines(p, ps);
                        }
                    }

                    // vykreslit okolni pravidelny sestiuhelnik
                    if (IsHighResolution)
                        borderPen.Width = 2.0f;
                    else
                        borderPen.Width = 1.0f;

                    // Each visible item's border polygon is drawn 1 pixel wide, 2 at high
                    // resolution.
                    g.DrawPolygon(borderPen, menu.Items[i].BorderPoints);

                }
            }

            // draw selected item
            if (menu.SelectedItem != -1)
            {
                // The selected item's border is redrawn at three times the normal width: 3 or 6
                // pixels.
                if (IsHighResolution)
                    borderPen.Width = 2.0f;
                else
                    borderPen.Width = 1.0f;

                borderPen.Width *= 3;

                g.DrawPolygon(borderPen, menu.Items[menu.SelectedItem].BorderPoints);
            }

            if (drawLogo)
            {
                // Pixels of exactly the key color are left transparent; the key remains set on
                // imgAtt for later draws. The logo is centered horizontally at the top.
                imgAtt.SetColorKey(Color.FromArgb(255, 153, 230), Color.FromArgb(255, 153, 230));
                g.DrawImage(bmpLogo, new Rectangle((clipRect.Width - bmpLogo.Width) / 2, 0, bmpLogo.Width, bmpLogo.Height), 0, 0, bmpLogo.Width, bmpLogo.Height, GraphicsUnit.Pixel, imgAtt);

                // In demo version a text line is placed 88 scaled pixels left of center and 88
                // down.
                if (settings.DemoVersion)
                    g.DrawString(settings.DemoVersionText[settings.Language], fBigDemo, bFontTriangle, clipRect.Width / 2 - (int)(88 * dpiCoef), (int)(88 * dpiCoef));
            }
        }

        /// <summary>
        /// Draws each animated shape in settings.AnimStates, from last to first, as a gray outline
        /// whose shade runs from the end color at the start to the start color at a quarter of the
        /// animation and back. Example: InitialState 100 and State 90 give peak 25 and elapsed 10,
        /// so ratio = 1 − 15/25 = 0.4; with end red 220 and start red 120 the gray is 220 +
        /// (int)(0.4 × −100) = 180.
        /// </summary>
        private void DrawBackground(Graphics g, Rectangle clipRect)
        {
            // The pen is created per call and disposed after the loop; only the red channel of the
            // two border colors is used, producing gray.
            Pen pen = new Pen(Color.Black, 1.0f);
            for (int i = settings.AnimStates.Count - 1; i >= 0; i--)
            {
                GameSettings.Settings.MenuAnimState state = settings.AnimStates[i];
                pen.Width = state.StartParams.BorderWidth;

                float ratio;
                int peak = state.InitialState / 4;
                int elapsed = state.InitialState - state.State;
                if (elapsed <= peak)
                    ratio = (float)(peak - elapsed) / peak;
                else
                    ratio = (float)(elapsed - peak) / (state.InitialState - peak);
                ratio = 1.0f - ratio;

                int color = state.EndParams.BorderColor.R + (int)(ratio * (state.StartParams.BorderColor.R - state.EndParams.BorderColor.R));
                pen.Color = Color.FromArgb(color, color, color);

                float radius = state.StartParams.Radius;
                float rotation = state.StartParams.Rotation;
                Point center = state.StartParams.Center;
                // Circles use the radius truncated to whole pixels; hexagons put a vertex every 60
                // degrees from Rotation, with y subtracted so growing angles turn counterclockwise
                // on screen, and a seventh point closes the outline.
                if (state.StartParams.AnimType == GameSettings.Settings.MenuAnimType.Circle)
                    g.DrawEllipse(pen, center.X - (int)radius, center.Y - (int)radius, (int)radius * 2, (int)radius * 2);
                else if (state.StartParams.AnimType == GameSettings.Settings.MenuAnimType.Hexagon)
                {
                    Point[] points = new Point[7];
                    float angle = 0;
                    for (int j = 0; j < 6; j++)
                    {
                        angle = rotation + j * (float)Math.PI / 3.0f;
                        points[j] = new Point(center.X + (int)(Math.Cos(angle) * radius), center.Y - (int)(Math.Sin(angle) * radius));
                    }
                    points[6] = points[0];
                    g.DrawLines(pen, points);
                }
            }
            pen.Dispose();
        }

        /// <summary>
        /// Paints one hexagonal cell at center using the offsets in cp: owner-colored fill, a
        /// lighter highlight polygon, each inner line in up to three passes, then the outer border.
        /// drawHexaPoints is left holding this cell's outline for DrawFirstCell.
        /// </summary>
        private void DrawCell(Graphics g, GameObjects.Cells.Cell c, GameObjects.Cells.CellProps cp, Point center)
        {
            // kresleni buňky
            brushCell.Color = colorBackground[(int)c.WhoseIs];
            for (int i = 0; i < 6; i++)
            {
                drawHexaPoints[i].X = cp.LinePointsPosition[i].X + center.X;
                drawHexaPoints[i].Y = cp.LinePointsPosition[i].Y + center.Y;
            }
            drawHexaPoints[6].X = cp.LinePointsPosition[0].X + center.X;
            drawHexaPoints[6].Y = cp.LinePointsPosition[0].Y + center.Y;
            g.FillPolygon(brushCell, drawHexaPoints);

            // kresleni odrazu
            drawReflectionPoints[0].X = cp.ReflectionPoints[1].X + center.X;
            // The highlight polygon is the two reflection points in reverse order followed by
            // hexagon vertices 1, 2 and 3, so it fills the band along the edges between those
            // vertices.
            drawReflectionPoints[0].Y = cp.ReflectionPoints[1].Y + center.Y;
            drawReflectionPoints[1].X = cp.ReflectionPoints[0].X + center.X;
            drawReflectionPoints[1].Y = cp.ReflectionPoints[0].Y + center.Y;
            for (int i = 1; i <= 3; i++)
            {
                drawReflectionPoints[i + 1].X = cp.LinePointsPosition[i].X + center.X;
                drawReflectionPoints[i + 1].Y = cp.LinePointsPosition[i].Y + center.Y;
            }
            brushCell.Color = colorReflection[(int)c.WhoseIs];
            g.FillPolygon(brushCell, drawReflectionPoints);

            // kresleni vnitrni cary    
            for (int i = 0; i < 6; i++)
            {
                // Lines with no points are skipped; the others are translated by center into the
                // shared drawPoints array.
                if (c.LinePositions[i].Count > 0)
                {
                    drawPoints = new Point[c.LinePositions[i].Count];
                    for (int j = 0; j < c.LinePositions[i].Count; j++)
                    {
                        drawPoints[j].X = c.LinePositions[i][j].X + center.X;
                        drawPoints[j].Y = c.LinePositions[i][j].Y + center.Y;
                    }
                    // The wide shadow pass is skipped while a drag and drop runs; the black bold
                    // pass always follows, and the player-colored pass only when the exit has an
                    // owner, so unowned lines stay black.
                    if (!this.game.DragDropTime)
                    {
                        penCell.Color = this.colorDarkBackground[(int)c.WhoseIs];
                        penCell.Width = cp.InnerShadowLineWidth;
                        g.DrawLines(this.penCell, this.drawPoints);
                    }
                    penCell.Width = cp.InnerBoldLineWidth;
                    penCell.Color = this.colorBoldLine;
                    g.DrawLines(this.penCell, this.drawPoints);
                    penCell.Width = cp.InnerLineWidth;
                    penCell.Color = this.colorLine[(int)c.Exits[i]];
                    if (c.Exits[i] != Cell.WhoseIsType.Null)
                        g.DrawLines(penCell, drawPoints);
                }
            }

            // border
            penCell.Color = Color.FromArgb(64, 64, 64);
            // The border uses OuterLineWidth; the repeated seventh point closes the outline.
            penCell.Width = cp.OuterLineWidth;
            g.DrawPolygon(penCell, drawHexaPoints);
        }

        private void DrawFirstCell(Graphics g, GameObjects.Cells.Cell c, GameObjects.Cells.CellProps cp, Point center)
        {
            // kresleni vnitrni cary    
            for (int i = 0; i < 6; i += 2)
                if (c.LinePositions[i].Count > 0)
                {
                    drawPoints = new Point[c.LinePositions[i].Count];
                    for (int j = 0; j < c.LinePositions[i].Count; j++)
                    {
                        drawPoints[j].X = c.LinePositions[i][j].X + center.X;
                        drawPoints[j].Y = c.LinePositions[i][j].Y + center.Y;
                    }

                    int length = (int)(cp.InnerLineWidth * 2.2f);
                    brushCell.Color = colorDarkBackground[(int)c.WhoseIs];
                    int width = length + cp.InnerShadowLineWidth;
                    g.FillEllipse(brushCell, drawPoints[1].X - width / 2, drawPoints[1].Y - width / 2, width, width);

                    penCell.Width = cp.InnerBoldLineWidth;
                    penCell.Color = Color.Black;
                    g.DrawLines(penCell, drawPoints);

                    brushCell.Color = Color.Black;
                    width = length + cp.InnerBoldLineWidth;
                    g.FillEllipse(brushCell, drawPoints[1].X - width / 2, drawPoints[1].Y - width / 2, width, width);

                    penCell.Width = cp.InnerLineWidth;
                    penCell.Color = colorLine[(int)c.Exits[i]];
                    if (c.Exits[i] != Cell.WhoseIsType.Null)
                    {
                        brushCell.Color = penCell.Color;
                        width = length + cp.InnerLineWidth;
                        g.FillEllipse(brushCell, drawPoints[1].X - width / 2, drawPoints[1].Y - width / 2, width, width);

                        g.DrawLines(penCell, drawPoints);
                    }

                    brushCell.Color = Color.Black;
                    width = length - cp.InnerLineWidth;
                    g.FillEllipse(brushCell, drawPoints[1].X - width / 2, drawPoints[1].Y - width / 2, width, width);

                    brushCell.Color = colorDarkBackground[(int)c.WhoseIs];
                    width = length - cp.InnerBoldLineWidth;
                    g.FillEllipse(brushCell, drawPoints[1].X - width / 2, drawPoints[1].Y - width / 2, width, width);
                    // When the innermost disk shrinks to 1 pixel, a short one-pixel dark line is
                    // added beside its center.
                    if (width == 1)
                    {
                        penCell.Width = 1;
                        penCell.Color = colorDarkBackground[(int)c.WhoseIs];
                        g.DrawLine(penCell, drawPoints[1].X + 1, drawPoints[1].Y, drawPoints[1].X + 1, drawPoints[1].Y + 1);
                    }
                }

            // border
            penCell.Color = Color.FromArgb(64, 64, 64);
            penCell.Width = cp.OuterLineWidth;
            // The border is redrawn from drawHexaPoints as DrawCell left them, so DrawCell must
            // have just drawn this cell at the same center.
            g.DrawLines(penCell, drawHexaPoints);
        }

        /// <summary>
        /// Keeps references to the shared game, menus, status and settings, derives dpiCoef,
        /// configures the string formats and picks a resolution set by DPI. Below 192 DPI it loads
        /// low-resolution images, a preview size of 25, a 41-pixel panel and border pens of 3 and
        /// 5; from 192 up it uses high-resolution images, 49, 82, pens of 6 and 8, 2-pixel top
        /// lines and, off Windows CE, doubled fonts.
        /// </summary>
        public GDIDrawer(GameObjects.Game gameToDraw, float DPI, MyMenu mMenu, MyMenu sMenu, GameObjects.GameStatus gStatus, GameSettings.Settings sett)
        {
            game = gameToDraw;
            mainMenu = mMenu;
            settingsMenu = sMenu;
            gameStatus = gStatus;
            settings = sett;
            dpiCoef = DPI / 96.0f;
            penZoom.Width = (int)(1 * dpiCoef);
            penLightZoom.Width = (int)(1 * dpiCoef);

            sfRight.Alignment = StringAlignment.Far;
            sfRight.LineAlignment = StringAlignment.Center;

            sfTriangle.LineAlignment = StringAlignment.Center;

            if (DPI < 192)
            {
                nextCProps.Change(25, 0);

                bmpGameBack = CopyBitmap(ImagesResources.back1);
                bmpLogo = CopyBitmap(ImagesResources.logo_qvga);
                bmpMenuBack = CopyBitmap(ImagesResources.menu_qvga);
                bmpStar = CopyBitmap(ImagesResources.star1_qvga);
                bmpGreyStar = CopyBitmap(ImagesResources.star2_qvga);
                bmpRotate = CopyBitmap(ImagesResources.rotate_qvga);
                bmpNoRotate = CopyBitmap(ImagesResources.no_rotate_qvga);					

                penBorder.Width = 3;
                penDarkBorder.Width = penBorder.Width + 2;
                penTopLine.Width = penTopLine2.Width = 1;
                bottomPanelHeight = 41;
                IsHighResolution = false;
            }
            else
            {
                nextCProps.Change(49, 0);

                bmpGameBack = CopyBitmap(ImagesResources.back1_vga);
                bmpLogo = CopyBitmap(ImagesResources.logo_vga);
                bmpMenuBack = CopyBitmap(ImagesResources.menu_vga);
                bmpStar = CopyBitmap(ImagesResources.star1_vga);
                bmpGreyStar = CopyBitmap(ImagesResources.star2_vga);
                bmpRotate = CopyBitmap(ImagesResources.rotate_vga);
                bmpNoRotate = CopyBitmap(ImagesResources.no_rotate_vga);

                penBorder.Width = 6;
                penDarkBorder.Width = penBorder.Width + 2;
                penTopLine.Width = penTopLine2.Width = 2;
                bottomPanelHeight = 82;
                this.IsHighResolution = true;
                // Fonts are only doubled when not running on Windows CE.
                if (Environment.OSVersion.Platform != PlatformID.WinCE)
                    ResizeFontsForPC();
            }

            // With a game present, the preview cell's inner lines are rebuilt for nextCProps.
            if (game != null)
                game.NextCell.RecalculateInnerLines(nextCProps);
        }

        /// <summary>
        /// Replaces the field fonts with new ones of twice the point size, keeping family and
        /// style.
        /// </summary>
        private void ResizeFontsForPC()
        {
            fTinyText = new Font(FontFamily.GenericSansSerif, fTinyText.Size * 2, System.Drawing.FontStyle.Regular);
            fTinyText2 = new Font(FontFamily.GenericSansSerif, fTinyText2.Size * 2, System.Drawing.FontStyle.Regular);
            fTinyBoldText = new Font(FontFamily.GenericSansSerif, fTinyBoldText.Size * 2, System.Drawing.FontStyle.Bold);
            fTutor = new Font(FontFamily.GenericSansSerif, fTutor.Size * 2, System.Drawing.FontStyle.Regular);
            fCredits = new Font(FontFamily.GenericSansSerif, fCredits.Size * 2, System.Drawing.FontStyle.Bold);

            fNumber = new Font(FontFamily.GenericSansSerif, fNumber.Size * 2, System.Drawing.FontStyle.Bold);
            fText = new Font(FontFamily.GenericSansSerif, fText.Size * 2, FontStyle.Bold);
            fSmallText = new Font(FontFamily.GenericSansSerif, fSmallText.Size * 2, System.Drawing.FontStyle.Bold);
            fSmallText2 = new Font(FontFamily.GenericSansSerif, fSmallText2.Size * 2, System.Drawing.FontStyle.Regular);
            fTitle = new Font(FontFamily.GenericSansSerif, fTitle.Size * 2, System.Drawing.FontStyle.Bold);

            fEndTitle1 = new Font(FontFamily.GenericSansSerif, fEndTitle1.Size * 2, System.Drawing.FontStyle.Bold);
            fEndTitle2 = new Font(FontFamily.GenericSansSerif, fEndTitle2.Size * 2, System.Drawing.FontStyle.Bold);
            fWhite = new Font(FontFamily.GenericSansSerif, fWhite.Size * 2, System.Drawing.FontStyle.Regular);

            fPanel = new Font(FontFamily.GenericSansSerif, fPanel.Size * 2, System.Drawing.FontStyle.Bold);
            fTriangle = new Font(FontFamily.GenericSansSerif, fTriangle.Size * 2, FontStyle.Bold);
            fBigDemo = new Font(FontFamily.GenericSansSerif, fBigDemo.Size * 2, FontStyle.Bold);
        }

        /// <summary>
        /// Chooses painters by game status, draws them into the back buffer, then copies the whole
        /// buffer to g in one call so the screen receives a finished frame. A status not matched
        /// below leaves the buffer as the previous frame painted it, and that is copied again.
        /// </summary>
        public void Draw(Graphics g)
        {
            if (gameStatus.Status == GameObjects.GameStatus.StatusType.Active)
            {
                // The board gets the window minus the bottom panel, so its center and tile
                // cropping ignore the panel; the controls get the whole window.
                DrawGamePlan(gOff, new Rectangle(rectangleWholeWindow.X, rectangleWholeWindow.Y, rectangleWholeWindow.Width, rectangleWholeWindow.Height - bottomPanelHeight));
                DrawGameControls(gOff, rectangleWholeWindow);
            }
            else
                if (gameStatus.Status == GameObjects.GameStatus.StatusType.Tutorial)
                {
                    // The tutorial panel is drawn first because it clears the window; the board
                    // then covers the area above the 99-scaled-pixel panel, using the same height
                    // in its centering.
                    DrawTutorialControls(gOff, rectangleWholeWindow);
                    DrawGamePlan(gOff, new Rectangle(rectangleWholeWindow.X, rectangleWholeWindow.Y, rectangleWholeWindow.Width, rectangleWholeWindow.Height - (int)(99f * dpiCoef)));

                    // On tutorial page 5 two extra text lines are printed just above the tutorial
                    // panel.
                    if (settings.TutorActivePage == 5)
                    {
                        int y = rectangleWholeWindow.Height - (int)(99f * dpiCoef);
                        gOff.DrawString("2009-2010 Example Author", fCredits, bTutor, (int)(3f * dpiCoef), y - (int)(30f * dpiCoef));
                        gOff.DrawString("www.game-site.example", fCredits, bTutor, (int)(3f * dpiCoef), y - (int)(17f * dpiCoef));
                    }
                    // On page 0 an arrow pointing left is placed just right of cell [1,0],
                    // CellWidth/2 + CellWidth/12 from its center, mapped with the same center
                    // formula as DrawGamePlan for the tutorial clip height; a short stem and the
                    // arrow text follow to its right.
                    if (settings.TutorActivePage == 0)
                    {
                        int triangleHalfLength = (int)(5.0f * dpiCoef);
                        int triangleTall = (int)(10.0f * dpiCoef);
                        Point[] points = new Point[3];
                        points[0].X = game.Cells[1, 0].Position.X + game.CProps.CellWidth / 2 + game.CProps.CellWidth / 12 + game.GamePlanShift.X + rectangleWholeWindow.Width / 2;
                        points[0].Y = game.Cells[1, 0].Position.Y + game.GamePlanShift.Y + (rectangleWholeWindow.Height - (int)(99f * dpiCoef)) / 2;
                        points[1].X = points[0].X + triangleHalfLength;
                        points[1].Y = points[0].Y - triangleTall / 2;
                        points[2].X = points[0].X + triangleHalfLength;
                        points[2].Y = points[0].Y + triangleTall / 2;

                        // These brushes and the StringFormat exist only for this arrow and are
                        // disposed right after use.
                        SolidBrush b = new SolidBrush(Color.FromArgb(220, 220, 220));
                        gOff.FillPolygon(b, points);
                        gOff.FillRectangle(b, points[1].X, points[0].Y - (int)(1.0f * dpiCoef), (int)(5f * dpiCoef), (int)(3f * dpiCoef));

                        StringFormat sf = new StringFormat();
                        sf.LineAlignment = StringAlignment.Center;
                        sf.Alignment = StringAlignment.Near;

                        SolidBrush b2 = new SolidBrush(Color.FromArgb(220, 220, 220));
                        gOff.DrawString(settings.TutorArrowText[settings.Language], fWhite, b2, points[1].X + (int)(7.0f * dpiCoef), points[0].Y, sf);
                        b.Dispose();
                        sf.Dispose();
                        b2.Dispose();
                    }
                }
                else
                    if (gameStatus.Status == GameObjects.GameStatus.StatusType.EndOfGameMenu)
                    {
                        // At game end the board and panel are drawn as during play, then the
                        // winner banner over the top.
                        DrawGamePlan(gOff, new Rectangle(rectangleWholeWindow.X, rectangleWholeWindow.Y, rectangleWholeWindow.Width, rectangleWholeWindow.Height - bottomPanelHeight));
                        DrawGameControls(gOff, rectangleWholeWindow);
                        DrawEndScore(gOff, rectangleWholeWindow);
                    }
                    else
                        if (gameStatus.Status == GameObjects.GameStatus.StatusType.MainMenu)
                            DrawMenu(gOff, rectangleWholeWindow, mainMenu, true, false);
                        else
                            if (gameStatus.Status == GameObjects.GameStatus.StatusType.DemoAlertFromMenu || gameStatus.Status == GameObjects.GameStatus.StatusType.DemoAlertBeforeEnd)
                            {
                                // The demo alert is drawn over the main menu here and over the
                                // settings menu below.
                                DrawMenu(gOff, rectangleWholeWindow, mainMenu, true, false);
                                DrawDemoAlert(gOff, rectangleWholeWindow);
                            }
                            else
                                if (gameStatus.Status == GameObjects.GameStatus.StatusType.SettingsMenu)
                                    DrawMenu(gOff, rectangleWholeWindow, settingsMenu, false, true);
                                else
                                    if (gameStatus.Status == GameObjects.GameStatus.StatusType.DemoAlertFromSettings)
                                    {
                                        DrawMenu(gOff, rectangleWholeWindow, settingsMenu, false, true);
                                        DrawDemoAlert(gOff, rectangleWholeWindow);
                                    }
                                    else
                                        if (gameStatus.Status == GameObjects.GameStatus.StatusType.Achievements)
                                            DrawAchievements(gOff, rectangleWholeWindow);

            //  flip image
            g.DrawImage(offBitmap, 0, 0);
        }

        /// <summary>
        /// Set by the constructor: true when DPI is 192 or more.
        /// </summary>
        public bool IsHighResolution;

        /// <summary>
        /// Rebuilds the layout that depends on the window size: the preview position, both zoom
        /// buttons, and the bottom panel's edge and body polygons. It reads rectangleWholeWindow
        /// and nextCProps and is called from RecalculateAppearancePositions when a game exists.
        /// </summary>
        public void RecalculateGameAppearPos()
        {
            RecalculateNextCellPosition();

            // ZoomButton only appends, so the lists are emptied first to avoid drawing stale
            // buttons.
            zoomDarkCircles.Clear();
            zoomLightCircles.Clear();
            zoomDarkLines.Clear();
            zoomLightLines.Clear();

            // paint zoom button
            int centerX = rectangleWholeWindow.Width - (int)(17 * dpiCoef) - (int)(4 * dpiCoef) - (int)(1.0f * dpiCoef);
            // Example at dpiCoef 1 in a 240-pixel-wide window: the first button is centered at
            // (218, 19) with radius 17; the second at y 51 + 4 + 1 = 56, so the two circles leave
            // a 3-pixel gap (36 to 39). Only the first gets the plus.
            int centerY = (int)(17 * dpiCoef) + (int)(4 * dpiCoef) / 2;
            int radius = (int)(17 * dpiCoef);
            ZoomButton(centerX, centerY, radius, true);

            centerY = 3 * (int)(17 * dpiCoef) + (int)(4 * dpiCoef) + (int)(1.0f * dpiCoef);
            ZoomButton(centerX, centerY, radius, false);

            // draw top points of panel
            panelTopLines[0].X = 0;
            // The edge runs flat along the panel top except around the preview: from CellWidth/2 +
            // 2 left of the preview center it rises to Radius/2 + 2 above the panel top at the
            // center and falls back CellWidth/2 + 2 to the right.
            panelTopLines[0].Y = rectangleWholeWindow.Height - bottomPanelHeight;
            panelTopLines[1].X = game.NextCell.Position.X - nextCProps.CellWidth / 2 - (int)(2.0f * dpiCoef);
            panelTopLines[1].Y = rectangleWholeWindow.Height - bottomPanelHeight;
            panelTopLines[2].X = game.NextCell.Position.X;
            panelTopLines[2].Y = rectangleWholeWindow.Height - bottomPanelHeight - nextCProps.Radius / 2 - (int)(2.0f * dpiCoef);
            panelTopLines[3].X = game.NextCell.Position.X + nextCProps.CellWidth / 2 + (int)(2.0f * dpiCoef);
            panelTopLines[3].Y = rectangleWholeWindow.Height - bottomPanelHeight;
            panelTopLines[4].X = rectangleWholeWindow.Width;
            panelTopLines[4].Y = rectangleWholeWindow.Height - bottomPanelHeight;

            // draw top light points of panel
            for (int i = 0; i <= 4; i++)
            {
                // The second line is one scaled pixel lower; panelArea takes the same five points
                // as its upper edge.
                panelTopLines2[i].X = panelTopLines[i].X;
                panelTopLines2[i].Y = panelTopLines[i].Y + (int)(1.0f * dpiCoef);

                panelArea[i].X = panelTopLines[i].X;
                panelArea[i].Y = panelTopLines[i].Y;
            }
            // The bottom-right and bottom-left window corners close the panel polygon.
            panelArea[5].X = rectangleWholeWindow.Width;
            panelArea[5].Y = rectangleWholeWindow.Height;
            panelArea[6].X = 0;
            panelArea[6].Y = rectangleWholeWindow.Height;
        }

        /// <summary>
        /// Appends one round button centered at (x, y): a dark circle of radius and a light circle
        /// inset by one scaled pixel, plus a handle running down-right from radius to 1.5 × radius
        /// along 7π/4. Example radius 17: cos is about 0.707 and sine is negative, so with y minus
        /// the sine the handle runs from (x+12, y+12) to (x+18, y+18). The handle is four parallel
        /// segments, the light ones shifted up-right and the dark ones down-left.
        /// </summary>
        private void ZoomButton(int x, int y, int radius, bool drawPlus)
        {
            int offset = (int)(1.0f * dpiCoef);
            zoomDarkCircles.Add(new Rectangle(x - radius, y - radius, radius * 2, radius * 2));
            zoomLightCircles.Add(new Rectangle(x - radius + offset, y - radius + offset, (radius - offset) * 2, (radius - offset) * 2));

            Point p1 = new Point(
                x + (int)(Math.Cos(7 * Math.PI / 4) * radius),
                y - (int)(Math.Sin(7 * Math.PI / 4) * radius));
            Point p2 = new Point(
                x + (int)(Math.Cos(7 * Math.PI / 4) * radius * 1.5),
                y - (int)(Math.Sin(7 * Math.PI / 4) * radius * 1.5));
            zoomLightLines.Add(new Point[] { new Point(p1.X + offset, p1.Y - offset), new Point(p2.X + offset, p2.Y - offset) });
            zoomLightLines.Add(new Point[] { 
                new Point(p1.X, p1.Y), 
                new Point(p2.X, p2.Y) });

            zoomDarkLines.Add(new Point[] { new Point(p1.X - offset, p1.Y + offset), new Point(p2.X - offset, p2.Y + offset) });
            zoomDarkLines.Add(new Point[] { new Point(p1.X - 2 * offset, p1.Y + 2 * offset), new Point(p2.X - 2 * offset, p2.Y + 2 * offset) });

            // Bar half-length is radius / 3 (5 for radius 17): the plus gets a horizontal and a
            // vertical bar, the minus only the horizontal, each dark copy one scaled pixel above
            // or left of the light one.
            int length = radius / 3;
            if (drawPlus)
            {
                zoomDarkLines.Add(new Point[] { new Point(x - length, y - offset), new Point(x + length, y - offset) });
                zoomLightLines.Add(new Point[] { new Point(x - length, y), new Point(x + length, y) });
                zoomDarkLines.Add(new Point[] { new Point(x - offset, y - length), new Point(x - offset, y + length) });
                zoomLightLines.Add(new Point[] { new Point(x, y - length), new Point(x, y + length) });
            }
            else
            {
                zoomDarkLines.Add(new Point[] { new Point(x - length, y - offset), new Point(x + length, y - offset) });
                zoomLightLines.Add(new Point[] { new Point(x - length, y), new Point(x + length, y) });
            }
        }

        /// <summary>
        /// Anchors the preview a fixed distance from the bottom-right corner (30 and 27 pixels, or
        /// 58 and 52 at high resolution) and rebuilds its inner lines; at the end-of-game menu the
        /// preview is left where it is.
        /// </summary>
        private void RecalculateNextCellPosition()
        {
            if (gameStatus.Status != GameObjects.GameStatus.StatusType.EndOfGameMenu)
            {
                if (IsHighResolution)
                    game.NextCell.Position = new Point(rectangleWholeWindow.Width - 58, rectangleWholeWindow.Height - 52);
                else
                    game.NextCell.Position = new Point(rectangleWholeWindow.Width - 30, rectangleWholeWindow.Height - 27);
                game.NextCell.RecalculateInnerLines(nextCProps);
            }
        }

        /// <summary>
        /// Must run before Draw and after any window size change: it stores the new window
        /// rectangle, disposes and recreates the back buffer and its Graphics at that size, then
        /// redoes the game layout when a game exists.
        /// </summary>
        public void RecalculateAppearancePositions(Rectangle rectWholeWindow)
        {
            rectangleWholeWindow = rectWholeWindow;

            if (offBitmap != null)
                offBitmap.Dispose();
            offBitmap = new Bitmap(rectangleWholeWindow.Width, rectangleWholeWindow.Height);

            if (gOff != null)
                gOff.Dispose();
            gOff = Graphics.FromImage(offBitmap);

            if (game != null)
                RecalculateGameAppearPos();
        }


        /// <summary>
        /// Rebuilds the ten-point board outline around the board center from the current cell
        /// geometry and LevelCells; call it when CProps changes. Example with CellWidth 20, Radius
        /// 10, TopHeight 5 and LevelCells 2: (−50,5), (−50,−5), (−26,−40), (26,−40), (50,−5),
        /// (50,5), (26,40), (−26,40), (−50,5), (−50,0).
        /// </summary>
        public void RecalculateZoom()
        {
            if (game != null)
            {
                // border points
                int j = 0;
                gamePlanBorder[j].X = -(game.CProps.CellWidth / 2 + game.LevelCells * game.CProps.CellWidth);
                gamePlanBorder[j].Y = game.CProps.Radius / 2;
                j++;
                gamePlanBorder[j].X = gamePlanBorder[j - 1].X;
                gamePlanBorder[j].Y = -gamePlanBorder[j - 1].Y;
                j++;
                // The upper-left corner: x inset from the left edge by half-cell steps plus a
                // third of a cell, y one Radius plus LevelCells rows of Radius + TopHeight above
                // the center.
                gamePlanBorder[j].X = -(game.CProps.CellWidth / 2 + (game.LevelCells - 1) * (game.CProps.CellWidth / 2) + game.CProps.CellWidth / 3);
                gamePlanBorder[j].Y = -(game.CProps.Radius + game.LevelCells * (game.CProps.Radius + game.CProps.TopHeight));
                j++;
                // The remaining points mirror earlier ones across the vertical or horizontal axis,
                // so the outline is symmetric about the center.
                gamePlanBorder[j].X = -gamePlanBorder[j - 1].X;
                gamePlanBorder[j].Y = gamePlanBorder[j - 1].Y;
                j++;
                gamePlanBorder[j].X = -gamePlanBorder[j - 3].X;
                gamePlanBorder[j].Y = gamePlanBorder[j - 3].Y;
                j++;
                gamePlanBorder[j].X = -gamePlanBorder[j - 5].X;
                gamePlanBorder[j].Y = gamePlanBorder[j - 5].Y;
                j++;
                gamePlanBorder[j].X = gamePlanBorder[j - 3].X;
                gamePlanBorder[j].Y = -gamePlanBorder[j - 3].Y;
                j++;
                gamePlanBorder[j].X = gamePlanBorder[j - 5].X;
                gamePlanBorder[j].Y = -gamePlanBorder[j - 5].Y;
                j++;
                // Point 8 repeats point 0 to close the outline, and point 9 ends the polyline on
                // the left edge at y 0.
                gamePlanBorder[j].X = gamePlanBorder[j - 8].X;
                gamePlanBorder[j].Y = gamePlanBorder[j - 8].Y;
                j++;
                gamePlanBorder[j].X = gamePlanBorder[j - 9].X;
                gamePlanBorder[j].Y = 0;
            }
        }

        /// <summary>
        /// Returns a separate bitmap of the same size by drawing source into it at 1:1 and
        /// disposing the temporary Graphics.
        /// </summary>
        private Bitmap CopyBitmap(Bitmap source)
        {
            Bitmap bmp = new Bitmap(source.Width, source.Height);
            ImageAttributes imageAtt = new ImageAttributes();
            Graphics offBufferGraphics = Graphics.FromImage(bmp);
            offBufferGraphics.DrawImage(source, new Rectangle(0, 0, source.Width, source.Height), 0, 0, source.Width, source.Height, GraphicsUnit.Pixel, imageAtt);
            offBufferGraphics.Dispose();
            return bmp;
        }


        /// <summary>
        /// Paints the achievements screen: menu background and animated shapes, language-dependent
        /// labels, the star layout with the selected star marked, a statistics table in three
        /// columns at 50%, 70% and 90% of the width, the overall completion share, a yellow callout
        /// with the selected star's text, the reset button, and settings menu item 7 as a
        /// highlighted button.
        /// </summary>
        private void DrawAchievements(Graphics g, Rectangle clipRect)
        {
            g.FillRectangle(brushBack, clipRect);
            g.DrawImage(bmpMenuBack, 0, clipRect.Height - bmpMenuBack.Height, new Rectangle(0, 0, bmpMenuBack.Width, bmpMenuBack.Height), GraphicsUnit.Pixel);
            DrawBackground(g, clipRect);

            string Max = "", Average = "", Games = "", Won = "";
            string tiny = "", normal = "", large = "";
            string title = "";
            // Language 1 selects the Czech labels; any other value selects the English ones.
            if (settings.Language == 1)
            {
                Max = "Maximální skóre:";
                Average = "Průměrné skóre:";
                Games = "Dohraných her:";
                Won = "Vyhraných her:";
                tiny = "malinkatý";
                normal = "normální";
                large = "obrovský";
                title = "Dosažené cíle:";
            }
            else
            {
                Max = "Maximal score:";
                Average = "Average score:";
                Games = "Games played:";
                Won = "Games won:";
                tiny = "tiny little";
                normal = "normal";
                large = "large";
                title = "Achievements:";
            }

            // Star positions are recomputed on every draw from the window width and the settings
            // menu layout.
            RecalculateAchievePos(clipRect);
            // vazba mezi bottom menu
            int bottomY = settingsMenu.MenuRect.Y + settingsMenu.Items[7].Rect.Y - (int)(28 * dpiCoef);

            // draw stars
            imgAtt.SetColorKey(Color.FromArgb(255, 153, 230), Color.FromArgb(255, 153, 230));
            // Achieved stars use the colored bitmap, others the gray one, both drawn through the
            // color key; in demo version stars 1 and 2 also get the small gray box-and-bracket
            // marker at their upper right.
            for (int i = 0; i < settings.AchievPositions.Length; i++)
            {
                if (settings.Achievements[i])
                    g.DrawImage(bmpStar, new Rectangle(settings.AchievPositions[i].X - bmpStar.Width / 2, settings.AchievPositions[i].Y - bmpStar.Height / 2, bmpStar.Width, bmpStar.Height), 0, 0, bmpStar.Width, bmpStar.Height, GraphicsUnit.Pixel, imgAtt);
                else
                    g.DrawImage(bmpGreyStar, new Rectangle(settings.AchievPositions[i].X - bmpGreyStar.Width / 2, settings.AchievPositions[i].Y - bmpGreyStar.Height / 2, bmpGreyStar.Width, bmpGreyStar.Height), 0, 0, bmpGreyStar.Width, bmpGreyStar.Height, GraphicsUnit.Pixel, imgAtt);

                if ((i == 1 || i == 2) && settings.DemoVersion)
                {
                    SolidBrush b = new SolidBrush(Color.FromArgb(120, 120, 120));
                    int offset = 1;
                    if (IsHighResolution)
                        offset = 2;
                    Rectangle starR = new Rectangle(settings.AchievPositions[i].X + 3 * offset, settings.AchievPositions[i].Y - 5 * offset, 10 * offset, 9 * offset);
                    g.FillRectangle(b, starR);
                    Pen p = new Pen(b.Color, 2 * offset);
                    Point[] ps = new Point[6];
                    ps[0].X = starR.X + 2 * offset; ps[0].Y = starR.Y;
                    ps[1].X = starR.X + 2 * offset; ps[1].Y = starR.Y - 2 * offset;
                    ps[2].X = starR.X + 2 * offset; ps[2].Y = starR.Y - 3 * offset;
                    ps[3].X = starR.X + starR.Width - 2 * offset; ps[3].Y = starR.Y - 3 * offset;
                    ps[4].X = starR.X + starR.Width - 2 * offset; ps[4].Y = starR.Y - 2 * offset;
                    ps[5].X = starR.X + starR.Width - 2 * offset; ps[5].Y = starR.Y;
                    g.DrawLines(p, ps);
                }
            }
            // The selected star gets a dark dot at its center.
            FillStarPoint(g, settings.AchievPositions[settings.AchievSelectedStar].X, settings.AchievPositions[settings.AchievSelectedStar].Y);
            int offsetX = (int)(8 * dpiCoef);
            sfCenter.Alignment = StringAlignment.Near;
            // Row labels sit at the left, rows 15 scaled pixels apart from y 20; the column
            // headings for the three board sizes sit at y 6.
            g.DrawString(Max, fTinyText, bMenuText, offsetX, (int)(20 * dpiCoef));
            g.DrawString(Average, fTinyText, bMenuText, offsetX, (int)(35 * dpiCoef));
            g.DrawString(Games, fTinyText, bMenuText, offsetX, (int)(50 * dpiCoef));
            g.DrawString(Won, fTinyText, bMenuText, offsetX, (int)(65 * dpiCoef));

            sfCenter.Alignment = StringAlignment.Center;
            sfCenter.LineAlignment = StringAlignment.Near;
            g.DrawString(tiny, fTinyText2, bMenuText, clipRect.Width * 5 / 10, (int)(6 * dpiCoef), sfCenter);
            g.DrawString(normal, fTinyText2, bMenuText, clipRect.Width * 7 / 10, (int)(6 * dpiCoef), sfCenter);
            g.DrawString(large, fTinyText2, bMenuText, clipRect.Width * 9 / 10, (int)(6 * dpiCoef), sfCenter);

            g.DrawString(settings.MaxScore[0].ToString(), fTinyBoldText, bMenuText, clipRect.Width * 5 / 10, (int)(20 * dpiCoef), sfCenter);
            g.DrawString(settings.MaxScore[1].ToString(), fTinyBoldText, bMenuText, clipRect.Width * 7 / 10, (int)(20 * dpiCoef), sfCenter);
            g.DrawString(settings.MaxScore[2].ToString(), fTinyBoldText, bMenuText, clipRect.Width * 9 / 10, (int)(20 * dpiCoef), sfCenter);

            g.DrawString(settings.AverageScore[0].ToString(), fTinyBoldText, bMenuText, clipRect.Width * 5 / 10, (int)(35 * dpiCoef), sfCenter);
            g.DrawString(settings.AverageScore[1].ToString(), fTinyBoldText, bMenuText, clipRect.Width * 7 / 10, (int)(35 * dpiCoef), sfCenter);
            g.DrawString(settings.AverageScore[2].ToString(), fTinyBoldText, bMenuText, clipRect.Width * 9 / 10, (int)(35 * dpiCoef), sfCenter);

            g.DrawString(settings.FinishedGames[0].ToString(), fTinyBoldText, bMenuText, clipRect.Width * 5 / 10, (int)(50 * dpiCoef), sfCenter);
            g.DrawString(settings.FinishedGames[1].ToString(), fTinyBoldText, bMenuText, clipRect.Width * 7 / 10, (int)(50 * dpiCoef), sfCenter);
            g.DrawString(settings.FinishedGames[2].ToString(), fTinyBoldText, bMenuText, clipRect.Width * 9 / 10, (int)(50 * dpiCoef), sfCenter);

            // Win rate as a whole percentage: 7 won of 9 finished gives 700 / 9 = 77%; a column
            // with no finished games shows "0%" without dividing.
            if (settings.FinishedGames[0] != 0)
                g.DrawString((settings.WonGames[0] * 100 / settings.FinishedGames[0]).ToString() + "%", fTinyBoldText, bMenuText, clipRect.Width * 5 / 10, (int)(65 * dpiCoef), sfCenter);
            else
                g.DrawString("0%", fTinyBoldText, bMenuText, clipRect.Width * 5 / 10, (int)(65 * dpiCoef), sfCenter);
            if (settings.FinishedGames[1] != 0)
                g.DrawString((settings.WonGames[1] * 100 / settings.FinishedGames[1]).ToString() + "%", fTinyBoldText, bMenuText, clipRect.Width * 7 / 10, (int)(65 * dpiCoef), sfCenter);
            else
                g.DrawString("0%", fTinyBoldText, bMenuText, clipRect.Width * 7 / 10, (int)(65 * dpiCoef), sfCenter);
            if (settings.FinishedGames[2] != 0)
                g.DrawString((settings.WonGames[2] * 100 / settings.FinishedGames[2]).ToString() + "%", fTinyBoldText, bMenuText, clipRect.Width * 9 / 10, (int)(65 * dpiCoef), sfCenter);
            else
                g.DrawString("0%", fTinyBoldText, bMenuText, clipRect.Width * 9 / 10, (int)(65 * dpiCoef), sfCenter);

            sfCenter.Alignment = StringAlignment.Near;
            g.DrawString(title, fTinyBoldText, bMenuText, offsetX, (int)(92 * dpiCoef), sfCenter);
            int achieved = 0;
            // Share of unlocked achievements, truncated: 5 of 25 gives 20%.
            for (int i = 0; i < settings.Achievements.Length; i++)
                if (settings.Achievements[i])
                    achieved++;
              
            sfCenter.Alignment = StringAlignment.Center;
            g.DrawString((achieved * 100 / settings.Achievements.Length).ToString() + "%", fTinyBoldText, bMenuText, clipRect.Width * 5 / 10, (int)(92 * dpiCoef), sfCenter);

            // The callout is a box from bottomY down to 8 scaled pixels above settings item 7,
            // spanning the x of its border points 7 and 2, with a tab whose tip at points[1] rises
            // above bottomY by the height difference of border points 7 and 0. Point 2 mirrors
            // point 7 horizontally about point 0, and item 7 must have at least eight border
            // points.
            Point[] points = new Point[6];
            points[0].X = settingsMenu.Items[7].BorderPoints[7].X;
            points[0].Y = bottomY;
            points[1].X = settingsMenu.Items[7].BorderPoints[0].X;
            points[1].Y = bottomY - (settingsMenu.Items[7].BorderPoints[7].Y - settingsMenu.Items[7].BorderPoints[0].Y);
            points[2].X = settingsMenu.Items[7].BorderPoints[0].X + (settingsMenu.Items[7].BorderPoints[0].X - settingsMenu.Items[7].BorderPoints[7].X);
            points[2].Y = bottomY;
            points[3].X = settingsMenu.Items[7].BorderPoints[2].X;
            points[3].Y = bottomY;
            points[4].X = settingsMenu.Items[7].BorderPoints[2].X;
            points[4].Y = settingsMenu.MenuRect.Y + settingsMenu.Items[7].Rect.Y - (int)(8 * dpiCoef);
            points[5].X = points[0].X;
            points[5].Y = points[4].Y;

            // The dot is painted before the callout, so the callout covers the part of it that
            // overlaps.
            FillStarPoint(g, points[1].X, points[1].Y - (int)(3 * dpiCoef));

            g.FillPolygon(bYellow, points);

            if (IsHighResolution)
                pYellowBorder.Width = 2.0f;
            else
                pYellowBorder.Width = 1.0f;
            g.DrawPolygon(pYellowBorder, points);

            
            sfCenter.Alignment = StringAlignment.Near;
            // The selected star's description is written just inside the callout, 3 scaled pixels
            // below its top.
            g.DrawString(settings.AchievStrings[settings.AchievSelectedStar][settings.Language], fTinyText2, bMenuText, offsetX + (int)(5.0f * dpiCoef), bottomY + (int)(3 * dpiCoef), sfCenter);

            sfCenter.LineAlignment = StringAlignment.Center;
            sfCenter.Alignment = StringAlignment.Center;

            // print reset button
            int x = settings.ResetButton.MenuRect.X + settings.ResetButton.MenuRect.Width / 2;
            // The reset button's title is centered in its first item, and that item's border is
            // drawn with pResetButton.
            int y = settings.ResetButton.MenuRect.Y + settings.ResetButton.Items[0].Rect.Y + settings.ResetButton.Items[0].Rect.Height / 2;
            g.DrawString(settings.ResetButton.Items[0].Title[settings.Language], fTinyText2, bResetButton, x, y, sfCenter);

            if (IsHighResolution)
                borderPen.Width = 2.0f;
            else
                borderPen.Width = 1.0f;
            g.DrawPolygon(pResetButton, settings.ResetButton.Items[0].BorderPoints);

            // write arrow functions
            sfCenter.Alignment = StringAlignment.Center;

            // Settings menu item 7 is drawn with its title and a border three times the width just
            // set: 3, or 6 at high resolution.
            x = settingsMenu.MenuRect.X + settingsMenu.MenuRect.Width / 2;
            y = settingsMenu.MenuRect.Y + settingsMenu.Items[7].Rect.Y + settingsMenu.Items[7].Rect.Height / 2;
            sfCenter.LineAlignment = StringAlignment.Center;
            g.DrawString(settingsMenu.Items[7].Title[settings.Language], fText, bMenuText, x, y, sfCenter);
            borderPen.Width *= 3;
            g.DrawPolygon(borderPen, settingsMenu.Items[7].BorderPoints);
        }

        /// <summary>
        /// Four 6×6 disks offset by one scaled pixel from each other merge into a slightly larger
        /// dark blob, and a 3×3 disk in a marginally lighter gray sits inside it.
        /// </summary>
        private void FillStarPoint(Graphics g, int x, int y)
        {
            g.FillEllipse(bSelStar, x - (int)(3 * dpiCoef), y - (int)(2 * dpiCoef), (int)(6 * dpiCoef), (int)(6 * dpiCoef));
            g.FillEllipse(bSelStar, x - (int)(4 * dpiCoef), y - (int)(2 * dpiCoef), (int)(6 * dpiCoef), (int)(6 * dpiCoef));
            g.FillEllipse(bSelStar, x - (int)(3 * dpiCoef), y - (int)(1 * dpiCoef), (int)(6 * dpiCoef), (int)(6 * dpiCoef));
            g.FillEllipse(bSelStar, x - (int)(4 * dpiCoef), y - (int)(1 * dpiCoef), (int)(6 * dpiCoef), (int)(6 * dpiCoef));
            g.FillEllipse(bSelStar2, x - (int)(1 * dpiCoef), y + (int)(1 * dpiCoef), (int)(3 * dpiCoef), (int)(3 * dpiCoef));
        }

        /// <summary>
        /// Fills settings.AchievPositions with four rings of 4, 6, 5 and 9 stars, 24 slots, then
        /// slot 24 at the center of the last ring, so the array needs at least 25 entries. Ring
        /// centers are fixed fractions of the width and of the span between 95 scaled pixels and 28
        /// above settings item 7. Example: the first ring is centered at x = width × 5/32 with
        /// radius 18 at dpiCoef 1.
        /// </summary>
        private void RecalculateAchievePos(Rectangle clipRect)
        {
            int starsTopY = (int)(95 * dpiCoef);
            int starsBottomY = settingsMenu.MenuRect.Y + settingsMenu.Items[7].Rect.Y - (int)(28 * dpiCoef);
            int max = 0;
            int radius = 0;
            int j = 0;
            Point center = new Point();

            max = 4;
            center = new Point(clipRect.Width * 5 / 32, starsTopY + (starsBottomY - starsTopY) * 10 / 32);
            radius = (int)(18 * dpiCoef);
            FillCircle(max, radius, ref j, ref center);

            max = 6;
            center = new Point(clipRect.Width * 9 / 32, starsTopY + (starsBottomY - starsTopY) * 23 / 32);
            radius = (int)(25 * dpiCoef);
            FillCircle(max, radius, ref j, ref center);

            max = 5;
            center = new Point(clipRect.Width * 14 / 32, starsTopY + (starsBottomY - starsTopY) * 11 / 32);
            radius = (int)(20 * dpiCoef);
            FillCircle(max, radius, ref j, ref center);

            max = 9;
            center = new Point(clipRect.Width * 24 / 32, starsTopY + (starsBottomY - starsTopY) * 19 / 32);
            radius = (int)(38 * dpiCoef);
            FillCircle(max, radius, ref j, ref center);
            // After the four rings j is 24, so the extra star takes slot 24.
            settings.AchievPositions[j] = center;
        }

        /// <summary>
        /// Places max points on a circle in equal steps of 360 / max degrees (90, 60, 72 and 40 for
        /// the counts used here, all exact). The first point lies radius to the left of center, and
        /// the next one above it because the sine is subtracted from y. index is advanced through
        /// ref so successive rings fill consecutive slots.
        /// </summary>
        private void FillCircle(int max, int radius, ref int index, ref Point center)
        {
            int angle = 360 / max;
            for (int i = 0; i < max; i++)
            {
                double angleInRad = i * angle * Math.PI / 180;
                settings.AchievPositions[index] = new Point(
                    center.X - (int)(Math.Cos(angleInRad) * radius),
                    center.Y - (int)(Math.Sin(angleInRad) * radius));
                index++;
            }
        }
    }
}
