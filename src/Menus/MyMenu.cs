/*
 * Lays out a vertical stack of menu items inside MenuRect, each outlined by a polygon with cut
 * corners. RecalculatePositions gives every item an equal share of the menu height, builds the
 * first item's outline, chains each later outline onto the bottom of the one above, shifts all
 * outlines by MenuRect's origin, and then takes each header polygon from the upper half of its
 * outline. Callers set MenuRect and fill Items before calling it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace HexaLines.Menus {
    public class MyMenu {
        public class MenuItem {
            public int SelectedParameter = 0;
            /// <summary>
            /// The constructor stores its first argument at index 0 and its second at index 1.
            /// </summary>
            public string[] Title = new string[2];
            /// <summary>
            /// Indexes 0 to 7 run clockwise from the top edge around the octagon, index 8 repeats 0
            /// to close it, and index 9 is one more point on the top edge.
            /// </summary>
            public Point[] BorderPoints = new Point[10];
            /// <summary>
            /// Filled from BorderPoints after the offset, so these coordinates already include
            /// MenuRect's position.
            /// </summary>
            public Point[] HeaderPoints = new Point[6];
            public List<string[]> Parameters = new System.Collections.Generic.List<string[]>();
            public Rectangle Rect = new Rectangle();
            public bool IsActive = true;
            public bool Visible = true;
            public MenuItem(String english, String czech) {
                Title[0] = english;
                Title[1] = czech;
            }
        }

        public List<MenuItem> Items = new List<MyMenu.MenuItem>();
        /// <summary>
        /// Starts at -1, which is not an index of any item.
        /// </summary>
        public int SelectedItem = -1;
        public Rectangle MenuRect = new Rectangle();
        public String[] MenuTitle;
        bool isHighResolution;
        public MyMenu(bool isHighRes) {
            isHighResolution = isHighRes;
        }
        public void RecalculatePositions() {
            if (Items.Count == 0)
                return;
            // The corner cut is clamped to half an item's height so the top and bottom cuts cannot
            // overlap; for example, height 60 with 4 items gives itemHeight 15, so the
            // high-resolution 10 drops to 7.
            int roundSize = isHighResolution ? 10 : 5;
            // Integer division leaves any remainder unused: height 100 with 3 items gives 33 per
            // item and one spare pixel.
            int itemHeight = MenuRect.Height / Items.Count;
            if (2 * roundSize > itemHeight)
                roundSize = itemHeight / 2;
            //nastaveni prvni polozky
            Items[0].BorderPoints[0].X = roundSize;
            Items[0].BorderPoints[0].Y = 0;
            Items[0].BorderPoints[1].X = MenuRect.Width - roundSize;
            Items[0].BorderPoints[1].Y = 0;
            Items[0].BorderPoints[2].X = MenuRect.Width;
            Items[0].BorderPoints[2].Y = roundSize;
            Items[0].BorderPoints[3].X = MenuRect.Width;
            Items[0].BorderPoints[3].Y = itemHeight - roundSize;
            Items[0].BorderPoints[4].X = MenuRect.Width - roundSize;
            Items[0].BorderPoints[4].Y = itemHeight;
            Items[0].BorderPoints[5].X = roundSize;
            Items[0].BorderPoints[5].Y = itemHeight;
            Items[0].BorderPoints[6].X = 0;
            Items[0].BorderPoints[6].Y = itemHeight - roundSize;
            Items[0].BorderPoints[7].X = 0;
            Items[0].BorderPoints[7].Y = roundSize;
            Items[0].BorderPoints[8] = Items[0].BorderPoints[0];
            // The midpoint of the top edge, e.g. width 100 with roundSize 10 gives 10 + 80/2 = 50.
            Items[0].BorderPoints[9].X = Items[0].BorderPoints[0].X + (Items[0].BorderPoints[1].X - Items[0].BorderPoints[0].X) / 2;
            Items[0].BorderPoints[9].Y = 0;
            for (int i = 0; i < Items.Count; i++) {
                // These rectangles stay relative to MenuRect's origin, because the offset loop
                // below shifts only BorderPoints.
                Items[i].Rect = new Rectangle(0, i * itemHeight, MenuRect.Width, itemHeight);
            }
            for (int i = 1; i < Items.Count; i++) {//prvni polozka ma vychozi
                // Reusing the previous bottom-edge points makes adjacent items share an edge, so
                // this loop must run before the offset is added.
                Items[i].BorderPoints[0] = Items[i - 1].BorderPoints[5];
                Items[i].BorderPoints[1] = Items[i - 1].BorderPoints[4];
                Items[i].BorderPoints[2].X = Items[i - 1].BorderPoints[3].X;//prava horni
                // The previous point 3 lies roundSize above the shared edge, so adding 2 *
                // roundSize places this point roundSize below it.
                Items[i].BorderPoints[2].Y = Items[i - 1].BorderPoints[3].Y + 2 * roundSize;
                Items[i].BorderPoints[3].X = Items[i].BorderPoints[2].X;//prava dolni
                Items[i].BorderPoints[3].Y = Items[i].BorderPoints[1].Y + itemHeight - roundSize;
                Items[i].BorderPoints[4].X = Items[i].BorderPoints[1].X;
                Items[i].BorderPoints[4].Y = Items[i].BorderPoints[1].Y + itemHeight;
                Items[i].BorderPoints[5].X = roundSize;
                Items[i].BorderPoints[5].Y = Items[i].BorderPoints[4].Y;
                Items[i].BorderPoints[6].X = 0;
                Items[i].BorderPoints[6].Y = Items[i].BorderPoints[3].Y;
                Items[i].BorderPoints[7].X = 0;
                Items[i].BorderPoints[7].Y = Items[i].BorderPoints[2].Y;
                Items[i].BorderPoints[8] = Items[i].BorderPoints[0];
                Items[i].BorderPoints[9].X = Items[i - 1].BorderPoints[8].X;
                Items[i].BorderPoints[9].Y = Items[i].BorderPoints[0].Y;
            }
            // Applied only after the chaining loop; shifting earlier would add the offset again
            // through the copied points.
            for (int i = 0; i < Items.Count; i++) {//posunuti o offset
                for (int j = 0; j < Items[i].BorderPoints.Length; j++) {
                    Items[i].BorderPoints[j].X += MenuRect.X;
                    Items[i].BorderPoints[j].Y += MenuRect.Y;
                }
            }
            for (int i = 0; i < Items.Count; i++) {
                for (int j = 0; j <= 2; j++) {
                    Items[i].HeaderPoints[j].X = Items[i].BorderPoints[j].X;
                    Items[i].HeaderPoints[j].Y = Items[i].BorderPoints[j].Y;
                }
                Items[i].HeaderPoints[3].X = Items[i].BorderPoints[2].X;
                // The right-edge midpoint splits the outline, so points 0 to 5 trace only the top
                // half of the item.
                Items[i].HeaderPoints[3].Y = (Items[i].BorderPoints[2].Y + Items[i].BorderPoints[3].Y) / 2;
                Items[i].HeaderPoints[4].X = Items[i].BorderPoints[6].X;
                Items[i].HeaderPoints[4].Y = Items[i].HeaderPoints[3].Y;
                Items[i].HeaderPoints[5].X = Items[i].BorderPoints[6].X;
                Items[i].HeaderPoints[5].Y = Items[i].HeaderPoints[2].Y;
            }
        }
    }
}
