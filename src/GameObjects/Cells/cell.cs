/*
 * Models one hexagonal tile whose six sides, numbered 0 to 5, may each carry an exit; MiddleLines
 * holds the exits on its diagonal and the arcs between neighbouring inner points at [i, i+1], with
 * [5, 0] for the wrap. FillCellsList loads a static table of 36-flag patterns, and GenerateLines
 * copies one pattern into a tile and turns it; OldGenerateLines and GenerateFirstCell build a
 * layout directly instead. MarkLineFrom fills CanGOFromTO with the exits that share a line, and
 * RecalculateSegmentLengths needs it to be current. RecalculateInnerLines walks the same lines to
 * produce drawing points.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Text;

namespace HexaLines.GameObjects.Cells
{
    public class Cell
    {

        /// <summary>
        /// Shared by every cell: one row per pattern, with 36 flags per row read row-major, so flag
        /// i*6+j becomes MiddleLines[i, j]. It stays null until FillCellsList runs.
        /// </summary>
        private static bool[,] cellsList;
        public static Random Rand = new Random();

        public enum FlowType
        { 
            None,
            In,
            Out
        }

        /// <summary>
        /// In Exits, Null means the side has no exit at all, and NoOne means the side has an exit
        /// that nobody owns.
        /// </summary>
        public enum WhoseIsType
        {
            Player1,
            Player2,
            Player3,
            NoOne,
            Null
        }

        /// <summary>
        /// Set at [a, b] when exits a and b lie on one continuous line. MarkLineFrom always sets it
        /// in symmetric pairs, and a turn rebuilds it rather than shifting it.
        /// </summary>
        public bool[,] CanGOFromTO = new bool[6, 6];

        public Point Position;
        public Point GameIndex;

        /// <summary>
        /// ZeroizeCell clears all six neighbour links, so they must be set again after any
        /// regeneration.
        /// </summary>
        public Cell[] NextCell = new Cell[6];

        //DebugMarker
        public int GeneratorNumber;
        /// <summary>
        /// Sum of the turns applied by RotateLines, modulo 6. Together with GeneratorNumber it is
        /// what GenerateLines(genNum, genRotate) needs to rebuild the same tile.
        /// </summary>
        public int GeneratorRotate;
        //DebugMarker

        #region Lines
        public bool[,] MiddleLines = new bool[6, 6];
        /// <summary>
        /// One polyline for each side that starts a line, filled by RecalculateInnerLines; the
        /// other sides keep an empty list.
        /// </summary>
        public List<Point>[] LinePositions = {
                                                //0
                                                 new List<Point>(),
                                                //1
                                                 new List<Point>(),
                                                //2
                                                 new List<Point>(),
                                                //3
                                                 new List<Point>(),
                                                //4
                                                 new List<Point>(),
                                                //5
                                                 new List<Point>()
                                             };
        public WhoseIsType[] Exits = new WhoseIsType[6];
        #endregion

        #region Flow
        /// <summary>
        /// Length of the line that touches each side, as counted by RecalculateSegmentLengths; it
        /// is 0 for a side with no exit.
        /// </summary>
        public int[] SegmentLength = new int[6];
        public int[] SubTreeLength = new int[6];
        public bool[] Passed = new bool[6];
        public WhoseIsType WhoseIs = WhoseIsType.NoOne;
        public FlowType[] Flow = new FlowType[6]; 
        #endregion

        /// <summary>
        /// Reads the resource picked by gameMode (1 selects cells2, any other value cells) as
        /// UTF-8, where 'x' is true, '-' is false and any other character is skipped. The row count
        /// divides the text length by 38, so each pattern should take 38 characters, 36 of them
        /// flags.
        /// </summary>
        public static void FillCellsList(int gameMode)
        {
            string cellsPatterns = "";
            if (gameMode == 1)
            {
                cellsPatterns = Encoding.UTF8.GetString(GameResources.cells2, 0, GameResources.cells2.Length);
            }
            else
            {
                cellsPatterns = Encoding.UTF8.GetString(GameResources.cells, 0, GameResources.cells.Length);
            }

            cellsList = new bool[cellsPatterns.Length / 38, 36];

            int j = 0, k = 0;
            for (int i = 0; i < cellsPatterns.Length; i++)
            {
                if (cellsPatterns[i] == 'x')
                {
                    cellsList[j, k] = true;
                }
                else if (cellsPatterns[i] == '-')
                {
                    cellsList[j, k] = false;
                }
                else
                {
                    // Skipping the counters here means separators never shift flag positions.
                    continue;
                }

                // k walks the 36 flags of a row; after flag 35 it wraps to 0 and j moves to the
                // next pattern.
                if (k < 35)
                {
                    k++;
                }
                else
                {
                    k = 0;
                    j++;
                }
            }
        }

        public override string ToString()
        {
            return GameIndex.X + ", " + GameIndex.Y;
        }

        public void GenerateLines()
        {
            GenerateLines(true, 0, 0);
        }
        /// <summary>
        /// Rebuilds a known tile, for example from saved GeneratorNumber and GeneratorRotate
        /// values.
        /// </summary>
        public void GenerateLines(int genNum, int genRotate)
        {
            GenerateLines(false, genNum, genRotate);
        }
        /// <summary>
        /// Clears the tile and loads pattern GeneratorNumber. Each side with a diagonal flag gets
        /// an unowned exit and every other side gets Null; the tile is then turned and its lengths
        /// are recomputed. A random pick reads the row count of cellsList, so FillCellsList must
        /// run first.
        /// </summary>
        private void GenerateLines(bool random, int genNum, int genRotate)
        {
            ZeroizeCell();

            if (random)
            {
                GeneratorNumber = Rand.Next(cellsList.GetLength(0));
            }
            else
            {
                GeneratorNumber = genNum;
            }

            //заполнение MiddleLines массивом из GameResources
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    MiddleLines[i, j] = cellsList[GeneratorNumber, i * 6 + j];
                }
            }

            for (int i = 0; i < 6; i++)
            {
                if (MiddleLines[i, i])
                {
                    Exits[i] = WhoseIsType.NoOne;
                }
                else
                {
                    Exits[i] = WhoseIsType.Null;
                }
            }

            for (int i = 0; i < 6; i++)
            {
                if (MiddleLines[i, i])
                {
                    MarkLineFrom(i, i);
                }
            }

            int rotateLeft = 0;
            if (random)
            {
                rotateLeft = Rand.Next(0, 6);
            }
            else
            {
                rotateLeft = genRotate;
            }
            // GeneratorRotate holds only this tile's turn, not the turns of an earlier tile.
            GeneratorRotate = 0;
            RotateLines(rotateLeft);
            // Lengths must come after the turn because they are read from the final MiddleLines
            // and CanGOFromTO.
            RecalculateSegmentLengths();
        }
        /// <summary>
        /// Builds a random layout without the pattern table and leaves GeneratorNumber and
        /// GeneratorRotate unchanged, so this tile can't be rebuilt from them.
        /// </summary>
        public void OldGenerateLines()
        {
            ZeroizeCell();
            int rand1, rand2;
            // Five arcs at most out of six possible, so the retry loop always finds a free arc and
            // ends.
            int linesCount = Rand.Next(1, 6);
            int counter = 0;
            while (counter < linesCount)
            {
                rand1 = Rand.Next(6);
                rand2 = rand1 + 1;
                if (rand2 > 5)
                {
                    rand2 = 0;
                }

                if (MiddleLines[rand1, rand2] == false)
                {
                    // Set in both orientations; the other methods read [i, i+1], and [5, 0] for
                    // the wrap.
                    MiddleLines[rand2, rand1] = MiddleLines[rand1, rand2] = true;
                    counter++;
                }
            }

            //второй проход - расстановка центров
            int prev_i;
            int next_i;
            // A point with exactly one arc is a line end and always gets an exit. A point between
            // two arcs gets one half the time, and a point with no arcs keeps Exits as Null.
            for (int i = 0; i < 6; i++)
            {
                if (i == 5)
                {
                    next_i = 0;
                }
                else
                {
                    next_i = i + 1;
                }

                if (i == 0)
                {
                    prev_i = 5;
                }
                else
                {
                    prev_i = i - 1;
                }

                if (MiddleLines[prev_i, i] ^ MiddleLines[i, next_i])
                {
                    MiddleLines[i, i] = true;
                    Exits[i] = WhoseIsType.NoOne;
                }
                else if (MiddleLines[prev_i, i] && MiddleLines[i, next_i] && (Rand.Next(2) == 0))
                {
                    MiddleLines[i, i] = true;
                    Exits[i] = WhoseIsType.NoOne;
                }
            }

            for (int i = 0; i < 6; i++)
            {
                if (MiddleLines[i, i])
                {
                    MarkLineFrom(i, i);
                }
            }
            RecalculateSegmentLengths();
        }
        /// <summary>
        /// Owned exits on sides 0, 2 and 4 with no arcs, so each one is a line of length 1 and
        /// CanGOFromTO stays all false.
        /// </summary>
        public void GenerateFirstCell()
        {
            ZeroizeCell();

            MiddleLines[0, 0] = true;
            MiddleLines[2, 2] = true;
            MiddleLines[4, 4] = true;

            Exits[0] = WhoseIsType.Player1;
            Exits[2] = WhoseIsType.Player2;
            Exits[4] = WhoseIsType.Player3;

            WhoseIs = WhoseIsType.Null;
            RecalculateSegmentLengths();
        }

        /// <summary>
        /// Resets exits, links, lines and connections only; SegmentLength, LinePositions and the
        /// flow arrays are left for the callers to recompute.
        /// </summary>
        private void ZeroizeCell()
        {
            for (int i = 0; i < 6; i++)
            {
                Exits[i] = WhoseIsType.Null;
                NextCell[i] = null;
                for (int j = 0; j < 6; j++)
                {
                    MiddleLines[i, j] = false;
                    CanGOFromTO[i, j] = false;
                }
            }
        }

        /// <summary>
        /// A line starts at an exit that has no arc coming in from the previous point. The walk
        /// adds 1 for each exit it passes, 1 for each arc and 1 for the end point. Example: exit 1,
        /// arcs 1–2 and 2–3, exit 3 gives 1+1 at point 1, 1 at point 2 and 1 for the end, so 4.
        /// </summary>
        public void RecalculateSegmentLengths()
        {
            int i;
            
            for (i = 0; i <= 5; i++)
            {
                SegmentLength[i] = 0;
            }

            int next_i, prev_i;
            bool recalcIterStop = false;
            // The walk advances j itself, so the scan resumes after the line's end. Once a walk
            // crosses side 0, a rescan finds only lines already handled, and recalcIterStop keeps
            // their walks from repeating. A full ring of six arcs never starts a walk, because
            // every point then has an incoming arc.
            for (int j = 0; j <= 5; j++)
            {
                if (j == 5)
                {
                    next_i = 0;
                }
                else
                {
                    next_i = j + 1;
                }

                if (j == 0)
                {
                    prev_i = 5;
                }
                else
                {
                    prev_i = j - 1;
                }

                int segLength = 0;
                int fix_j = j;
                if (MiddleLines[j, j] && !MiddleLines[prev_i, j] && MiddleLines[j, next_i] && !recalcIterStop)
                {
                    do
                    {
                        if (MiddleLines[j, j])
                        {
                            segLength++;
                        }
                        segLength++;
                        j = next_i;
                        if (j == 0)
                        {
                            recalcIterStop = true;
                        }

                        if (j == 5)
                        {
                            next_i = 0;
                        }
                        else
                        {
                            next_i = j + 1;
                        }
                    }
                    while (MiddleLines[j, next_i]);
                    // The end point counts whether or not it is an exit.
                    segLength++;
                }
                else if (MiddleLines[j, j] && !MiddleLines[prev_i, j] && !MiddleLines[j, next_i])
                {
                    segLength++;
                }
                if (segLength > 0)
                {
                    SegmentLength[fix_j] = segLength;
                    // Every other exit on the line copies the length through CanGOFromTO, so
                    // CanGOFromTO must be current before this runs.
                    for (int si = 0; si <= 5; si++)
                    {
                        if (CanGOFromTO[fix_j, si] == true)
                        {
                            SegmentLength[si] = SegmentLength[fix_j];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same walk as RecalculateSegmentLengths, indexing six outer and six inner points
        /// of cp by side. Example: exit 1, arcs 1–2 and 2–3, end 3 gives Outer1, Inner1, Inner2,
        /// Inner3, Outer3, stored under side 1. The lists are cleared first, so each call replaces
        /// the earlier points.
        /// </summary>
        public void RecalculateInnerLines(CellProps cp)
        {
            for (int i = 0; i < LinePositions.Length; i++)
            {
                LinePositions[i].Clear();
            }

            int next_i, prev_i;
            bool recalcIterStop = false;
            for (int i = 0; i <= 5; i++)
            {
                if (i == 5)
                {
                    next_i = 0;
                }
                else
                {
                    next_i = i + 1;
                }

                if (i == 0)
                {
                    prev_i = 5;
                }
                else
                {
                    prev_i = i - 1;
                }
                
                if (MiddleLines[i, i] && !MiddleLines[prev_i, i] && MiddleLines[i, next_i] && !recalcIterStop)
                {
                    int from_i = i;
                    do
                    {
                        // An exit in the middle of a line adds a spur from its inner point out to
                        // its outer point and back.
                        if (MiddleLines[i, i])
                        {
                            LinePositions[from_i].Add(cp.OuterPointsPosition[i]);
                            LinePositions[from_i].Add(cp.InnerPointsPosition[i]);
                        }
                        LinePositions[from_i].Add(cp.InnerPointsPosition[next_i]);
                        i = next_i;
                        if (i == 0)
                        {
                            recalcIterStop = true;
                        }

                        if (i == 5)
                        {
                            next_i = 0;
                        }
                        else
                        {
                            next_i = i + 1;
                        }
                    }
                    while (MiddleLines[i, next_i]);
                    LinePositions[from_i].Add(cp.OuterPointsPosition[i]);
                }
                else if (MiddleLines[i, i] && !MiddleLines[prev_i, i] && !MiddleLines[i, next_i])
                {
                    LinePositions[i].Add(cp.OuterPointsPosition[i]);
                    LinePositions[i].Add(cp.InnerPointsPosition[i]);
                }

            }
        }

        /// <summary>
        /// Walks forward along arcs from point i and marks every exit it reaches as joined to from,
        /// in both directions. It stops at a missing arc or just before returning to from, so a
        /// closed ring ends after one lap. Backward links come from calling it for each exit.
        /// Example: with exits 1 and 3 and arcs 1–2 and 2–3, starting from 1 passes point 2 and
        /// marks [1, 3] and [3, 1].
        /// </summary>
        private void MarkLineFrom(int i, int from)
        {
            if (MiddleLines[i, i] && (i != from))
            {
                CanGOFromTO[from, i] = true;
                CanGOFromTO[i, from] = true;
            }
            int next_i;
            if (i == 5)
            {
                next_i = 0;
            }
            else
            {
                next_i = i + 1;
            }
            if (next_i == from)
            {
                return;
            }
            if (MiddleLines[i, next_i])
            {
                MarkLineFrom(next_i, from);
            }
        }

        /// <summary>
        /// Checks before each one-step turn and makes six turns at most; with no exits at all, six
        /// turns bring the layout back to where it started.
        /// </summary>
        public void RotateToSide(int exitIndex)
        {
            for (int i = 0; i < 6; i++)
            {
                if (MiddleLines[exitIndex, exitIndex] == true)
                {
                    break;
                }

                RotateLines(1);
            }
        }

        /// <summary>
        /// Each step moves the data of side i+1 to side i and the data of side 0 to side 5, so an
        /// exit on side 2 lands on side 1. Exits, SegmentLength and MiddleLines move together.
        /// LinePositions, NextCell and the flow arrays are not moved.
        /// </summary>
        public void RotateLines(int rotateLeft)
        {
            GeneratorRotate = (GeneratorRotate + rotateLeft) % 6;

            for (int rotate = 0; rotate < rotateLeft; rotate++)
            {
                WhoseIsType fExit = Exits[0];
                int fSLength = SegmentLength[0];

                // Row and column 0 are saved first because the shift overwrites them before they
                // are copied into row and column 5.
                bool[,] tBoolTmp = new bool[6, 6];

                for (int i = 0; i < 6; i++)
                {
                    tBoolTmp[0, i] = MiddleLines[0, i];
                    tBoolTmp[i, 0] = MiddleLines[i, 0];
                }

                for (int i = 0; i <= 4; i++)
                {
                    Exits[i] = Exits[i + 1];
                    SegmentLength[i] = SegmentLength[i + 1];
                    for (int j = 0; j <= 4; j++)
                    {
                        // The diagonal and the arcs shift together: exit [i+1, i+1] becomes [i, i]
                        // and arc [i+1, i+2] becomes [i, i+1].
                        MiddleLines[i, j] = MiddleLines[i + 1, j + 1];
                    }
                }
                Exits[5] = fExit;
                SegmentLength[5] = fSLength;

                for (int i = 1; i < 6; i++)
                {
                    MiddleLines[5, i - 1] = tBoolTmp[0, i];
                    MiddleLines[i - 1, 5] = tBoolTmp[i, 0];
                }
                // Arc [0, 1] ends up at [5, 0], the wrap position that the walks read.
                MiddleLines[5, 5] = tBoolTmp[0, 0];
            }

            // CanGOFromTO holds side indexes but is not shifted, so it is cleared and rebuilt from
            // the turned lines.
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    CanGOFromTO[i, j] = false;
                }
            }

            for (int i = 0; i < 6; i++)
            {
                if (MiddleLines[i, i])
                {
                    MarkLineFrom(i, i);
                }
            }
        }
    }
}
