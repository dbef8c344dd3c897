/*
 * Chooses and performs a computer player's move each time MakeMove is called on the shared Game.
 * InitializeProps lists the candidates: placing game.NextCell on each accessible position, and
 * rotating each cell owned by this player or by NoOne through five left steps. RateAddAction or
 * RateRotateAction scores each candidate, and RateRotateAction calls GetLengthByColor once per
 * colour. The list is sorted with Action.CompareTo, and MakeMove applies a fixed chain of rules
 * before falling back to a random pick among the top-ranked ties. PerformAction sends the move
 * through game.RemoteAddCell or game.RemoteRotate after IsCycling checks a rolling history of
 * recent moves for repetition.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using HexaLines.GameObjects.Cells;

namespace HexaLines.GameObjects
{
    public class AI
    {
        #region Fields

        private Game game;
        private Cell.WhoseIsType whoAmI;
        /// <summary>
        /// Positions of cells on the plan that this player may rotate; every InitializeProps call
        /// rebuilds it.
        /// </summary>
        private List<Point> rotatableCells = new List<Point>();
        /// <summary>
        /// Candidate moves for the current turn, best first after the Sort in MakeMove;
        /// PerformAction and the selection rules address them by index.
        /// </summary>
        private List<Action> actions = new List<Action>();
        /// <summary>
        /// Per-direction counts used by the rating methods. InitializeProps fills them, and each
        /// rating starts from a restored copy because RateAddAction and GetLengthByColor increment
        /// and decrement them.
        /// </summary>
        private int[] freeExits = new int[6];
        /// <summary>
        /// The last move chosen because it set KilledOther, kept across MakeMove calls;
        /// hasRememberedAction marks it as usable for the next call only.
        /// </summary>
        private Action rememberedAction;
        private bool hasRememberedAction;
        /// <summary>
        /// Most recent operations, newest at index 0, capped at 12 by IsCycling; the capacity of 13
        /// leaves room for the insert that happens before trimming.
        /// </summary>
        private List<AIOperation> history = new List<AIOperation>(12 + 1);
        #endregion
        #region Functions
        public AI(Game game, Cell.WhoseIsType who)
        {
            this.game = game;
            this.whoAmI = who;
        }

        /// <summary>
        /// Applies its rules in order and stops at the first that performs a move. The rules are: a
        /// score check when only one position is accessible, a move that sets KilledOther, the
        /// reverse of the previous killing rotation, a placement next to the cell at (LevelCells,
        /// LevelCells), and finally a random choice among the best-ranked actions. With no
        /// candidates at all, nothing is sent to the game.
        /// </summary>
        public void MakeMove()
        {
            this.InitializeProps();
            // CompareTo returns -1 when this action ranks higher, so the ascending Sort puts the
            // best action at index 0, and every loop below that takes the first match takes the
            // best-ranked one.
            this.actions.Sort();
            if (game.AccessibleCells.Count == 1)
            {
                for (int i = 0; i < this.actions.Count; i++)
                {
                    if (game.AccessibleCells[0].X == actions[i].CellIndex.X
                        && game.AccessibleCells[0].Y == actions[i].CellIndex.Y)
                    {
                        int p = game.PlayerPoints[(int)whoAmI];
                        int o = actions[i].ObtainedLength;
                        // Takes the move only if the new total beats both other players. The two
                        // indexes give the other two of 0, 1 and 2 when (int)whoAmI is one of
                        // them: for 1, (1+5)%3 = 0 and (1+4)%3 = 2.
                        if (game.PlayerPoints[((int)whoAmI + 5) % 3] < (p + o) 
                            && game.PlayerPoints[((int)whoAmI + 4) % 3] < (p + o))
                        {
                            PerformAction(i);
                            return;
                        }
                    }
                }
            }

            // KilledOther is set only inside GetLengthByColor, so the action taken here is always
            // a rotation. It is remembered so the next call can try to rotate the same cell back.
            for (int i = 0; i < this.actions.Count; i++)
            {
                if (this.actions[i].KilledOther)
                {
                    PerformAction(i);
                    this.rememberedAction = actions[i];
                    this.hasRememberedAction = true;
                    return;
                }
            }

            if (this.hasRememberedAction)
            {
                this.hasRememberedAction = false;
                // Rotating left by 6 - RotateLeft completes a full turn of six steps and restores
                // the cell's earlier orientation; for a remembered RotateLeft of 2 it looks for an
                // action with RotateLeft 4. The flag is cleared first, so the undo is tried once
                // even if no matching action exists.
                int rotate = 6 - this.rememberedAction.RotateLeft;
                for (int i = 0; i < this.actions.Count; i++)
                {
                    if (this.actions[i].CellIndex.X == this.rememberedAction.CellIndex.X
                        && this.actions[i].CellIndex.Y == this.rememberedAction.CellIndex.Y
                        && this.actions[i].RotateLeft == rotate)
                    {
                        PerformAction(i);
                        return;
                    }
                }
            }
            bool[] exits = new bool[6];
            Point[] nearby = game.ReturnNearbyCells(new Point(game.LevelCells, game.LevelCells), exits);
            // Looks at the neighbour of cell (LevelCells, LevelCells) in direction (int)whoAmI *
            // 2, for example direction 4 when the cast value is 2. If that slot is on the board
            // and empty, the placement there (RotateLeft 0) is taken when it gains a positive
            // length.
            int dir = (int)whoAmI * 2;
            if (exits[dir] && (game.Cells[nearby[dir].X, nearby[dir].Y] == null))
            {
                for (int i = 0; i < this.actions.Count; i++)
                {
                    if (this.actions[i].CellIndex.X == nearby[dir].X
                        && this.actions[i].CellIndex.Y == nearby[dir].Y
                        && this.actions[i].RotateLeft == 0)
                    {
                        if (this.actions[i].ObtainedLength > 0)
                        {
                            PerformAction(i);
                            return;
                        }
                    }
                }
            }
            // A single candidate is taken directly, without the tie search below.
            if (this.actions.Count == 1)
            {
                PerformAction(0);
                return;
            }
            else if (this.actions.Count > 1)
            {
                int maxIndex = 0;
                for (int i = 1; i < this.actions.Count; i++)
                {
                    // Finds where the leading run of actions ranking equal to actions[0] ends: at
                    // the first i that actions[0] outranks, maxIndex becomes i - 1. With ranks A,
                    // A, A, B it becomes 2; if no later action is outranked, maxIndex stays 0.
                    if (this.actions[0].CompareTo(actions[i]) == -1)
                    {
                        maxIndex = i - 1;
                        break;
                    }
                }
                // The upper bound passed to Next is maxIndex + 1, so the chosen index lies in
                // 0..maxIndex.
                int index = Cell.Rand.Next(0, maxIndex + 1);
                PerformAction(index);
            }
        }
        /// <summary>
        /// Records the chosen action in the history through IsCycling, even when it is not the move
        /// finally sent. Without repetition, RotateLeft 0 places NextCell at CellIndex and any
        /// other value rotates by that many left steps. On repetition it sends the best-ranked
        /// placement in the list instead; if the list holds no placement, no call reaches the game.
        /// </summary>
        private void PerformAction(int i)
        {
            bool cycling = this.IsCycling(
                    actions[i].CellIndex.X,
                    actions[i].CellIndex.Y,
                    actions[i].RotateLeft);
            if (cycling == false)
            {
                if (this.actions[i].RotateLeft == 0)
                    game.RemoteAddCell(this.actions[i].CellIndex);
                else
                {
                    
                    game.RemoteRotate(this.actions[i].CellIndex, 
                        this.actions[i].RotateLeft);
                }
            }
            else
            {
                for (int j = 0; j < this.actions.Count; j++ )
                    if (this.actions[j].RotateLeft == 0)
                    {
                        game.RemoteAddCell(this.actions[j].CellIndex);
                        return;
                    }
            }
        }

        /// <summary>
        /// Pushes the operation onto the front of the history and trims it to 12 entries. It then
        /// returns true if the newest moves repeat with a period from 2 up to half the history, or
        /// if the six newest are all rotations.
        /// </summary>
        private bool IsCycling(int x, int y, int r)
        {
            this.history.Insert(0, new AIOperation(x, y, r));
            if (this.history.Count > 12)
                this.history.RemoveAt(this.history.Count - 1);

            int c = this.history.Count / 2;
            // For each period i, compares the newest i entries with the i before them; i never
            // exceeds Count / 2, so j + i stays inside the list. With the newest-first history A,
            // B, A, B, the period-2 check matches both pairs and returns true.
            for (int i = 2; i <= c; i++)
            {
                int d = 0;
                for (int j = 0; j < i; j++)
                {
                    if (this.history[j].X == this.history[j + i].X
                        && this.history[j].Y == this.history[j + i].Y
                        && this.history[j].Rotate == this.history[j + i].Rotate)
                        d++;
                }
                if (d == i)
                    return true;
            }

            // Six consecutive rotations count as cycling whichever cells were turned, which makes
            // PerformAction place a cell instead.
            if (this.history.Count >= 6)
            {
                int d = 0;
                for(int i=0; i < 6; i++)
                {
                    if (this.history[i].Rotate != 0)
                        d++;
                }
                if (d == 6)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds rotatableCells, the freeExits counts and the full candidate list for this turn.
        /// It must run before the Sort and the selection rules in MakeMove, since they read only
        /// this list.
        /// </summary>
        private void InitializeProps()
        {
            this.rotatableCells.Clear();
            Cell cell;
            for (int i = 0; i < game.CellsOnPlan.Count; i++)
            {
                // Positions in CellsOnPlan are read without a null check, so each listed position
                // is expected to hold a cell.
                cell = game.Cells[game.CellsOnPlan[i].X, game.CellsOnPlan[i].Y];
                if ((cell.WhoseIs == this.whoAmI) ||
                    (cell.WhoseIs == Cell.WhoseIsType.NoOne))
                {
                    this.rotatableCells.Add(game.CellsOnPlan[i]);
                }
            }

            for (int i = 0; i < 6; i++)
                this.freeExits[i] = 0;

            for (int i = 0; i < game.AccessibleCells.Count; i++)
            {
                bool[] exits = new bool[6];
                Point[] nearby = game.ReturnNearbyCells(game.AccessibleCells[i], exits);
                for (int k = 0; k < 6; k++)
                {
                    if (exits[k] && (game.Cells[nearby[k].X, nearby[k].Y] != null))
                    {
                        // dir is the neighbour's exit index derived with Game.ReverseDir from
                        // direction k. Each neighbour exit in this player's colour that faces an
                        // accessible position adds one to freeExits at that index, so an exit
                        // facing two accessible positions counts twice.
                        int dir = (k + Game.ReverseDir) % 6;
                        if (game.Cells[nearby[k].X, nearby[k].Y].Exits[dir]
                            == this.whoAmI)
                        {
                            this.freeExits[dir]++;
                        }
                    }
                }
            }
            // The counts are saved here because each rating call below changes freeExits;
            // restoring them before every candidate keeps one candidate's changes from carrying
            // into the next.
            int[] savedFreeExits = new int[6];
            for (int p = 0; p < 6; p++)
                savedFreeExits[p] = this.freeExits[p];

            this.actions.Clear();
            for (int i = 0; i < game.AccessibleCells.Count; i++)
            {
                Action tempAction;
                // A fresh copy of NextCell's exits for each position, since RateAddAction
                // recolours the array it receives.
                Cell.WhoseIsType[] cellNewState = new Cell.WhoseIsType[6];
                for (int j = 0; j < 6; j++)
                    cellNewState[j] = game.NextCell.Exits[j];
                tempAction = new Action();
                tempAction.CellIndex = game.AccessibleCells[i];
                for (int p = 0; p < 6; p++)
                    this.freeExits[p] = savedFreeExits[p];

                tempAction = RateAddAction(tempAction, cellNewState);
                this.actions.Add(tempAction);
            }

            for (int i = 0; i < rotatableCells.Count; i++)
            {
                Cell.WhoseIsType[] cellNewState = new Cell.WhoseIsType[6];
                for (int j = 0; j < 6; j++)
                {
                    cellNewState[j] = game.Cells[rotatableCells[i].X,
                        rotatableCells[i].Y].Exits[j];
                }

                // Each pass shifts the array one step left, moving entry k+1 into k and entry 0
                // into 5, and tags the action with RotateLeft = j + 1, giving rotations 1..5. From
                // exits a, b, c, d, e, f the first pass yields b, c, d, e, f, a.
                for (int j = 0; j < 5; j++)
                {
                    Cell.WhoseIsType firstState = cellNewState[0];
                    for (int k = 0; k < 5; k++)
                    {
                        cellNewState[k] = cellNewState[k + 1];
                    }
                    cellNewState[5] = firstState;

                    Action tempAction = new Action();
                    tempAction.CellIndex = rotatableCells[i];
                    tempAction.RotateLeft = j + 1;
                    tempAction.ConnectedFromHisColor = false;
                    for (int p = 0; p < 6; p++)
                        this.freeExits[p] = savedFreeExits[p];
                    tempAction = RateRotateAction(tempAction, cellNewState);
                    this.actions.Add(tempAction);
                }
            }
        }
        /// <summary>
        /// Scores placing NextCell at act.CellIndex in seven passes over the six sides, with
        /// cellState holding the new cell's exit colours and recoloured as links are found. The
        /// passes must run in this order because later ones read the colours earlier ones wrote. A
        /// side counts only when ReturnNearbyCells sets its flag in exits and a cell already stands
        /// there; Game.ReverseDir turns side i into the neighbour's facing exit index.
        /// </summary>
        private Action RateAddAction(Action act, 
            Cell.WhoseIsType[] cellState)
        {
            //С каждой стороны первая ячейка прибавляет подзначение
            bool[] exits = new bool[6];
            Point[] nearby = game.ReturnNearbyCells(act.CellIndex, exits);
            int dir = 0;
            // A side takes this player's colour when its neighbour offers that colour and its own
            // slot is neither that colour nor Null. The colour spreads to every side
            // NextCell.CanGOFromTO links it with, and NextCell.SegmentLength for that side is
            // added.
            for (int i = 0; i < 6; i++)
            {
                if (exits[i] && (game.Cells[nearby[i].X, nearby[i].Y] != null))
                {
                    dir = (i + Game.ReverseDir) % 6;
                    Cell c = game.Cells[nearby[i].X, nearby[i].Y];
                    if (c.Exits[dir] == this.whoAmI
                        && cellState[i] != this.whoAmI
                        && cellState[i] != Cell.WhoseIsType.Null)
                    {
                        cellState[i] = this.whoAmI;
                        for (int j = 0; j < 6; j++)
                        {
                            if (game.NextCell.CanGOFromTO[i, j])
                            {
                                cellState[j] = this.whoAmI;
                            }   
                        }
                        act.ObtainedLength += game.NextCell.SegmentLength[i];
                    }
                }
            }
            //С каждой стороны второе подзначение
            for (int i = 0; i < 6; i++)
            {
                // Sides now in this player's colour add the neighbour's length on the facing exit:
                // its SegmentLength when that exit is NoOne, its SubTreeLength when the exit
                // belongs to another non-Null colour.
                if (exits[i] && (game.Cells[nearby[i].X, nearby[i].Y] != null)
                    && cellState[i] == this.whoAmI)
                {
                    dir = (i + Game.ReverseDir) % 6;
                    Cell c = game.Cells[nearby[i].X, nearby[i].Y];
                    if (c.Exits[dir] == Cell.WhoseIsType.NoOne)
                        act.ObtainedLength += c.SegmentLength[dir];
                    else if (c.Exits[dir] != Cell.WhoseIsType.Null
                        && c.Exits[dir] != this.whoAmI)
                    {
                        act.ObtainedLength += c.SubTreeLength[dir];
                    }
                }
            }
            //С каждой стороны третье подзначение
            for (int i = 0; i < 6; i++)
            {
                // Sides still NoOne that face a rival's coloured exit take that rival's colour,
                // spread it along the CanGOFromTO links, and subtract NextCell.SegmentLength,
                // counting length the placement would hand to a rival.
                if (exits[i] && (game.Cells[nearby[i].X,nearby[i].Y] != null)
                    && (cellState[i] == Cell.WhoseIsType.NoOne))
                {
                    dir = (i + Game.ReverseDir) % 6;
                    Cell c = game.Cells[nearby[i].X, nearby[i].Y];
                    if (c.Exits[dir] == Cell.WhoseIsType.Player1 ||
                        c.Exits[dir] == Cell.WhoseIsType.Player2 ||
                        c.Exits[dir] == Cell.WhoseIsType.Player3)
                    {
                        if (c.Exits[dir] != this.whoAmI
                            && cellState[i] == Cell.WhoseIsType.NoOne)
                        {
                            cellState[i] = c.Exits[dir];
                            for (int j = 0; j < 6; j++)
                            {
                                if (game.NextCell.CanGOFromTO[i, j])
                                {
                                    cellState[j] = cellState[i];
                                }
                            }
                            act.ObtainedLength -= game.NextCell.SegmentLength[i];
                        }
                    }
                }
            }
            //С каждой стороны четвертое подзначение
            for (int i = 0; i < 6; i++)
            {
                // For sides in a rival colour, subtracts the neighbour's SubTreeLength when it
                // faces NoOne. It adds the neighbour's SegmentLength when the neighbour faces a
                // third player's colour, differing from both this player and the side's rival.
                if (exits[i] && (game.Cells[nearby[i].X, nearby[i].Y] != null))
                {
                    if (cellState[i] == Cell.WhoseIsType.Player1
                        || cellState[i] == Cell.WhoseIsType.Player2
                        || cellState[i] == Cell.WhoseIsType.Player3)
                    {
                        if (cellState[i] != this.whoAmI)
                        {
                            dir = (i + Game.ReverseDir) % 6;
                            Cell c = game.Cells[nearby[i].X, nearby[i].Y];
                            if (c.Exits[dir] == Cell.WhoseIsType.NoOne)
                                act.ObtainedLength -= c.SubTreeLength[dir];
                            else if ((c.Exits[dir] == Cell.WhoseIsType.Player1 ||
                                c.Exits[dir] == Cell.WhoseIsType.Player2 ||
                                c.Exits[dir] == Cell.WhoseIsType.Player3)
                                && (c.Exits[dir] != this.whoAmI)
                                && (c.Exits[dir] != cellState[i]))
                            {
                                act.ObtainedLength += c.SegmentLength[dir];
                            }
                        }
                    }
                }
            }
            //С каждой стороны пятое подзначение
            act.ConnectedFromHisColor = false;
            // ConnectedFromHisColor becomes true when any side in this player's colour touches a
            // cell whose WhoseIs is this player.
            for (int i = 0; i < 6; i++)
            {
                if (exits[i] && (game.Cells[nearby[i].X, nearby[i].Y] != null)
                    && cellState[i] == this.whoAmI)
                {
                    Cell c = game.Cells[nearby[i].X, nearby[i].Y];
                    if (c.WhoseIs == this.whoAmI)
                    {
                        act.ConnectedFromHisColor = true;
                    }
                }
            }
            //С каждой стороны шестое подзначение
            for (int i = 0; i < 6; i++)
            {
                // Each neighbour exit in this player's colour is used up by the placement,
                // lowering freeExits at its index, and FreeExitsCount when that count reaches
                // zero. A side in this player's colour against a Null exit of a rival-owned cell
                // raises RivalExitsCount, and two facing NoOne exits raise ConnectedExitsCount.
                if (exits[i] && (game.Cells[nearby[i].X, nearby[i].Y] != null))
                {
                    dir = (i + Game.ReverseDir) % 6;
                    Cell c = game.Cells[nearby[i].X, nearby[i].Y];
                    if (c.Exits[dir] == this.whoAmI)
                    {
                        this.freeExits[dir]--;
                        if (this.freeExits[dir] == 0)
                            act.FreeExitsCount--;
                    }
                    if ((cellState[i] == this.whoAmI) 
                        && (c.Exits[dir] == Cell.WhoseIsType.Null)
                        && (c.WhoseIs == Cell.WhoseIsType.Player1
                        || c.WhoseIs == Cell.WhoseIsType.Player2
                        || c.WhoseIs == Cell.WhoseIsType.Player3)
                        && (c.WhoseIs != this.whoAmI))
                    {
                        act.RivalExitsCount++;
                    }
                    if ((cellState[i] == Cell.WhoseIsType.NoOne)
                        && (c.Exits[dir] == Cell.WhoseIsType.NoOne))
                    {
                        act.ConnectedExitsCount++;
                    }
                }
            }

            //Седьмое подзначение 
            for (int i = 0; i < 6; i++)
            {
                // Sides facing an empty board slot that end in this player's colour open a new
                // free exit, counted only when freeExits at that index is zero.
                if (exits[i] && (game.Cells[nearby[i].X, nearby[i].Y] == null)
                    && (cellState[i] == this.whoAmI) 
                    && (this.freeExits[i] == 0))
                {
                    this.freeExits[i]++;
                    act.FreeExitsCount++;
                } 
            }
            // Action is a struct passed by value, so the changed copy must be returned and stored
            // by the caller.
            return act;
        }

        /// <summary>
        /// Resets every non-Null side of the rotated exits to NoOne so GetLengthByColor can rebuild
        /// the colours from the neighbours. The score is this player's gain minus the gains of the
        /// two other colours, chosen with the same index arithmetic as MakeMove: for (int)whoAmI 0,
        /// colours 2 and 1. Later calls see sides already claimed by earlier colours, since
        /// newState is shared.
        /// </summary>
        private Action RateRotateAction(Action act, 
            Cell.WhoseIsType[] newState)
        {
            for (int i = 0; i < 6; i++)
            {
                if (newState[i] != Cell.WhoseIsType.Null)
                    newState[i] = Cell.WhoseIsType.NoOne;
            }
            act.ObtainedLength = GetLengthByColor(ref act, ref newState, this.whoAmI);
            act.ObtainedLength -= GetLengthByColor(ref act, ref newState, (Cell.WhoseIsType)(((int)this.whoAmI + 5) % 3));
            act.ObtainedLength -= GetLengthByColor(ref act, ref newState, (Cell.WhoseIsType)(((int)this.whoAmI + 4) % 3));
            return act;
        }

       
        /// <summary>
        /// Returns the change in selColor's length if act's cell were rotated by act.RotateLeft.
        /// Through the ref parameter it also adjusts act's KilledOther, RivalExitsCount,
        /// ConnectedExitsCount, FreeExitsCount and ConnectedFromHisColor. It writes selColor into
        /// newState for each side it claims, which the next colour's call then sees.
        /// </summary>
        private int GetLengthByColor(ref Action act,
            ref Cell.WhoseIsType[] newState, 
            Cell.WhoseIsType selColor)
        {
            int result = 0;

            Cell cell = game.Cells[act.CellIndex.X, act.CellIndex.Y];
            bool[] branches = new bool[6];

            int direction;
            // Takes the first side where the current cell's Flow is In with an exit of selColor as
            // a starting branch; the break keeps at most one such side.
            for (direction = 0; direction < 6; direction++)
            {
                if ((cell.Flow[direction] == Cell.FlowType.In)
                    && (cell.Exits[direction] == selColor))
                {
                    branches[direction] = true;
                    break;
                }
            }
            bool[] exits = new bool[6];
            Point[] nearby = game.ReturnNearbyCells(act.CellIndex, exits);

            direction = 0;
            // Also starts a branch on each side where a neighbour offers selColor while the
            // current cell's side is Null.
            for (int i = 0; i < 6; i++)
            {
                if (exits[i] && (game.Cells[nearby[i].X,nearby[i].Y] != null))
                {
                    direction = (i + Game.ReverseDir) % 6;
                    Cell c = game.Cells[
                        nearby[i].X,
                        nearby[i].Y];
                    if (c.Exits[direction] == selColor
                        && cell.Exits[i] == Cell.WhoseIsType.Null)
                    {
                        branches[i] = true;
                    }
                }
            }
            

            // Clears every side reachable through CanGOFromTO from a branch, leaving one start per
            // connected path so a path's length is not added twice.
            for (int i = 0; i < 6; i++)
            {
                if (branches[i])
                {
                    for (int j = 0; j < 6; j++)
                    {
                        if (cell.CanGOFromTO[i, j])
                            branches[j] = false;
                    }
                }
            }

            bool[] addition = new bool[6];
            int[] subtreeLen = new int[6];

            // For sides a branch reaches that lead Out in selColor to an existing neighbour,
            // records that neighbour's SubTreeLength so the later pass can use it instead of the
            // bare segment length.
            for (int i = 0; i < 6; i++)
            {
                if (branches[i])
                {
                    for (int j = 0; j < 6; j++)
                    {
                        if (cell.CanGOFromTO[i, j] 
                            && (exits[j]) 
                            && (game.Cells[nearby[j].X, nearby[j].Y] != null)
                            && (cell.Flow[j] == Cell.FlowType.Out)
                            && (cell.Exits[j] == selColor))
                        {
                            direction = (j + Game.ReverseDir) % 6;
                            Cell c = game.Cells[
                                nearby[j].X,
                                nearby[j].Y];
                            addition[j] = true;
                            subtreeLen[j] = c.SubTreeLength[direction];
                        }
                    }
                }
            }
            // Subtracts what the present orientation already gives selColor on its branch sides,
            // so the result is a difference between the rotated and the present orientation.
            for (int i = 0; i < 6; i++)
            {
                if (branches[i] && cell.Exits[i] == selColor)
                    result -= cell.SubTreeLength[i];
            }
            for (int i = 0; i < 6; i++)
            {
                if (branches[i] && newState[i] == Cell.WhoseIsType.NoOne)
                {
                    // Sides are numbered in the rotated frame, so t maps side i back to the cell's
                    // unrotated numbering: with RotateLeft 2, side 5 reads entry (5 + 2) % 6 = 1.
                    // The CanGOFromTO lookup shifts j the same way.
                    int t = (i + act.RotateLeft) % 6;
                    result += cell.SegmentLength[t];
                    newState[i] = selColor;
                    for (int j = 0; j < 6; j++)
                    {
                        if (cell.CanGOFromTO[t, (j + act.RotateLeft) % 6])
                        {
                            newState[j] = selColor;
                            if (exits[j] && game.Cells[nearby[j].X,nearby[j].Y] != null)
                            {
                                direction = (j + Game.ReverseDir) % 6;
                                Cell c = game.Cells[nearby[j].X, nearby[j].Y];
                                // A NoOne neighbour exit adds the recorded subtree length when one
                                // was stored and is positive, otherwise only that neighbour's
                                // SegmentLength.
                                if (c.Exits[direction] == Cell.WhoseIsType.NoOne)
                                {
                                    if (addition[j] && (subtreeLen[j] > 0))
                                        result += subtreeLen[j];
                                    else
                                        result += c.SegmentLength[direction];
                                }
                                else
                                    if ((c.Exits[direction] == Cell.WhoseIsType.Player1 ||
                                    c.Exits[direction] == Cell.WhoseIsType.Player2 ||
                                    c.Exits[direction] == Cell.WhoseIsType.Player3)
                                    && (c.Exits[direction] != selColor))
                                {
                                    // Reaching a rival's exit on the cell at (LevelCells,
                                    // LevelCells) while PlayerIsAlive holds for that colour sets
                                    // KilledOther. MakeMove ranks this above every rule except the
                                    // single-position score check.
                                    if (c.GameIndex.X == game.LevelCells
                                            && (c.GameIndex.Y == game.LevelCells)
                                            && game.PlayerIsAlive[(int)c.Exits[direction]])
                                    {
                                        act.KilledOther = true;
                                    }
                                    result += c.SubTreeLength[direction];
                                }    
                            }
                        }
                    }
                }
            }

            // Removes the counter contributions of the cell's present orientation, read from
            // cell.Exits, before the next loop adds those of the rotated newState; together the
            // two loops leave the counters holding the change. Empty neighbouring slots affect
            // only freeExits and FreeExitsCount.
            for (int i = 0; i < 6; i++)
            {
                if (exits[i])
                {
                    if (game.Cells[nearby[i].X, nearby[i].Y] != null)
                    {
                        direction = (i + Game.ReverseDir) % 6;
                        Cell c = game.Cells[nearby[i].X, nearby[i].Y];
                        if ((cell.Exits[i] == this.whoAmI)
                        && (c.Exits[direction] == Cell.WhoseIsType.Null)
                        && (c.WhoseIs == Cell.WhoseIsType.Player1
                        || c.WhoseIs == Cell.WhoseIsType.Player2
                        || c.WhoseIs == Cell.WhoseIsType.Player3)
                        && (c.WhoseIs != this.whoAmI))
                        {
                            act.RivalExitsCount--;
                        }
                        if ((cell.Exits[i] == Cell.WhoseIsType.NoOne)
                            && (c.Exits[direction] == Cell.WhoseIsType.NoOne))
                        {
                            act.ConnectedExitsCount--;
                        }
                    }
                    else
                    {
                        if ((cell.Exits[i] == this.whoAmI))
                        {
                            this.freeExits[i]--;
                            if (this.freeExits[i] == 0)
                                act.FreeExitsCount--;
                        }
                    }
                }
            }
            for (int i = 0; i < 6; i++)
            {
                if (exits[i])
                {
                    if (game.Cells[nearby[i].X,nearby[i].Y] != null)
                    {
                        direction = (i + Game.ReverseDir) % 6;
                        Cell c = game.Cells[nearby[i].X, nearby[i].Y];
                        if (newState[i] == this.whoAmI 
                            && (c.Exits[direction] == Cell.WhoseIsType.Null)
                            && (c.WhoseIs == Cell.WhoseIsType.Player1
                            || c.WhoseIs == Cell.WhoseIsType.Player2
                            || c.WhoseIs == Cell.WhoseIsType.Player3)
                            && (c.WhoseIs != this.whoAmI))
                        {
                            act.RivalExitsCount++;
                        }
                        if ((newState[i] == Cell.WhoseIsType.NoOne)
                            && (c.Exits[direction] == Cell.WhoseIsType.NoOne))
                        {
                            act.ConnectedExitsCount++;
                        }
                    }
                    else
                    {
                        // A rotated side in this player's colour facing an empty slot opens a free
                        // exit only when freeExits at that index is zero.
                        if (newState[i] == this.whoAmI
                        && this.freeExits[i] == 0)
                        {
                            this.freeExits[i]++;
                            act.FreeExitsCount++;
                        }
                    }
                }
            }
            // Here ConnectedFromHisColor depends only on who owns the rotated cell, not on the new
            // orientation.
            if (cell.WhoseIs == this.whoAmI)
            {
                act.ConnectedFromHisColor = true;
            }
            return result;
        }
        /// <summary>
        /// Picks a move without rating it. On one of two random outcomes it rotates a random
        /// rotatable cell by 1..5 left steps. Otherwise, or when no cell is rotatable, it places
        /// NextCell at a random accessible position.
        /// </summary>
        private void MakeTrivialMove()
        {
            int index;
            int type = Cell.Rand.Next(2);
            if (type == 0 && rotatableCells.Count > 0)
            {
                index = Cell.Rand.Next(rotatableCells.Count);
                game.RemoteRotate(rotatableCells[index],
                    Cell.Rand.Next(1, 6));
            }
            else
            {
                index = Cell.Rand.Next(game.AccessibleCells.Count);
                game.RemoteAddCell(game.AccessibleCells[index]);
            }
        }
        #endregion
        #region Utilities
        /// <summary>
        /// One candidate move and its score: RotateLeft 0 means placing NextCell at CellIndex, and
        /// 1..5 means rotating the cell there by that many left steps. As a struct it is copied on
        /// assignment, which is why the rating methods either return it or take it by ref.
        /// </summary>
        private struct Action : IComparable<Action>
        {
            public Point CellIndex;
            public int RotateLeft;
            public int ObtainedLength;
            public bool ConnectedFromHisColor;
            public int FreeExitsCount;
            public int RivalExitsCount;
            public int ConnectedExitsCount;
            public bool KilledOther;
            public bool RotatingHisColor;

            public override string ToString()
            {
                return "[" + this.CellIndex.X + ", " + this.CellIndex.Y + "] " +
                    this.ObtainedLength + " " + 
                    (ConnectedFromHisColor == true ? "X":" ") + "    " +
                    "Free: " + this.FreeExitsCount + "    " +
                    "Rival: " + this.RivalExitsCount + "    " + 
                    "Rotate: " + this.RotateLeft + " " +
                    (this. RotatingHisColor == true ? "X": " ") + "    " +
                    "Connected: " + this.ConnectedExitsCount;
            }

            /// <summary>
            /// Returns -1 when this action ranks higher, checking keys in turn: larger
            /// ObtainedLength, ConnectedFromHisColor set, larger FreeExitsCount, smaller
            /// RivalExitsCount, rotation before placement, larger ConnectedExitsCount. Each key is
            /// consulted only when all earlier ones tie. A result of 0 is a full tie, which
            /// MakeMove treats as equally good.
            /// </summary>
            public int CompareTo(Action other)
            {
                if (this.ObtainedLength < other.ObtainedLength)
                    return 1;
                else if (this.ObtainedLength > other.ObtainedLength)
                    return -1;

                if (!this.ConnectedFromHisColor && other.ConnectedFromHisColor)
                    return 1;
                else if (this.ConnectedFromHisColor && !other.ConnectedFromHisColor)
                    return -1;

                if (this.FreeExitsCount < other.FreeExitsCount)
                    return 1;
                else if (this.FreeExitsCount > other.FreeExitsCount)
                    return -1;

                if (this.RivalExitsCount > other.RivalExitsCount)
                    return 1;
                else if (this.RivalExitsCount < other.RivalExitsCount)
                    return -1;

                if (this.RotateLeft == 0 && other.RotateLeft != 0)
                    return 1;
                else if (this.RotateLeft != 0 && other.RotateLeft == 0)
                    return -1;

                if (this.ConnectedExitsCount < other.ConnectedExitsCount)
                    return 1;
                else if (this.ConnectedExitsCount > other.ConnectedExitsCount)
                    return -1;

                return 0;
            }
        }

        /// <summary>
        /// One history entry for IsCycling; two entries match when X, Y and Rotate are all equal,
        /// with Rotate 0 marking a placement.
        /// </summary>
        private struct AIOperation
        {
            public int X;
            public int Y;
            public int Rotate;

            public AIOperation(int x, int y, int r)
            {
                this.X = x;
                this.Y = y;
                this.Rotate = r;
            }

            public override string ToString()
            {
                return "[" + this.X + ", " + this.Y + "] " +
                    "rotate: " + this.Rotate;
            }
        }
        #endregion
    }
}
