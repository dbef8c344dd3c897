/*
 * Turns a tap position in window pixels into the target it lands on. In game state that is a zoom
 * button, the board or one half of the bottom panel; it can also be a menu item index or an
 * achievement star index. Sizes are given at 96 DPI and scaled by dpiCoef. The constructor does
 * not set RectangleWholeWindow, so the caller must assign it before GetGameHitResult is used.
 */
using System;

using HexaLines.HitTests;
using System.Drawing;
using HexaLines.Menus;

using HexaLines.GameObjects;
using HexaLines.GameSettings;


namespace HexaLines.HitTests
{
    public class GUIHitTests
    {
        public int  BottomPanelHeight;
        public Rectangle RectangleWholeWindow;

        private float dpiCoef;

        private GameStatus gameStatus;

        private Settings settings;

        public GUIHitTests(int botPanelHeight, float DPI, GameStatus gStatus, Settings sett)
        {
            this.BottomPanelHeight = botPanelHeight;
            this.gameStatus = gStatus;
            this.settings = sett;

            // This is float division, so 144 DPI gives 1.5 and a 17-pixel button radius becomes
            // 25.
            this.dpiCoef = DPI / 96;
        }

        /// <summary>
        /// Get hit result in Game state
        /// </summary>
        public HitEnums.HitResults GetGameHitResult(int x, int y)
        {
            HitEnums.HitResults hitRes = HitEnums.HitResults.Other;

            // Taps above the bottom panel are tested against the two round zoom buttons stacked at
            // the right edge, and anything else there is the board.
            if (y < RectangleWholeWindow.Height - BottomPanelHeight)
            {
                int buttonR = (int)(17 * dpiCoef);
                int butBorW = (int)(4 * dpiCoef);
                int butRetW = (int)(1 * dpiCoef);

                // Check Zoom IN Button
                Point p = new Point(this.RectangleWholeWindow.Width - buttonR - butBorW - butRetW, buttonR + butBorW / 2);
                // The distance is truncated before the comparison, so at 96 DPI, with the zoom-in
                // center at (Width − 22, 19), a tap 17.9 pixels away still counts.
                int res = (int)System.Math.Sqrt(System.Math.Pow(x - p.X, 2) + System.Math.Pow(y - p.Y, 2));
                if (res <= buttonR) return HitEnums.HitResults.ZoomIN;

                // Check Zoom Out button
                p = new Point(this.RectangleWholeWindow.Width - buttonR - butBorW - butRetW, 3 * buttonR + butBorW + butRetW);
                res = (int)System.Math.Sqrt(System.Math.Pow(x - p.X, 2) + System.Math.Pow(y - p.Y, 2));
                if (res <= buttonR) return HitEnums.HitResults.ZoomOUT;

                // Check GamePlan
                return HitEnums.HitResults.GamePlan;
            }
            else
            {
                // The bottom panel splits at the window's middle, and a tap exactly on the middle
                // goes to the menu button.
                if (x < this.RectangleWholeWindow.Width / 2)
                {
                    hitRes = HitEnums.HitResults.RotateMoveButton;
                }
                else
                {
                    hitRes = HitEnums.HitResults.MenuButton;
                }
            }

            return hitRes;
        }

        /// <summary>
        /// Get number of hited item
        /// </summary>
        public int GetMenuItemIndex(int x, int y, MyMenu menu)
        {
            // Checking if hit on the menu
            if (x < menu.MenuRect.X || x > menu.MenuRect.X + menu.MenuRect.Width) return -1;
            if (y < menu.MenuRect.Y || y > menu.MenuRect.Y + menu.MenuRect.Height) return -1;

            // Translate to menu coords
            x -= menu.MenuRect.X;
            y -= menu.MenuRect.Y;

            // After translation, items are matched on Y alone, strictly between their top and
            // bottom, and the first active match wins. A tap on an inactive item, an item boundary
            // or a gap returns −1, although the menu's own edges counted as inside.
            for (int i = 0; i < menu.Items.Count; i++)
            {
                // If is on the list item
                if (y > menu.Items[i].Rect.Y && y < menu.Items[i].Rect.Y + menu.Items[i].Rect.Height && menu.Items[i].IsActive)
                {
                    return i;
                }
            }

            return -1;
        }

        public int GetAchievHitResult(int x, int y, int width, int height)
        {
            // Each star is hit inside a width × height box centered on its position, edges
            // included, and the lowest matching index is returned.
            for (int i = 0; i < settings.AchievPositions.Length; i++)
            {
                if (x >= settings.AchievPositions[i].X - width / 2 && x <= settings.AchievPositions[i].X + width / 2)
                {
                    if (y >= settings.AchievPositions[i].Y - height / 2 && y <= settings.AchievPositions[i].Y + height / 2)
                    {
                        return i;
                    }
                }
            }

            for (int i = 0; i < settings.AchievPositions.Length; i++)
            {
                if (x >= settings.AchievPositions[i].X - width / 2 && x <= settings.AchievPositions[i].X + width / 2)
                {
                    if (y >= settings.AchievPositions[i].Y - height / 2 && y <= settings.AchievPositions[i].Y + height / 2)
                    {
                        return i;
                    }
                }
            }

            // A tap on no star returns the current selection, so the selection does not change.
            return settings.AchievSelectedStar;
        }

        public bool GetDemoAlertHitResult(int x, int y)
        {
            // Every tap counts, and the coordinates are not examined.
            return true;
        }
    }
}
