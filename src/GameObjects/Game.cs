using System;
using System.Collections.Generic;
using System.Drawing;
using HexaLines.GameObjects.Cells;
using HexaLines.Sounds;

namespace HexaLines.GameObjects
{
    public class Game
    {
        #region model
        /// <summary>
        /// Geometry for the current cell radius at angle 0, used to map between screen points and
        /// cell indexes and to lay out each cell's lines.
        /// </summary>
        public CellProps CProps = new CellProps();
        /// <summary>
        /// Geometry for the cell being dragged or animated; it is reset to angle 0 when a rotation
        /// starts and only affects how CellToRotate is drawn until EndRotate.
        /// </summary>
        public CellProps RotateCProps = new CellProps();
        /// <summary>
        /// Indexed [x, y] from 0 to LevelCells * 2; null means an empty site. Corner entries
        /// outside the hexagon are never filled, because ReturnNearbyCells never offers them as
        /// AccessibleCells.
        /// </summary>
        public Cell[,] Cells;
        /// <summary>
        /// Tile held by the player on the move. A placement replaces it in NextPlayer, but a
        /// rotation leaves it in hand and only reassigns its owner to the next player.
        /// </summary>
        public Cell NextCell;
        /// <summary>
        /// Cell chosen for rotation by ClickOnPoint or RemoteRotate; EndRotate and the rotate
        /// timers act on it.
        /// </summary>
        public Cell CellToRotate;
        /// <summary>
        /// Indexes of placed cells inside the current view, always excluding the centre cell.
        /// </summary>
        public List<Point> VisibleCells = new List<Point>();
        /// <summary>
        /// Board radius in cells: the array side is LevelCells * 2 + 1, and the per-level arrays in
        /// settings are indexed by LevelCells - 2.
        /// </summary>
        public int LevelCells = 3;
        /// <summary>
        /// True while a rotation is in progress, from the click or the remote request until
        /// EndRotate is reached.
        /// </summary>
        public bool RotateTime;
        /// <summary>
        /// Per-player arrays here are indexed by (int)Cell.WhoseIsType for Player1..Player3, that
        /// is 0..2.
        /// </summary>
        public bool[] PlayerIsAlive = new bool[3];
        /// <summary>
        /// Last cell each player placed or rotated, with (-1, -1) until they act.
        /// RecalculateThisColor uses it to decide which new cell's owner gets set.
        /// </summary>
        public Point[] PlayerLastCellIndex = new Point[] { new Point(), new Point(), new Point() };
        public string[] PlayerName = new string[3];
        public int[] PlayerPoints = new int[3];
        /// <summary>
        /// Seat whose turn it is; NextPlayer advances it and UndoMove steps it back.
        /// </summary>
        public Cell.WhoseIsType OnTheMove;
        /// <summary>
        /// Empty sites next to at least one placed cell; only these accept a new tile, and the game
        /// ends as soon as the list becomes empty.
        /// </summary>
        public List<Point> AccessibleCells = new List<Point>();
        /// <summary>
        /// Every placed cell except the centre, in placement order; EndOfGame scans it.
        /// </summary>
        public List<Point> CellsOnPlan = new List<Point>();
        /// <summary>
        /// Target angle in radians of a remote rotation animation; its sign chooses the turning
        /// direction.
        /// </summary>
        public double RemoteRotateAngle;
        /// <summary>
        /// Angle still to be turned in the remote animation; timerRotate_Tick moves it by π/15 per
        /// tick.
        /// </summary>
        public double RemoteRotateCountdown;
        /// <summary>
        /// Screen offset of the board centre; it is subtracted from every mouse point before any
        /// cell geometry is computed.
        /// </summary>
        public Point GamePlanShift = new Point();
        /// <summary>
        /// ClickOnPoint only starts a rotation while this is RotateCell.
        /// </summary>
        public OperationModes OperationMode = OperationModes.RotateCell;
        public bool DragDropTime;
        public PlayerTypes[] PlayerType = new PlayerTypes[3];
        public AI[] ComputerAI = new AI[3];
        public int Seed;
        /// <summary>
        /// Added to a side index (mod 6) it gives the side of the neighbour that faces it.
        /// </summary>
        public const int ReverseDir = 3;

        private ReDrawGameHandler reDrawGame;

        public List<AnimationState> AnimRemovedCells = new List<AnimationState>();
        public List<AnimationState> AnimCollisions = new List<AnimationState>();
        /// <summary>
        /// Round counter: it increases when the turn wraps from Player3 back to Player1, drops once
        /// per UndoMove, and is recorded in killRivalInMove.
        /// </summary>
        public int ActualMoveIndex = 1;
        /// <summary>
        /// Set by EndOfGame from the winner's index, where index 3 marks a tie for the top score.
        /// </summary>
        public Cell.WhoseIsType WhoWon = Cell.WhoseIsType.NoOne;

        /// <summary>
        /// Last view rectangle, kept so ChangeWhatCellsAreVisible(bool) can redo the visibility
        /// pass without a new rectangle.
        /// </summary>
        private Rectangle viewRectangle = new Rectangle();

        /// <summary>
        /// Angle in radians from the rotated cell's centre to the point where the drag began, so
        /// later angles are measured relative to the grab point.
        /// </summary>
        private double startAngle = 0;

        /// <summary>
        /// Counts down from 2 while the opening moves of Player2 and Player3 are still ahead.
        /// NextPlayer reads it to turn a freshly generated tile toward the centre exit of the
        /// coming player: side 5 for Player2 and side 1 for Player3.
        /// </summary>
        private int firstMove = 2;

        /// <summary>
        /// Delays a remote or computer placement by 600 to 999 ms.
        /// </summary>
        public System.Windows.Forms.Timer TimerAddCell = new System.Windows.Forms.Timer();
        /// <summary>
        /// Pause before a remote rotation's animation starts.
        /// </summary>
        public System.Windows.Forms.Timer TimerBeforeRotate = new System.Windows.Forms.Timer();
        /// <summary>
        /// Steps the remote rotation animation every 50 ms.
        /// </summary>
        public System.Windows.Forms.Timer TimerRotate = new System.Windows.Forms.Timer();
        /// <summary>
        /// Counts down the removed-cell and collision animations every 100 ms; it turns itself off
        /// when both lists are empty.
        /// </summary>
        public System.Windows.Forms.Timer TimerAnimation = new System.Windows.Forms.Timer();
        /// <summary>
        /// Drives the blinking hint that shows where the first human player should place a tile.
        /// </summary>
        public System.Windows.Forms.Timer TimerFirstCell = new System.Windows.Forms.Timer();
        /// <summary>
        /// Hint animation at the site next to the human player's centre exit; its State cycles from
        /// 23 down to 6.
        /// </summary>
        public AnimationState AnimFirstCell;
        /// <summary>
        /// Keeps StartFirstCellAnim from running or registering its tick handler more than once.
        /// </summary>
        private bool wasFirstCellAnim = false;

        /// <summary>
        /// Blinks the menu arrow through settings.DisplayMenuArrow every 500 ms until the first
        /// real placement turns it off.
        /// </summary>
        public System.Windows.Forms.Timer TimerMenuArrow = new System.Windows.Forms.Timer();

        #endregion

        #region internal

        /// <summary>
        /// Pending remote placement or rotation, held until the timer fires.
        /// </summary>
        private Point remoteCellIndex = new Point();
        private int remoteRotateLeft;

        /// <summary>
        /// Each flag records at PauseGame that a timer was running, so ResumeGame restarts only
        /// those timers.
        /// </summary>
        private bool resumeTimerR;
        private bool resumeTimerBR;
        private bool resumeTimerA;
        private bool resumeTimerAnim;
        private bool resumeTimerFC;
        private bool resumeTimerMenu;

        private GameStatus gameStatus;
        private GameSettings.Settings settings;
        private SoundProvider soundProvider;

        /// <summary>
        /// Operations of the last human move and of the non-human moves after it. Each human move
        /// clears it, and computer or remote moves only append while it is non-empty.
        /// </summary>
        private List<Operation> history = new List<Operation>();
        /// <summary>
        /// Snapshots taken at the start of the last human move, restored by UndoMove.
        /// </summary>
        private bool[] historyAlivePlayer = new bool[3];
        private Point[] historyLastCellIndex = new Point[] { new Point(), new Point(), new Point() };
        /// <summary>
        /// True only inside UndoMove. It stops history writes, owner resets and game plan
        /// recalculation in AddCellToIndex, and the recalculation and turn change in EndRotate.
        /// </summary>
        private bool lockedHistory = false;

        /// <summary>
        /// Tile generator values of the non-human placements recorded since the last human move.
        /// </summary>
        private List<Operation> historyLastNextCells = new List<Operation>(2);
        /// <summary>
        /// Queue of tiles to deal again after an undo, so replayed non-human turns get the same
        /// tiles; NextPlayer consumes it from the front.
        /// </summary>
        private List<Operation> lastNextCells = new List<Operation>(2);

        /// <summary>
        /// Per player, the cells removed over consecutive human moves; it is reset when a human
        /// move removes nothing.
        /// </summary>
        private int[] subseqRemoved = new int[3];
        /// <summary>
        /// Best run of subseqRemoved reached by any human player, read by EndOfGame for
        /// achievements.
        /// </summary>
        private int maxSubseqRemoved;
        /// <summary>
        /// Most cells removed by a single human move.
        /// </summary>
        private int maxAllAtOnceRemoved;
        /// <summary>
        /// Kill bookkeeping per seat, all credited to whoever was on the move when a rival's centre
        /// exit was reached.
        /// </summary>
        private bool[] killRival = new bool[3];
        /// <summary>
        /// Last rival killed by each seat; a kill of a different rival sets kill2Rivals.
        /// </summary>
        private Cell.WhoseIsType[] whomKilled = new Cell.WhoseIsType[3];
        private bool[] kill2Rivals = new bool[3];
        /// <summary>
        /// Round number (ActualMoveIndex) of each seat's first kill; zero means no kill yet.
        /// </summary>
        private int[] killRivalInMove = new int[3];
        private int[] historySubseqRemoved = new int[3];
        private int historyMaxSubseqRemoved;
        private int historyMaxAllAtOnceRemoved;
        #endregion

        #region overall

        /// <summary>
        /// Returns CellAdded if a cell was placed, CellCanRotate if a cell was selected for rotation, otherwise NoCell.
        /// </summary>
        public ClickedType ClickOnPoint(Point point)
        {
            // Computer and remote seats never act through clicks.
            if (PlayerType[(int)OnTheMove] != PlayerTypes.Player)
                return ClickedType.NoCell;

            // did he make (clicked) the shift
            Point cellIndex;
            // AddCell reports the clicked index even when it refuses the placement, so the same
            // index is reused below to pick a cell to rotate.
            ClickedType ct = AddCell(point, this.NextCell, out cellIndex);

            if (ct == ClickedType.CellAdded)
            {
                // The changed index is not read by NextPlayer. PlayerLastCellIndex was already set
                // by AddCellToIndex.
                NextPlayer(ClickedType.CellAdded, cellIndex);
                this.TimerFirstCell.Enabled = false;
                return ClickedType.CellAdded;
            }
            // or he selected the cell for rotate

            if (ct == ClickedType.NoCell && OperationMode == OperationModes.RotateCell &&
                 cellIndex.X >= 0 && cellIndex.Y >= 0 && cellIndex.X <= LevelCells * 2 && cellIndex.Y <= LevelCells * 2 &&
                 this.Cells[cellIndex.X, cellIndex.Y] != null && (this.Cells[cellIndex.X, cellIndex.Y].WhoseIs == Cell.WhoseIsType.NoOne || this.Cells[cellIndex.X, cellIndex.Y].WhoseIs == OnTheMove))
            {
                // Reached only for an existing cell that is unowned or owned by the mover. Clicks
                // beyond the board bounds, or with a placement already done, return NoCell.
                CellToRotate = this.Cells[cellIndex.X, cellIndex.Y];

                // mark all output exits
                for (int i = 0; i < 6; i++)
                {
                    // Sides with no line stay Null; every other side loses its traffic owner, so
                    // the cell is drawn without traffic while it is dragged.
                    if (CellToRotate.Exits[i] != Cell.WhoseIsType.Null)
                    {
                        CellToRotate.Exits[i] = Cell.WhoseIsType.NoOne;
                    }
                }

                // Screen Y grows downward, so it is flipped to make Atan2 measure
                // counterclockwise. A point straight right of the cell gives 0, and a point
                // straight above gives π/2.
                int y = CellToRotate.Position.Y - (point.Y - GamePlanShift.Y);
                int x = point.X - GamePlanShift.X - CellToRotate.Position.X;
                startAngle = Math.Atan2(y, x);
                RotateTime = true;

                // The drag starts drawn at angle 0 and follows the pointer through
                // RotateCellToDirection.
                RotateCProps.Change(CProps.Radius, 0);

                return ClickedType.CellCanRotate;
            }

            return ClickedType.NoCell;
        }

        /// <summary>
        /// Returns cellIndex for node (0 .. LevelCells * 2).
        /// </summary>
        public Point ReturnCellIndex(Point relativePoint)
        {
            // Coordinates become relative to the centre cell's position.
            relativePoint.X -= GamePlanShift.X;
            relativePoint.Y -= GamePlanShift.Y;
            
            Point cell = new Point();

            // Rows are Radius + TopHeight apart, and the Radius / 2 offset puts row boundaries
            // halfway along a cell's vertical sides. With Radius 20 and TopHeight 10, y = 0 gives
            // 10 / 30 = 0, so the result is row LevelCells.
            cell.Y = (relativePoint.Y + CProps.Radius / 2) / (CProps.Radius + CProps.TopHeight) + LevelCells;

            // Integer division truncates toward zero, so negative values need one row less. y =
            // -25 gives -15 / 30 = 0, and this step turns it into row LevelCells - 1.
            if (relativePoint.Y + CProps.Radius / 2 < 0)
                cell.Y -= 1;

            if (Math.Abs(cell.Y - LevelCells) % 2 == 0)
            {
                // tell difference for negative celly, (first line, where are half cells)
                cell.X = (relativePoint.X + CProps.CellWidth / 2) / CProps.CellWidth + LevelCells;

                // Same truncation correction as for rows.
                if (relativePoint.X + CProps.CellWidth / 2 < 0)
                    cell.X -= 1;
            }
            else
            {
                // Rows at odd distance from the centre row are shifted right by half a width, so
                // their cells span whole CellWidth intervals starting at the centre line.
                cell.X = relativePoint.X / CProps.CellWidth + LevelCells;

                if (relativePoint.X < 0)
                    cell.X -= 1;
            }

			#region aproximization
			// Aproximization for undefined areas:
            if ((Math.Abs(relativePoint.Y) + CProps.Radius / 2) % (CProps.Radius + CProps.TopHeight) > CProps.Radius)
            {
                // Points past Radius within a row pitch lie in the zig-zag band between two rows.
                // There the slanted lower edges of the candidate cell decide whether the point
                // belongs to the row below.
                int cellPosX;
                int cellPosY;
                int allCellHeight = CProps.Radius + 2 * CProps.TopHeight;

                if (Math.Abs(cell.Y - LevelCells) % 2 == 0)
                    cellPosX = (cell.X - LevelCells) * CProps.CellWidth - CProps.CellWidth / 2;
                else
                    cellPosX = (cell.X - LevelCells) * CProps.CellWidth;

                // Left edge (cellPosX) and the lower end of the vertical sides (cellPosY) of the
                // candidate cell.
                cellPosY = (cell.Y - LevelCells) * (allCellHeight - CProps.TopHeight) + CProps.Radius / 2;

                // distance from cell structure lines:
                int distanceX = relativePoint.X - cellPosX;
                int distanceY = relativePoint.Y - cellPosY;

                // In the left half the edge runs from the lower-left corner down to the bottom
                // tip. Points below that line belong to the lower-left neighbour, which is [X-1,
                // Y+1] in aligned rows and [X, Y+1] in shifted rows, matching ReturnNearbyCells.
                if (distanceX <= CProps.CellWidth / 2)
                {
                    if (distanceX < (CProps.CellWidth / 2) * distanceY / CProps.TopHeight)
                    {
                        if (Math.Abs(cell.Y - LevelCells) % 2 == 0)
                            cell.X = cell.X - 1;

                        cell.Y = cell.Y + 1;
                    }
                }
                else
                {
                    // The right half is mirrored, measured from the right edge. The lower-right
                    // neighbour is [X, Y+1] in aligned rows and [X+1, Y+1] in shifted rows.
                    distanceX = CProps.CellWidth - distanceX;

                    if (distanceX < (CProps.CellWidth / 2) * distanceY / CProps.TopHeight)
                    {
                        if (Math.Abs(cell.Y - LevelCells) % 2 != 0)
                            cell.X = cell.X + 1;

                        cell.Y = cell.Y + 1;
                    }
                }
            }
			#endregion

            return cell;
        }

        #region Event implementation

        /// <summary>
        /// Handlers are kept in reDrawGame, which timer ticks and state changes invoke to ask the
        /// view to repaint.
        /// </summary>
        public event ReDrawGameHandler ReDrawGame
        {
            add { reDrawGame += value; }
            remove { reDrawGame -= value; }
        }

        #endregion

        /// <summary>
        /// Constructor for new game.
        /// </summary>
        public Game(int level, int cellRadius, GameStatus gStatus, GameSettings.Settings sett, SoundProvider soundProv)
        {
            LevelCells = level;
            this.gameStatus = gStatus;
            this.settings = sett;
            this.soundProvider = soundProv;

            // Builds the cell geometry for the given radius with no rotation.
            CProps.Change(cellRadius, 0);

            // Square array of side 2 * level + 1. Corners outside the hexagon stay null.
            this.Cells = new Cell[level * 2 + 1, level * 2 + 1];
            this.OnTheMove = Cell.WhoseIsType.Player1;

            // set the PlayerLastCellIndex to invalid value
            for (int i = 0; i < 3; i++)
            {
                // (-1, -1) marks a player who has not placed or rotated yet.
                PlayerLastCellIndex[i].X = -1;
                PlayerLastCellIndex[i].Y = -1;
                this.PlayerIsAlive[i] = true;
            }
            
            // create random cell for first player
            this.NextCell = new Cell();
            int counter;
            do
            {
                // Regenerates until the line entering from side 3 reaches at least two entries of
                // CanGOFromTO. Side 3 is the side facing Player1's centre exit on side 0.
                this.NextCell.GenerateLines();
                this.NextCell.RotateToSide(3);
                
                counter = 0;
                for (int k = 0; k < 6; k++)
                {
                    if (this.NextCell.CanGOFromTO[3, k])
                        counter++;
                }
            } while (counter < 2);
            // The first tile belongs to Player1, who always starts.
            this.NextCell.WhoseIs = Cell.WhoseIsType.Player1;

            // add first AccesibleCell - plan center accesible point for first cell
            AccessibleCells.Add(new Point(LevelCells, LevelCells));

            // The centre cell goes through the normal AddCell path with point (0, 0). With
            // GamePlanShift still zero, that point maps to index [LevelCells, LevelCells], the
            // only accessible site. The sound, last-changed mark and VisibleCells steps skip the
            // centre.
            Cell firstCell = new Cell();
            firstCell.GenerateFirstCell();

            // Add the first cell to the middle of the board
            AddCell(new Point(0, 0), firstCell);

            // Windows Forms timer intervals in milliseconds; the add-cell and before-rotate delays
            // are replaced by random values on each remote request.
            TimerAddCell.Interval = 800;
            TimerBeforeRotate.Interval = 300;
            TimerRotate.Interval = 50;
            TimerAnimation.Interval = 100;
            TimerAnimation.Enabled = false;

            TimerMenuArrow.Interval = 500;
            // Enabled only after the centre placement above, because AddCellToIndex switches this
            // timer off.
            TimerMenuArrow.Enabled = true;
            TimerMenuArrow.Tick += new EventHandler(this.TimerMenuArrow_Tick);

            TimerAddCell.Tick += new EventHandler(this.timerAddCell_Tick);
            TimerBeforeRotate.Tick += new EventHandler(this.timerBeforeRotate_Tick);
            TimerRotate.Tick += new EventHandler(this.timerRotate_Tick);
            TimerAnimation.Tick += new EventHandler(this.timerAnimation_Tick);

            // The game is active from construction, so NextPlayer and UndoMove work before
            // StartGame as well.
            this.gameStatus.Status = GameStatus.StatusType.Active;
        }

        /// <summary>
        /// To start game you have to call this, when all player types are set.
        /// </summary>
        public void StartGame()
        {
            // The constructor's centre placement went through the human history branch and set
            // CanUndoMove, so it is cleared again here.
            settings.PlayingGameNow = true;
            settings.CanUndoMove = false;
            gameStatus.Status = GameStatus.StatusType.Active;

            for (int i = 0; i < 3; i++)
            {
                // Seats switched off are dead from the start, and their centre exit becomes Null
                // so no traffic ever leaves it.
                if (PlayerType[i] == PlayerTypes.Off)
                {
                    // set player as dead
                    this.PlayerIsAlive[i] = false;
                    this.PlayerPoints[i] = 0;
                    EmptyThisColor((Cell.WhoseIsType)i);

                    // close exit in plan
                    this.Cells[LevelCells, LevelCells].Exits[i * 2] = Cell.WhoseIsType.Null;
                }
            }

            // If Player1 is off, the turn passes without dealing a new tile. The held tile is
            // turned to side 5 to face Player2's centre exit, or to side 1 for Player3 if Player2
            // is off too. Each skip uses up one firstMove step.
            if (PlayerIsAlive[0] == false)
            {
                NextPlayer(ClickedType.NoCell, new Point(3, 3));
                this.NextCell.RotateToSide(5);
                firstMove--;

                if (PlayerIsAlive[1] == false)
                {
                    NextPlayer(ClickedType.NoCell, new Point(3, 3));
                    this.NextCell.RotateToSide(1);
                    firstMove--;
                }
            }

            // A computer first mover starts playing immediately.
            if (PlayerType[(int)OnTheMove] == PlayerTypes.Computer)
            {
                ComputerAI[(int)OnTheMove].MakeMove();
            }

            // Starts the hint only if NextPlayer has not already started it.
            if (!wasFirstCellAnim)
                StartFirstCellAnim();
        }

        private void StartFirstCellAnim()
        {
            if (PlayerType[(int)OnTheMove] == PlayerTypes.Player)
            {
                bool[] isNearby = new bool[6];
                Point[] nearby = ReturnNearbyCells(new Point(LevelCells, LevelCells), isNearby);
                // The hint sits on the neighbour at side OnTheMove * 2 of the centre, which is
                // where that player's centre exit points.
                AnimFirstCell = new AnimationState(ReturnPositionFromIndex(nearby[(int)OnTheMove * 2]), 12);

                TimerFirstCell.Interval = 100;
                // Registered here, and never more than once, because wasFirstCellAnim blocks later
                // calls.
                TimerFirstCell.Tick += new EventHandler(this.timerFirstCell_Tick);
                TimerFirstCell.Enabled = true;
                wasFirstCellAnim = true;
            }
        }
        #endregion

        #region cell making
        /// <summary>
        /// Adds the cell at RelativePoint coordinates, if it is posible (neamer than 2 from other cells) and returns CellAdded, or returns NoCell if cell wasnt added.
        /// Also returns cellIndex coordinates.
        /// </summary>
        private ClickedType AddCell(Point relativePoint, Cell cell, out Point cellIndex)
        {
            // Out-of-board clicks still return their computed index through cellIndex.
            cellIndex = ReturnCellIndex(relativePoint);

            if (cellIndex.X < 0 || cellIndex.Y < 0 || cellIndex.X > this.LevelCells * 2 || cellIndex.Y > this.LevelCells * 2)
                return ClickedType.NoCell;

            // Only empty sites adjacent to a placed cell are accepted. This also keeps tiles off
            // occupied sites and corners.
            if (!AccessibleCells.Contains(cellIndex))
                return ClickedType.NoCell;

            AddCellToIndex(cellIndex, cell);
            return ClickedType.CellAdded;
        }

        /// <summary>
        /// Adds the cell at RelativePoint coordinates, if it is posible (neamer than 2 from other cells) and returns CellAdded, or returns NoCell if cell wasnt added.
        /// </summary>
        private ClickedType AddCell(Point relativePoint, Cell cell)
        {
            // The index is discarded; the constructor uses this overload for the centre cell.
            Point cellIndex;
            return AddCell(relativePoint, cell, out cellIndex);
        }

        /// <summary>
        /// Adds the cell [that index: 0 .. LevelCells * 2], if it is posible (neamer than 2 from other cells).
        /// </summary>
        public void AddCellToIndex(Point cellIndex, Cell cell)
        {
            // play add cell sound
            if (cellIndex.X != LevelCells || cellIndex.Y != LevelCells)
            {
                // No sound is played for the centre cell placed by the constructor.
                if (PlayerType[(int)OnTheMove] == PlayerTypes.Player)
                    soundProvider.PlaySound(SoundProvider.SoundType.AddedCellPlayer);
                else
                    soundProvider.PlaySound(SoundProvider.SoundType.AddedCellAI);
            }

            // Any placement stops the blinking menu arrow.
            this.TimerMenuArrow.Enabled = false;

            // remove accesible point
            AccessibleCells.Remove(cellIndex);

            // get near cells
            bool[] isNearbyCell = new bool[6];
            // Entries whose flag is false hold default points and must be ignored.
            Point[] nearbyCells = ReturnNearbyCells(cellIndex, isNearbyCell);

            // add accesible points to plan
            for (int i = 0; i < 6; i++)
            {
                // Each empty on-board neighbour becomes placeable, at most once.
                if (isNearbyCell[i] && this.Cells[nearbyCells[i].X, nearbyCells[i].Y] == null && !AccessibleCells.Contains(nearbyCells[i]))
                {
                    AccessibleCells.Add(nearbyCells[i]);
                }
            }

            // set cell position
            cell.Position = ReturnPositionFromIndex(cellIndex);
            cell.GameIndex = cellIndex;

            // save to history
            if (!this.lockedHistory)
            {
                // A human move starts a fresh one-step history and snapshots the counters that
                // UndoMove restores. The record keeps the tile in hand with HasNextCell, so undo
                // can hand it back.
                if (PlayerType[(int)OnTheMove] == PlayerTypes.Player)
                {
                    history.Clear();
                    this.historyLastNextCells.Clear();
                    this.settings.CanUndoMove = true;
                    for (int i = 0; i < 3; i++)
                    {
                        historyAlivePlayer[i] = PlayerIsAlive[i];
                        this.historyLastCellIndex[i] = PlayerLastCellIndex[i];

                        this.historySubseqRemoved[i] = subseqRemoved[i];
                    }
                    this.historyMaxAllAtOnceRemoved = this.maxAllAtOnceRemoved;
                    this.historyMaxSubseqRemoved = this.maxSubseqRemoved;

                    // Owner is stored but reset just below for non-centre cells; only tile data
                    // and position matter when undoing a placement.
                    history.Add(new Operation(cellIndex.X, cellIndex.Y, 0, this.NextCell.GeneratorNumber, this.NextCell.GeneratorRotate, cell.WhoseIs, true, false));
                }
                else if (PlayerType[(int)OnTheMove] == PlayerTypes.Computer || PlayerType[(int)OnTheMove] == PlayerTypes.RemotePlayer)
                {
                    // if history is empty (not initialized), this is here because computer is first player
                    if (history.Count > 0)
                    {
                        // Non-human placements are recorded only after a human move has opened the
                        // history. The placed tile's generator values go to historyLastNextCells
                        // so an undo can deal it again.
                        history.Add(new Operation(cellIndex.X, cellIndex.Y, 0, false));
                        this.historyLastNextCells.Add(new Operation(this.NextCell.GeneratorNumber, this.NextCell.GeneratorRotate));
                    }
                }
            }

            // set WhoseIs 
            if (!this.lockedHistory)
            {
                // New tiles start unowned, and ChangeCell gives them to the mover once its traffic
                // reaches them. During undo the owner stored in the operation is kept.
                if (cellIndex.X != LevelCells || cellIndex.Y != LevelCells)
                {
                    cell.WhoseIs = Cell.WhoseIsType.NoOne;
                }
            }

            // add the cell into plan
            this.Cells[cellIndex.X, cellIndex.Y] = cell;
            // The centre cell is kept out of CellsOnPlan and VisibleCells so it is never treated
            // as an ordinary tile.
            if (cellIndex.X != LevelCells || cellIndex.Y != LevelCells)
                CellsOnPlan.Add(cellIndex);

            // set LastChanged
            if (cellIndex.X != LevelCells || cellIndex.Y != LevelCells)
                MarkCellAsLastChanged(cellIndex);

            // set next cell
            int neighbourIndex;
            // Links both directions through opposite sides. A neighbour on side 2 (R) sees the new
            // cell on its side (2 + 3) % 6 = 5 (L).
            for (int i = 0; i < 6; i++)
            {
                if (isNearbyCell[i] && this.Cells[nearbyCells[i].X,nearbyCells[i].Y] != null)
                {
                    neighbourIndex = (i + ReverseDir) % 6; // rotate neighbourIndex to opposition
                    this.Cells[nearbyCells[i].X, nearbyCells[i].Y].NextCell[neighbourIndex] = this.Cells[cellIndex.X, cellIndex.Y];
                    this.Cells[cellIndex.X, cellIndex.Y].NextCell[i] = this.Cells[nearbyCells[i].X, nearbyCells[i].Y];
                }
            }

            // recalculate inner structure for fast future redrawing
            this.Cells[cellIndex.X, cellIndex.Y].RecalculateInnerLines(this.CProps);

            // recalculate game plan for all players
            if (!lockedHistory)
                RecalculateGamePlan(ClickedType.CellAdded);

            // add to visible cells
            if (!this.VisibleCells.Contains(cellIndex))
            {
                // Added even if off screen; the next ChangeWhatCellsAreVisible call rebuilds the
                // list by view.
                if (cellIndex.X != LevelCells || cellIndex.Y != LevelCells)
                    this.VisibleCells.Add(cellIndex);
            }

            // No empty site left next to any tile ends the game.
            if (AccessibleCells.Count == 0)
                this.EndOfGame();
        }

        /// <summary>
        /// This function should be used only for computing positions before the cell position is set (before added to cell into cell array).
        /// </summary>
        private Point ReturnPositionFromIndex(Point cIndex)
        {
            // Inverse of ReturnCellIndex, without GamePlanShift. With LevelCells 3, index [4, 2]
            // lies one odd row above centre, giving x = CellWidth * 1.5 and y = -(Radius +
            // TopHeight).
            int x = (cIndex.X - LevelCells) * CProps.CellWidth;
            
            if (Math.Abs(cIndex.Y - LevelCells) % 2 != 0)
                x += CProps.CellWidth / 2;
            
            return new Point(x, (cIndex.Y - LevelCells) * (CProps.Radius + CProps.TopHeight));
        }
        #endregion

        /// <summary>
        /// Remote players call him to place cell into the plan (after small countdown timer).
        /// </summary>
        public void RemoteAddCell(Point cellIndex)
        {
            // Only one pending remote placement is held; a second call before the tick overwrites
            // it.
            this.remoteCellIndex = cellIndex;

            // Random.Next excludes the upper bound, so the delay is 600 to 999 ms.
            TimerAddCell.Interval = Cell.Rand.Next(600, 1000);
            TimerAddCell.Enabled = true;
            return;
        }

        private void timerAddCell_Tick(object sender, EventArgs e)
        {
            // Disabled first so the timer fires only once per request.
            TimerAddCell.Enabled = false;

            AddCellToIndex(this.remoteCellIndex, this.NextCell);
            // NextPlayer may start a computer seat's MakeMove, which can queue the next remote
            // move.
            NextPlayer(ClickedType.CellAdded, remoteCellIndex);
            
            if (this.reDrawGame != null)
                reDrawGame();
        }

        /// <summary>
        /// Removes a cell, and returns is the cell was removed.
        /// </summary>
        private bool RemoveCell(Point cellIndex)
        {
            // Out-of-range indexes and empty sites are ignored, returning false.
            if (cellIndex.X >= 0 && cellIndex.Y >= 0 && cellIndex.X <= LevelCells * 2 && cellIndex.Y <= LevelCells * 2 && this.Cells[cellIndex.X, cellIndex.Y] != null)
            {
                // play remove cell sound
                soundProvider.PlaySound(SoundProvider.SoundType.RemovedCell);

                // remove from history too
                if (!lockedHistory)
                {
                    // Removals are recorded only after a human move has opened the history. The
                    // cell's tile data and owner are stored with Remove set, so UndoMove can
                    // recreate it.
                    if (PlayerType[(int)OnTheMove] == PlayerTypes.Player || PlayerType[(int)OnTheMove] == PlayerTypes.Computer || PlayerType[(int)OnTheMove] == PlayerTypes.RemotePlayer)
                    {
                        if (history.Count > 0)
                        {
                            history.Add(new Operation(cellIndex.X, cellIndex.Y, 0, this.Cells[cellIndex.X, cellIndex.Y].GeneratorNumber, this.Cells[cellIndex.X, cellIndex.Y].GeneratorRotate, this.Cells[cellIndex.X, cellIndex.Y].WhoseIs, false, true));
                        }
                    }
                }

                // Make all cells witch are near get NextCells null
                bool[] isNearbyCell = new bool[6];
                // Only the neighbours' links back to this cell are cleared; the removed cell's own
                // NextCell array is left as it was.
                Point[] nearbyCells = ReturnNearbyCells(cellIndex, isNearbyCell);
                
                int neighbourIndex = 0;
                for (int i = 0; i < 6; i++)
                {
                    if (isNearbyCell[i] && this.Cells[nearbyCells[i].X, nearbyCells[i].Y] != null)
                    {
                        neighbourIndex = (i + ReverseDir) % 6; // rotate neighbourIndex to opposition
                        this.Cells[nearbyCells[i].X, nearbyCells[i].Y].NextCell[neighbourIndex] = null;
                    }
                }

                // remove the cell
                this.Cells[cellIndex.X, cellIndex.Y] = null;
                if (VisibleCells.Contains(cellIndex))
                    VisibleCells.Remove(cellIndex);
                CellsOnPlan.Remove(cellIndex);

                // recalc AccessibleCells
                AccessibleCells.Clear();
                // Rebuilt by a full scan, because a removal can strand sites that touched only the
                // removed cell, and the vacated site can itself become placeable.
                for (int y = 0; y <= LevelCells * 2; y++)
                {
                    for (int x = 0; x <= LevelCells * 2; x++)
                    {
                        if (this.Cells[x, y] != null)
                        {
                            isNearbyCell = new bool[6];
                            nearbyCells = ReturnNearbyCells(this.Cells[x, y].GameIndex, isNearbyCell);

                            for (int k = 0; k < 6; k++)
                            {
                                if (isNearbyCell[k] && this.Cells[nearbyCells[k].X, nearbyCells[k].Y] == null && !AccessibleCells.Contains(nearbyCells[k]))
                                {
                                    AccessibleCells.Add(nearbyCells[k]);
                                }
                            }
                        }
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns neighbourhood cells indexes. Input: cell index, Output: boolean isNearbyCell, indexes of nereby cells, even if Cell don't exist!
        /// </summary>
        public Point[] ReturnNearbyCells(Point cellIndex, bool[] isNearbyCell)
        {
            // Sides are numbered clockwise with Y pointing down: 0 LU, 1 RU, 2 R, 3 RD, 4 LD, 5 L.
            // isNearbyCell must hold at least six entries.
            Point[] nearbyCells = new Point[6];
            for (int i = 0; i < 6; i++)
                isNearbyCell[i] = false;

            // Rows at even distance from the centre row are aligned with it, so their upper and
            // lower neighbours sit at X-1 and X.
            if ((Math.Abs(cellIndex.Y - LevelCells) % 2 == 0))
            {
                if (cellIndex.X > 0)
                {
                    if (cellIndex.Y > 0)
                    {
                        // LU
                        nearbyCells[0].X = cellIndex.X - 1;
                        nearbyCells[0].Y = cellIndex.Y - 1;
                        isNearbyCell[0] = true;
                    }
                    // L
                    nearbyCells[5].X = cellIndex.X - 1;
                    nearbyCells[5].Y = cellIndex.Y;
                    isNearbyCell[5] = true;

                    if (cellIndex.Y < LevelCells * 2)
                    {
                        // LD
                        nearbyCells[4].X = cellIndex.X - 1;
                        nearbyCells[4].Y = cellIndex.Y + 1;
                        isNearbyCell[4] = true;
                    }
                }

                if (cellIndex.X < LevelCells * 2)
                {
                    if (cellIndex.Y > 0)
                    {
                        // RU
                        nearbyCells[1].X = cellIndex.X;
                        nearbyCells[1].Y = cellIndex.Y - 1;
                        isNearbyCell[1] = true;
                    }
                    // R
                    nearbyCells[2].X = cellIndex.X + 1;
                    nearbyCells[2].Y = cellIndex.Y;
                    isNearbyCell[2] = true;

                    if (cellIndex.Y < LevelCells * 2)
                    {
                        // RD
                        nearbyCells[3].X = cellIndex.X;
                        nearbyCells[3].Y = cellIndex.Y + 1;
                        isNearbyCell[3] = true;
                    }
                }
            }
            else // cell line don't have half
            {
                // Shifted rows have their upper and lower neighbours at X and X+1.
                if (cellIndex.X > 0)
                {
                    // L
                    nearbyCells[5].X = cellIndex.X - 1;
                    nearbyCells[5].Y = cellIndex.Y;
                    isNearbyCell[5] = true;
                }
                if (cellIndex.Y > 0)
                {
                    // LU
                    nearbyCells[0].X = cellIndex.X;
                    nearbyCells[0].Y = cellIndex.Y - 1;
                    isNearbyCell[0] = true;
                }
                if (cellIndex.Y < LevelCells * 2)
                {
                    // LD
                    nearbyCells[4].X = cellIndex.X;
                    nearbyCells[4].Y = cellIndex.Y + 1;
                    isNearbyCell[4] = true;
                }
                if (cellIndex.X < LevelCells * 2)
                {
                    if (cellIndex.Y > 0)
                    {
                        // RU
                        nearbyCells[1].X = cellIndex.X + 1;
                        nearbyCells[1].Y = cellIndex.Y - 1;
                        isNearbyCell[1] = true;
                    }
                    if (cellIndex.Y < LevelCells * 2)
                    {
                        // RD
                        nearbyCells[3].X = cellIndex.X + 1;
                        nearbyCells[3].Y = cellIndex.Y + 1;
                        isNearbyCell[3] = true;
                    }
                }
                // The last index of a shifted row lies outside the hexagon, so R needs X below
                // LevelCells * 2 - 1.
                if (cellIndex.X < LevelCells * 2 - 1)
                {
                    // R
                    nearbyCells[2].X = cellIndex.X + 1;
                    nearbyCells[2].Y = cellIndex.Y;
                    isNearbyCell[2] = true;
                }
            }

            #region remove corners (cell coordinates witch are out of plan)

            // A row d rows from the centre row keeps X from d / 2 to 2 * LevelCells - d / 2, with
            // one less at the right end when d is odd. With LevelCells 3, row 0 (d = 3) keeps X
            // 1..4, giving four cells, and the centre row keeps 0..6.
            for (int i = 0; i <= 5; i++)
            {
                if (isNearbyCell[i])
                {
                    int deltaX = Math.Abs(nearbyCells[i].Y - LevelCells) / 2;

                    if (nearbyCells[i].X < deltaX)
                        isNearbyCell[i] = false;

                    if (Math.Abs(nearbyCells[i].Y - LevelCells) % 2 != 0)
                        deltaX++;

                    if (nearbyCells[i].X > 2 * LevelCells - deltaX)
                        isNearbyCell[i] = false;
                }
            }
            #endregion

            // Positions are returned for every side, but only flagged ones are valid neighbours.
            return nearbyCells;
        }

        /// <summary>
        /// Called when CProps or GamePlanShift is changed.
        /// </summary>
        public void ChangeWhatCellsAreVisible(Rectangle viewRect, bool reDrawCells)
        {
            // reculc cell structure
            int posX;
            // After CProps changes, every cell's position and line layout is rebuilt using the
            // same formula as ReturnPositionFromIndex.
            if (reDrawCells)
            {
                for (int y = 0; y <= LevelCells * 2; y++)
                {
                    for (int x = 0; x <= LevelCells * 2; x++)
                    {
                        if (this.Cells[x, y] != null)
                        {
                            posX = (x - LevelCells) * CProps.CellWidth;
                            if (Math.Abs(y - LevelCells) % 2 != 0)
                                posX += CProps.CellWidth / 2;
                            this.Cells[x, y].Position = new Point(posX, (y - LevelCells) * (CProps.Radius + CProps.TopHeight));

                            this.Cells[x, y].RecalculateInnerLines(this.CProps);
                        }
                    }
                }
            }

            // Stored so the bool overload can rerun this pass after a board change.
            viewRectangle = viewRect;

            // insert visible ces coordinates
            VisibleCells.Clear();

            // Screen corners are converted to indexes and widened by one cell each way, so cells
            // partly inside the view are included. The result is then clamped to the array bounds.
            Point cellTopLeft = ReturnCellIndex(new Point(viewRect.X, viewRect.Y));
            cellTopLeft.X -= 1;
            cellTopLeft.Y -= 1;
            Point cellBottomRight = ReturnCellIndex(new Point(viewRect.X + viewRect.Width, viewRect.Y + viewRect.Height));
            cellBottomRight.X += 1;
            cellBottomRight.Y += 1;

            // be aware, that the point can be out of plan
            cellTopLeft.X = Math.Max(cellTopLeft.X, 0);
            cellTopLeft.Y = Math.Max(cellTopLeft.Y, 0);
            cellTopLeft.X = Math.Min(cellTopLeft.X, LevelCells * 2);
            cellTopLeft.Y = Math.Min(cellTopLeft.Y, LevelCells * 2);

            cellBottomRight.X = Math.Max(cellBottomRight.X, 0);
            cellBottomRight.Y = Math.Max(cellBottomRight.Y, 0);
            cellBottomRight.X = Math.Min(cellBottomRight.X, LevelCells * 2);
            cellBottomRight.Y = Math.Min(cellBottomRight.Y, LevelCells * 2);
            
            // add all cells withing this Rectangle
            for (int y = 0; y <= LevelCells * 2; y++)
            {
                for (int x = 0; x <= LevelCells * 2; x++)
                {
                    // The centre cell is never listed as visible.
                    if (x != LevelCells || y != LevelCells)
                        if (this.Cells[x, y] != null && x >= cellTopLeft.X && y >= cellTopLeft.Y && x <= cellBottomRight.X && y <= cellBottomRight.Y)
                            VisibleCells.Add(new Point(x, y));
                }
            }
        }

        /// <summary>
        /// Call up this function, when content of the screen is changed.
        /// </summary>
        public void ChangeWhatCellsAreVisible(bool reDrawCells)
        {
            // Reuses the last view rectangle; it is empty until the other overload has been
            // called.
            ChangeWhatCellsAreVisible(viewRectangle, reDrawCells);
        }

        /// <summary>
        /// Update game for next player.
        /// </summary>
        private void NextPlayer(ClickedType clickedType, Point changedCellIndex)
        {
            // test if exist alive player
            int alivePlayers = 0;
            // Counted before anything else, so a game left with one or no alive player ends on
            // this turn change.
            if (PlayerIsAlive[0])
                alivePlayers++;
            if (PlayerIsAlive[1])
                alivePlayers++;
            if (PlayerIsAlive[2])
                alivePlayers++;
            // EndOfGame runs only once, because it moves the status away from Active.
            if (alivePlayers <= 1 && gameStatus.Status == GameStatus.StatusType.Active)
                EndOfGame();

            // Also returns while paused, since PauseGame sets MainMenu.
            if (gameStatus.Status != GameStatus.StatusType.Active) // EndOfGame menu
                return;

            // next player on the move
            do
            {
                // Advances Player1 to Player2 to Player3 and back. The loop always finds an alive
                // seat, because at least two are alive when it is reached.
                if (OnTheMove == Cell.WhoseIsType.Player1)
                    OnTheMove = Cell.WhoseIsType.Player2;
                else if (OnTheMove == Cell.WhoseIsType.Player2)
                    OnTheMove = Cell.WhoseIsType.Player3;
                else if (OnTheMove == Cell.WhoseIsType.Player3)
                {
                    OnTheMove = Cell.WhoseIsType.Player1;
                    this.ActualMoveIndex++;
                }
            } while (!PlayerIsAlive[(int)OnTheMove]);

            // first Anim Cell
            if (!wasFirstCellAnim)
                StartFirstCellAnim();

            // make cell for NextPlayer
            // if first move done with something else than player1 make player with index 1 NextCell random
            if (clickedType == ClickedType.CellAdded)
            {
                // Only a placement deals a new tile; after a rotation the same tile stays in hand
                // for the next player.
                this.NextCell = new Cell();

                // generate random cell if there isnt cell for next move
                if (lastNextCells.Count == 0)
                {
                    // there isnt NextCell (first move with player other than player 1)
                    if (firstMove == 1)
                    {
                        // Same regeneration rule as in the constructor, facing side 1, which is
                        // Player3's centre exit on side 4.
                        int counter;
                        do
                        {
                            this.NextCell.GenerateLines();
                            this.NextCell.RotateToSide(1);
                            
                            counter = 0;
                            for (int k = 0; k < 6; k++)
                            {
                                if (this.NextCell.CanGOFromTO[1, k])
                                    counter++;
                            }
                        } while (counter < 2);
                        firstMove--;
                    }
                    else if (firstMove == 2)
                    {
                        // For Player2, facing side 5 toward its centre exit on side 2.
                        int counter;
                        do
                        {
                            NextCell.GenerateLines();
                            NextCell.RotateToSide(5);
                            
                            counter = 0;
                            for (int k = 0; k < 6; k++)
                            {
                                if (this.NextCell.CanGOFromTO[5, k])
                                    counter++;
                            }
                        } while (counter < 2);
                        firstMove--;
                    }
                    else
                        NextCell.GenerateLines();
                }
                else // NextCell is load from lastNextCell List
                {
                    // After an undo, recorded tiles are dealt again in order. Each call lowers
                    // firstMove by at most one, because the second check only fires if the first
                    // did not.
                    NextCell.GenerateLines(lastNextCells[0].GeneratorNumber, lastNextCells[0].GeneratorRotate);
                    lastNextCells.RemoveAt(0);

                    if (firstMove == 1)
                        firstMove--;
                    if (firstMove == 2)
                        firstMove--;
                }
            }

            // set who's cell
            NextCell.WhoseIs = OnTheMove;

            // Computer seats move at once. Remote seats wait for RemoteAddCell or RemoteRotate
            // from outside.
            if (PlayerType[(int)OnTheMove] == PlayerTypes.Computer)
            {
                ComputerAI[(int)OnTheMove].MakeMove();
            }
        }

        /// <summary>
        /// Runs when the last accessible site is filled or at most one player is alive. It picks
        /// the winner, updates the persisted statistics and achievements, then repaints and saves
        /// the settings.
        /// </summary>
        private void EndOfGame()
        {
            gameStatus.Status = GameStatus.StatusType.EndOfGameMenu;

            // Who won the game
            int winnerPlayerIndex = 0;
            int winnerPoints = 0;
            // Only alive players with positive points compete; index 0 stays if none qualifies. A
            // tie with the best so far gives index 3, but a later higher score replaces it. Points
            // 5, 5, 7 give 2, while 5, 7, 7 give 3.
            for (int i = 0; i < 3; i++)
            {
                if (PlayerIsAlive[i] && PlayerPoints[i] > 0)
                {
                    if (PlayerPoints[i] > winnerPoints)
                    {
                        winnerPlayerIndex = i;
                        winnerPoints = PlayerPoints[i];
                    }
                    else if (PlayerPoints[i] == winnerPoints)
                    {
                        winnerPlayerIndex = 3;
                    }
                }
            }
            // Index 3 is a tie, so the sound and the winner-based achievements below are skipped.
            this.WhoWon = (Cell.WhoseIsType)winnerPlayerIndex;

            // play sound
            if (winnerPlayerIndex <= 2)
            {
                if (PlayerType[winnerPlayerIndex] == PlayerTypes.Player)
                    this.soundProvider.PlaySound(SoundProvider.SoundType.EndGood);
                else
                    this.soundProvider.PlaySound(SoundProvider.SoundType.EndBad);
            }
            
            #region evaluate achievements
            // Keeps the best human score per level.
            for (int i = 0; i < 3; i++)
            {
                // me
                if (PlayerIsAlive[i] && PlayerType[i] == PlayerTypes.Player && PlayerPoints[i] > settings.MaxScore[LevelCells - 2])
                {
                    settings.MaxScore[LevelCells - 2] = PlayerPoints[i];
                }
            }
            // Sums alive human scores; a tied game counts as won for nobody.
            int allScoreCompute = 0;
            int theCountComputed = 0;
            for (int i = 0; i < 3; i++)
            {
                // my
                if (PlayerIsAlive[i] && PlayerType[i] == PlayerTypes.Player)
                {
                    allScoreCompute += PlayerPoints[i];
                    theCountComputed++;
                    if (i == winnerPlayerIndex)
                    {
                        settings.WonGames[LevelCells - 2]++;
                    }
                }
            }
            int finGames = settings.FinishedGames[LevelCells - 2];
            // Running average weighted by games finished: with 4 games averaging 50 and one human
            // scoring 100, (200 + 100) / 5 = 60.
            int newAvgScore = (int)((settings.AverageScore[LevelCells - 2] * finGames + allScoreCompute) / ((float)finGames + theCountComputed));
            // Stored only when at least one alive human scored into it.
            if (theCountComputed > 0)
                settings.AverageScore[LevelCells - 2] = newAvgScore;
            settings.FinishedGames[LevelCells - 2]++;
            settings.SumFinishedGames++;

            if (settings.MaxScore[LevelCells - 2] >= 100)
                settings.Achievements[0] = true;

            if (settings.MaxScore[LevelCells - 2] >= 200)
                settings.Achievements[1] = true;

            if (settings.MaxScore[LevelCells - 2] >= 450)
                settings.Achievements[2] = true;


            // play with black square
            bool blackSquare = true;
            // Set only if no side of any placed tile is left unowned (NoOne).
            for (int i = 0; i < CellsOnPlan.Count; i++)
            {
                for (int k = 0; k < this.Cells[CellsOnPlan[i].X, CellsOnPlan[i].Y].Exits.Length; k++)
                {
                    if (this.Cells[CellsOnPlan[i].X, CellsOnPlan[i].Y].Exits[k] == Cell.WhoseIsType.NoOne)
                    {
                        blackSquare = false;
                        break;
                    }
                }
            }
            if (blackSquare)
                settings.Achievements[3] = true;

            // SubseqRemoved
            if (maxSubseqRemoved >= 2)
                settings.Achievements[4] = true;
            if (maxSubseqRemoved >= 3)
                settings.Achievements[5] = true;
            if (maxSubseqRemoved >= 4)
                settings.Achievements[6] = true;
            if (maxSubseqRemoved >= 5)
                settings.Achievements[7] = true;

            // AllAtOnceRemoved
            if (maxAllAtOnceRemoved >= 2)
                settings.Achievements[8] = true;
            if (maxAllAtOnceRemoved >= 3)
                settings.Achievements[9] = true;

            // kill rivals
            for (int player = 0; player < 3; player++)
            {
                // Achievements for kills are earned by alive human seats; the round of the first
                // kill sets the stricter thresholds.
                if (PlayerIsAlive[player] && PlayerType[player] == PlayerTypes.Player && killRival[player])
                {
                    settings.Achievements[10] = true;

                    if (killRivalInMove[player] <= 7)
                        settings.Achievements[12] = true;
                    if (killRivalInMove[player] <= 5)
                        settings.Achievements[13] = true;
                    if (killRivalInMove[player] <= 3)
                        settings.Achievements[14] = true;
                }
            }

            // kill 2 rivals (not together)
            if (winnerPlayerIndex <= 2 && PlayerType[winnerPlayerIndex] == PlayerTypes.Player)
            {
                if (kill2Rivals[winnerPlayerIndex])
                    settings.Achievements[11] = true;
            }


            // time related achievements

            // number of game in one day
            DateTime dt = DateTime.Now, lastDtGamePlayed = new DateTime(dt.Year, DateTime.Now.Month, DateTime.Now.Day);
            // Only calendar dates are compared. A difference of 0 days counts another game today,
            // and 1 or more starts a new count.
            DateTime lastPlayedTime = new DateTime(settings.LastPlayedTime.Year, settings.LastPlayedTime.Month, settings.LastPlayedTime.Day);
            TimeSpan timeDiff = lastDtGamePlayed - lastPlayedTime;

            // A negative difference, from a clock set back, leaves both counters unchanged.
            if (timeDiff.Days == 0) // already played today
                settings.TodayPlayed++;
            else
                if (timeDiff.Days >= 1) // first game today
                    settings.TodayPlayed = 1;

            if (settings.TodayPlayed >= 5)
                settings.Achievements[15] = true;

            if (settings.TodayPlayed >= 10)
                settings.Achievements[16] = true;

            if (settings.TodayPlayed >= 15)
                settings.Achievements[17] = true;

            // number of days in row played a day

            if (timeDiff.Days == 1) // played yesterday
                settings.DayInLinePlayed++;
            else
                if (timeDiff.Days >= 2) // a day was skipped
                    settings.DayInLinePlayed = 1;

            if (settings.DayInLinePlayed >= 2)
                settings.Achievements[18] = true;

            if (settings.DayInLinePlayed >= 4)
                settings.Achievements[19] = true;

            if (settings.DayInLinePlayed >= 7)
                settings.Achievements[20] = true;

            // Saved as a date with no time, for the next comparison.
            settings.LastPlayedTime = lastDtGamePlayed;

            // total games played

            if (settings.SumFinishedGames >= 15)
                settings.Achievements[21] = true;

            if (settings.SumFinishedGames >= 30)
                settings.Achievements[22] = true;

            if (settings.SumFinishedGames >= 60)
                settings.Achievements[23] = true;

            // special time in day, when player won
            if (winnerPlayerIndex <= 2 && PlayerType[winnerPlayerIndex] == PlayerTypes.Player && DateTime.Now.Hour >= 2 && DateTime.Now.Hour <= 4)
                settings.Achievements[24] = true;
            #endregion

            // Repaints before SaveSettings writes everything.
            reDrawGame();

            settings.SaveSettings();
        }

        #region rotation

        /// <summary>
        /// Called everty mouse move, when player is trying to rotate with cell.
        /// </summary>
        public void RotateCellToDirection(Point point)
        {
            // Same angle calculation as in ClickOnPoint, taken relative to the grab angle.
            int y = CellToRotate.Position.Y - (point.Y - GamePlanShift.Y);
            int x = point.X - GamePlanShift.X - CellToRotate.Position.X;

            double angle = (Math.Atan2(y, x) - startAngle);
            RotateCellToDirection(angle);
        }

        /// <summary>
        /// Called by RemoteRotate or RotateCellToDirection which rotate cell to user witch mouse.
        /// </summary>
        private void RotateCellToDirection(double angle)
        {
            // Only the drawing geometry turns; the cell's logical lines change in EndRotate.
            RotateCProps.Change(CProps.Radius, angle);
            this.CellToRotate.RecalculateInnerLines(this.RotateCProps);
        }

        /// <summary>
        /// Called when mouse is released, and finish rotating
        /// </summary>
        public void EndRotate(Point point)
        {
            // Converts the release angle into steps of π/3. A drag of π/3 yields 1, and -π/3
            // yields -1, which EndRotate turns into 5.
            int y = CellToRotate.Position.Y - (point.Y - GamePlanShift.Y);
            int x = point.X - GamePlanShift.X - CellToRotate.Position.X;

            // RotateTime is cleared before EndRotate, so the cell is drawn with normal geometry
            // afterwards.
            int rotateLeft = (int)Math.Floor((Math.Atan2(y, x) - startAngle) / (Math.PI / 3) + 0.5 / 3 * Math.PI);
            RotateTime = false;

            EndRotate(rotateLeft);
        }

        /// <summary>
        /// Finishes the rotation of CellToRotate by rotateLeft steps.
        /// </summary>
        private void EndRotate(int rotateLeft)
        {
            // recalculate truth rotateleft (if negative and above availability)
            rotateLeft = (rotateLeft + 6) % 6;

            // Inputs from -6 upward become 0..5; for example -1 becomes 5 and 6 becomes 0. A zero
            // result still clears and recalculates traffic, but makes no sound, record or turn
            // change.
            if (rotateLeft != 0)
            {
                // play to rotated cell sound
                if (PlayerType[(int)OnTheMove] == PlayerTypes.Player)
                    soundProvider.PlaySound(SoundProvider.SoundType.AddedCellPlayer);
                else
                    soundProvider.PlaySound(SoundProvider.SoundType.AddedCellAI);

                // save to history
                if (!lockedHistory)
                {
                    // Same history handling as a placement. The rotation records the tile still in
                    // hand, since a rotation does not deal a new one.
                    if (PlayerType[(int)OnTheMove] == PlayerTypes.Player)
                    {
                        history.Clear();
                        this.historyLastNextCells.Clear();
                        this.settings.CanUndoMove = true;
                        for (int i = 0; i < 3; i++)
                        {
                            historyAlivePlayer[i] = PlayerIsAlive[i];
                            this.historyLastCellIndex[i] = PlayerLastCellIndex[i];

                            this.historySubseqRemoved[i] = subseqRemoved[i];
                        }
                        this.historyMaxAllAtOnceRemoved = this.maxAllAtOnceRemoved;
                        this.historyMaxSubseqRemoved = this.maxSubseqRemoved;

                        history.Add(new Operation(this.CellToRotate.GameIndex.X, this.CellToRotate.GameIndex.Y, rotateLeft, this.NextCell.GeneratorNumber, this.NextCell.GeneratorRotate, this.OnTheMove, true, false));
                    }
                    else if (PlayerType[(int)OnTheMove] == PlayerTypes.Computer || PlayerType[(int)OnTheMove] == PlayerTypes.RemotePlayer)
                    {
                        // if history is empty (not initialized), this is here because computer is first player
                        if (history.Count > 0)
                        {
                            // Non-human rotations store only position and steps; UndoMove reverses
                            // them with 6 - Rotate.
                            history.Add(new Operation(this.CellToRotate.GameIndex.X, this.CellToRotate.GameIndex.Y, rotateLeft, false));
                        }
                    }
                }
            }

            // delete all traffic, because cell is rotated
            Cell cell = this.Cells[this.CellToRotate.GameIndex.X, this.CellToRotate.GameIndex.Y];
            // Every side's ownership, length, flow and passed flag is cleared, because the lines
            // now lead elsewhere.
            for (int i = 0; i < 6; i++)
            {
                if (cell.Exits[i] != Cell.WhoseIsType.Null)
                {
                    cell.Exits[i] = Cell.WhoseIsType.NoOne;
                    cell.SubTreeLength[i] = 0;
                    cell.Flow[i] = Cell.FlowType.None;
                    cell.Passed[i] = false;
                }
            }

            // rotate cell's inner structure
            this.CellToRotate.RotateLines(rotateLeft);

            // recalculate cell's inner structure for fast future redrawing
            this.CellToRotate.RecalculateInnerLines(this.CProps);

            // recalculate game plan for all players
            if (!lockedHistory)
            {
                // During undo only the physical rotation happens; UndoMove recalculates once at
                // the end.
                RecalculateGamePlan(ClickedType.CellCanRotate);

                if (rotateLeft != 0)
                {
                    // mark last cell
                    MarkCellAsLastChanged(CellToRotate.GameIndex);

                    // A real rotation ends the turn, like a placement.
                    NextPlayer(ClickedType.CellCanRotate, CellToRotate.GameIndex);
                }
            }
        }

        /// <summary>
        /// Remote players call him to turn with cell (after small countdown timer). RotateLeft 0 .. 5.
        /// </summary>
        public void RemoteRotate(Point cellIndex, int rotateLeft)
        {
            // rotateLeft is expected in 0..5; the index is not range-checked.
            CellToRotate = this.Cells[cellIndex.X, cellIndex.Y];
            startAngle = 0;

            RotateTime = true;
            RotateCProps.Change(CProps.Radius, 0);
            remoteRotateLeft = rotateLeft;
            // Steps 1 to 3 animate with a positive angle of rotateLeft·π/6. Steps 4 and 5 animate
            // the other way with -(6 - rotateLeft)·π/6, so rotateLeft 5 gives -π/6.
            if (rotateLeft <= 3)
                this.RemoteRotateAngle = rotateLeft * Math.PI / 6;
            else
                this.RemoteRotateAngle = (6 - rotateLeft) * -1 * Math.PI / 6;
            RemoteRotateCountdown = RemoteRotateAngle;

            // Random delay of 600 to 999 ms before the animation starts.
            TimerBeforeRotate.Interval = Cell.Rand.Next(600, 1000);
            TimerBeforeRotate.Enabled = true;
        }
        /// <summary>
        /// Hides the cell's traffic while it turns, then hands over to the per-step rotate timer.
        /// </summary>
        private void timerBeforeRotate_Tick(object sender, EventArgs e)
        {
            // make no one can go exit of this cell
            for (int i = 0; i < 6; i++)
            {
                if (CellToRotate.Exits[i] != Cell.WhoseIsType.Null)
                {
                    CellToRotate.Exits[i] = Cell.WhoseIsType.NoOne;
                }
            }

            // One-shot: it only switches on TimerRotate.
            TimerBeforeRotate.Enabled = false;
            TimerRotate.Enabled = true;
        }
        /// <summary>
        /// Each tick moves RemoteRotateCountdown by π/15 and draws the cell at RemoteRotateAngle
        /// minus RemoteRotateCountdown.
        /// </summary>
        private void timerRotate_Tick(object sender, EventArgs e)
        {
            double interval = Math.PI / 15;

            if (RemoteRotateAngle < 0)
                RemoteRotateCountdown += interval;
            else
                RemoteRotateCountdown -= interval;

            // The animation ends once the magnitudes of RemoteRotateAngle and
            // RemoteRotateCountdown differ by at most half a step.
            if (Math.Abs(RemoteRotateAngle) - Math.Abs(RemoteRotateCountdown) > interval / 2)
            {
                RotateCellToDirection(RemoteRotateAngle - RemoteRotateCountdown);
            }
            else
            {
                TimerRotate.Enabled = false;
                RotateTime = false;
                RemoteRotateAngle = 0;
                RemoteRotateCountdown = 0;
                // Applies the requested steps logically, which records history, recalculates the
                // plan and passes the turn.
                EndRotate(remoteRotateLeft);
            }

            if (this.reDrawGame != null)
                this.reDrawGame();
        }
        #endregion

        #region history

        /// <summary>
        /// Mark cell, which was changed in this last move (or action).
        /// </summary>
        private void MarkCellAsLastChanged(Point index)
        {
            // Rotations and placements both mark the mover's cell; UndoMove restores these from
            // the snapshot.
            PlayerLastCellIndex[(int)this.OnTheMove] = index;
        }
        #endregion

        #region timers

        /// <summary>
        /// Switching the status to MainMenu also makes NextPlayer and UndoMove do nothing until
        /// ResumeGame.
        /// </summary>
        public void PauseGame()
        {
            gameStatus.Status = GameStatus.StatusType.MainMenu;

            if (TimerAddCell.Enabled)
                resumeTimerA = true;

            if (TimerBeforeRotate.Enabled)
                resumeTimerBR = true;

            if (TimerRotate.Enabled)
                resumeTimerR = true;

            if (TimerAnimation.Enabled)
                resumeTimerAnim = true;

            if (TimerFirstCell.Enabled)
                resumeTimerFC = true;

            if (TimerMenuArrow.Enabled)
                resumeTimerMenu = true;

            // All timers stop, whether or not they were running.
            TimerAddCell.Enabled = false;
            TimerBeforeRotate.Enabled = false;
            TimerRotate.Enabled = false;
            TimerAnimation.Enabled = false;
            TimerFirstCell.Enabled = false;
            TimerMenuArrow.Enabled = false;
        }
        /// <summary>
        /// Only timers that were running at pause restart. The flags are then cleared, so a second
        /// resume restarts nothing.
        /// </summary>
        public void ResumeGame()
        {
            gameStatus.Status = GameStatus.StatusType.Active;

            if (resumeTimerA)
                TimerAddCell.Enabled = true;
            if (resumeTimerBR)
                TimerBeforeRotate.Enabled = true;
            if (resumeTimerR)
                TimerRotate.Enabled = true;
            if (resumeTimerAnim)
                TimerAnimation.Enabled = true;
            if (resumeTimerFC)
                TimerFirstCell.Enabled = true;
            if (resumeTimerMenu)
                TimerMenuArrow.Enabled = true;

            resumeTimerA = false;
            resumeTimerBR = false;
            resumeTimerR = false;
            resumeTimerAnim = false;
            resumeTimerFC = false;
            resumeTimerMenu = false;
        }

        private void timerAnimation_Tick(object sender, EventArgs e)
        {
            // CompareTo sorts the highest State first.
            AnimRemovedCells.Sort();
            for (int i = 0; i < AnimRemovedCells.Count; i++)
            {
                AnimRemovedCells[i].State--;
            }
            // Removed back to front so the remaining indexes stay valid.
            for (int i = AnimRemovedCells.Count - 1; i >= 0; i--)
            {
                if (AnimRemovedCells[i].State == 0)
                    AnimRemovedCells.RemoveAt(i);
            }

            AnimCollisions.Sort();
            for (int i = 0; i < AnimCollisions.Count; i++)
            {
                AnimCollisions[i].State--;
            }
            for (int i = AnimCollisions.Count - 1; i >= 0; i--)
            {
                if (AnimCollisions[i].State == 0)
                    AnimCollisions.RemoveAt(i);
            }

            // Animations start at State 4, so each one lasts four ticks.
            if (AnimRemovedCells.Count == 0 && AnimCollisions.Count == 0)
                TimerAnimation.Enabled = false;

            this.reDrawGame();
        }
        /// <summary>
        /// Counts State down and jumps from 6 to 23. Starting at 12, the values run 11..6 and then
        /// repeat 23..6.
        /// </summary>
        private void timerFirstCell_Tick(object sender, EventArgs e)
        {
            if (AnimFirstCell.State == 6)
                AnimFirstCell.State = 24;

            AnimFirstCell.State--;
            this.reDrawGame();
        }

        /// <summary>
        /// Call after CProps or the turn changes, so the hint stays on the site next to the mover's
        /// centre exit.
        /// </summary>
        public void RecalculateAnimFirstCellPosition()
        {
            if (AnimFirstCell != null)
            {
                bool[] isNearby = new bool[6];
                Point[] nearby = ReturnNearbyCells(new Point(LevelCells, LevelCells), isNearby);
                AnimFirstCell.Position = ReturnPositionFromIndex(nearby[(int)OnTheMove * 2]);
            }
        }
        #endregion

        #region menu arrow
        /// <summary>
        /// Toggles every tick until AddCellToIndex disables the timer.
        /// </summary>
        public void TimerMenuArrow_Tick(object sender, EventArgs e)
        {
            if (settings.DisplayMenuArrow)
                settings.DisplayMenuArrow = false;
            else
                settings.DisplayMenuArrow = true;

            this.reDrawGame();
        }
        #endregion

        #region Undo move

        /// <summary>
        /// Reverts the last human move and every move recorded after it, leaving a human seat on
        /// the move again. It returns false when the game is not active or nothing is recorded.
        /// </summary>
        public bool UndoMove()
        {
            if (gameStatus.Status != GameStatus.StatusType.Active)
                return false;
			if (history.Count == 0)
				return false;

			// lock the algorythms for adding history
            lockedHistory = true;

			// temporarily change the sound settings while the moves are undone
            int prevSoundSettings = settings.Sounds;
            settings.Sounds = 1;

			// stop timers
			TimerAddCell.Enabled = false;
			// Pending remote moves and rotation animations are cancelled, and CellToRotate is
			// redrawn unrotated.
			TimerBeforeRotate.Enabled = false;
			TimerRotate.Enabled = false;
			RotateTime = false;
			RemoteRotateAngle = 0;
			RemoteRotateCountdown = 0;
			if (CellToRotate != null)
				CellToRotate.RecalculateInnerLines(CProps);

			// stop animations
			TimerAnimation.Enabled = false;
			// Animations are cleared so the removals that undo itself causes are not shown.
			AnimRemovedCells.Clear();
			AnimCollisions.Clear();
			
			// Operations are applied newest first, so each undo sees the board as it was right
			// after that operation.
			int count = history.Count - 1;
			for (int i = count; i >= 0; i--)
			{
				Operation op = history[i];
				
				if (!op.Remove)
				{
					// Rotate 0 without Remove is a placement, undone by removing the cell and
					// handing back the recorded tile if one was stored.
					if (op.Rotate == 0) // Remove cell
					{
						this.RemoveCell(new Point(op.X, op.Y));
						if (op.HasNextCell)
						{
							this.NextCell = new Cell();
							this.NextCell.GenerateLines(op.GeneratorNumber, op.GeneratorRotate);
							this.NextCell.WhoseIs = op.WhoseIs;
						}
					}
					else // Rotate cell
					{
						CellToRotate = this.Cells[op.X, op.Y];
						// A further 6 - r steps complete a full turn; r = 2 is reversed by 4.
						EndRotate(6 - op.Rotate);
						if (op.HasNextCell)
						{
							NextCell = new Cell();
							NextCell.GenerateLines(op.GeneratorNumber, op.GeneratorRotate);
							NextCell.WhoseIs = op.WhoseIs;
							
							if (this.historyLastNextCells.Count > 0)
								this.historyLastNextCells.RemoveAt(0);
						}
					}
				}
				else
				{
                    // Recreates a removed cell from its generator values and owner. AddCellToIndex
                    // keeps that owner and skips recalculation because history is locked.
                    Cell cell = new Cell();
					cell.GenerateLines(op.GeneratorNumber, op.GeneratorRotate);
					cell.WhoseIs = op.WhoseIs;
					this.AddCellToIndex(new Point(op.X, op.Y), cell);
				}
			}
			// Only one step of undo exists, so the record is dropped.
			history.Clear();

			// set CanUndoMove false, because i dont have History (one step only)
			this.settings.CanUndoMove = false;

            // unfinished players, return back
            for (int i = 0; i < 3; i++)
            {
                // Players alive at the snapshot but killed since get their centre exit back, with
                // the state EmptyThisColor gives a live player.
                if (PlayerIsAlive[i] == false && historyAlivePlayer[i])
                {
                    PlayerIsAlive[i] = true;
                    this.Cells[LevelCells, LevelCells].Exits[i * 2] = (Cell.WhoseIsType)i;
                    this.Cells[LevelCells, LevelCells].SubTreeLength[i * 2] = 1;
                    this.Cells[LevelCells, LevelCells].Flow[i * 2] = Cell.FlowType.Out;
                }
            }

            // go back to the previous alive human player
            do
            {
                // previous player on the move
                if (OnTheMove == Cell.WhoseIsType.Player1)
                    OnTheMove = Cell.WhoseIsType.Player3;
                else if (OnTheMove == Cell.WhoseIsType.Player2)
                    OnTheMove = Cell.WhoseIsType.Player1;
                else if (OnTheMove == Cell.WhoseIsType.Player3)
                    OnTheMove = Cell.WhoseIsType.Player2;
                
                // Steps back seat by seat until an alive human is reached. Each step raises
                // firstMove, up to 2, and hands the tile to that seat.
                if (this.firstMove <= 1)
                    this.firstMove++;

                this.NextCell.WhoseIs = OnTheMove;
            } while (!PlayerIsAlive[(int)OnTheMove] || PlayerType[(int)OnTheMove] != PlayerTypes.Player);

            // Decreases the round counter by one however many seats were passed.
            this.ActualMoveIndex--;

            // last cell coordinates from history
            for (int i = 0; i < 3; i++)
            {
                // Restores the last-cell marks and removal counters from the human move's
                // snapshot.
                this.PlayerLastCellIndex[i] = this.historyLastCellIndex[i];

                this.subseqRemoved[i] = this.historySubseqRemoved[i];
            }
            this.maxSubseqRemoved = this.historyMaxSubseqRemoved;
            this.maxAllAtOnceRemoved = this.historyMaxAllAtOnceRemoved;

            // next cells from history
            this.lastNextCells.Clear();
            // Copies the recorded non-human tiles into the deal queue so those turns repeat with
            // the same tiles.
            for (int i = 0; i < this.historyLastNextCells.Count; i++)
                this.lastNextCells.Add(new Operation(this.historyLastNextCells[i].GeneratorNumber, this.historyLastNextCells[i].GeneratorRotate));

			// allow to add to history again
			this.lockedHistory = false;

			// restore the sound settings
			this.settings.Sounds = prevSoundSettings;

			// must be here, because in AddCellToIndex I recalculate game. This recalculate need to be attended to right move
			RecalculateGamePlan(ClickedType.CellCanRotate);

			// redraw all on game
			this.reDrawGame();

            return true;
        }
        #endregion

        #region game plan recalculations
        /// <summary>
        /// Rebuilds the traffic of all alive players, starting with the mover, and updates the
        /// removal achievement counters for human movers outside undo.
        /// </summary>
        private void RecalculateGamePlan(ClickedType clickedType)
        {
            // Value before this move, to measure how many cells the move removed.
            int initialRemoved = subseqRemoved[(int)this.OnTheMove];

            bool cellWasRemoved;
            // Any removal changes which paths exist, so all colours are rebuilt again until a full
            // pass removes nothing.
            do
            {
                cellWasRemoved = false;
                if (PlayerIsAlive[(int)this.OnTheMove])
                    RecalculateThisColor(clickedType, (int)this.OnTheMove, ref cellWasRemoved);
                // (m + 5) % 3 and (m + 4) % 3 are the previous and next seats. With Player1 on the
                // move the order is 0, 2, 1.
                if (PlayerIsAlive[((int)this.OnTheMove + 5) % 3])
                    RecalculateThisColor(clickedType, ((int)this.OnTheMove + 5) % 3, ref cellWasRemoved);
                if (PlayerIsAlive[((int)this.OnTheMove + 4) % 3])
                    RecalculateThisColor(clickedType, ((int)this.OnTheMove + 4) % 3, ref cellWasRemoved);
            } while (cellWasRemoved);

            // achievements are only updated outside of undo
            if (!lockedHistory)
            {
                // maxSubseqRemoved tracks the running total over consecutive moves, while
                // maxAllAtOnceRemoved tracks the count of this move alone.
                if (subseqRemoved[(int)this.OnTheMove] - initialRemoved > 0)
                {
                    if (PlayerType[(int)this.OnTheMove] == PlayerTypes.Player)
                    {
                        maxSubseqRemoved = Math.Max(maxSubseqRemoved, subseqRemoved[(int)this.OnTheMove]);

                        maxAllAtOnceRemoved = Math.Max(maxAllAtOnceRemoved, subseqRemoved[(int)this.OnTheMove] - initialRemoved);
                    }
                }
                else
                {
                    // A human move with no removal breaks the run.
                    if (subseqRemoved[(int)this.OnTheMove] != 0 && PlayerType[(int)this.OnTheMove] == PlayerTypes.Player)
                        subseqRemoved[(int)this.OnTheMove] = 0;
                }
            }
        }

        /// <summary>
        /// Remove all traffic and recalculates it again.
        /// </summary>
        private void RecalculateThisColor(ClickedType clickedType, int player, ref bool cellWasRemoved)
        {
            // Traffic always starts at the centre cell, on side player * 2.
            Point start = new Point(LevelCells, LevelCells);
            Point insertedIndex = new Point(-1, -1);
            // Only placements pass the player's last cell, so ChangeCell can give its owner to the
            // mover. Rotations and undo pass (-1, -1), which sets no owner.
            if (clickedType == ClickedType.CellAdded)
            {
                insertedIndex = PlayerLastCellIndex[player];
            }

            // Also resets the centre exit to length 1 and Out, as long as the player is alive.
            EmptyThisColor((Cell.WhoseIsType)player);

            PlayerPoints[player] = 0;
            // Even a player killed earlier in this pass is still traversed. Its centre exit was
            // set to Null, so traffic starting there meets no NoOne entry and claims nothing.
            ChangeCell(start, insertedIndex, player * 2, ref cellWasRemoved);

            // Score is the total length stored on the player's centre exit. A player killed during
            // the traversal keeps 0.
            if (PlayerIsAlive[player])
                PlayerPoints[player] = this.Cells[LevelCells, LevelCells].SubTreeLength[player * 2];
        }

        /// <summary>
        /// Clears every non-centre side owned by this player. The centre cell keeps its exit
        /// owners; only its length and flow are reset, and only for a living player.
        /// </summary>
        private void EmptyThisColor(Cell.WhoseIsType whose)
        {
            for (int y = 0; y <= LevelCells * 2; y++)
            {
                for (int x = 0; x <= LevelCells * 2; x++)
                {
                    if (this.Cells[x, y] != null)
                    {
                        // The centre cell is skipped, so its exit owners survive the reset.
                        if (x != LevelCells || y != LevelCells)
                        {
                            for (int i = 0; i < 6; i++)
                            {
                                if (this.Cells[x, y].Exits[i] == whose)
                                {
                                    this.Cells[x, y].Exits[i] = Cell.WhoseIsType.NoOne;
                                    this.Cells[x, y].SubTreeLength[i] = 0;
                                    this.Cells[x, y].Flow[i] = Cell.FlowType.None;
                                    this.Cells[x, y].Passed[i] = false;
                                }
                            }
                        }
                    }
                }
            }
            // reset the plan center exit of an alive player
            if (PlayerIsAlive[(int)whose])
            {
                // Length 1 is the base that ChangeCell adds path lengths to.
                this.Cells[LevelCells, LevelCells].SubTreeLength[(int)whose * 2] = 1;
                this.Cells[LevelCells, LevelCells].Flow[(int)whose * 2] = Cell.FlowType.Out;
            }
        }

        /// <summary>
        /// Called when I want to add traffic to My player. Recursive method for new traffic in Map.
        /// </summary>
        private void ChangeCell(Point cellIndex, Point insertedIndex, int outIndex, ref bool cellWasRemoved)
        {
            // Depth-first walk along a player's traffic. It claims free connected exits,
            // accumulates path lengths back toward the centre, kills players whose centre exit is
            // reached, and removes a cell where two owners meet.
            if (this.Cells[cellIndex.X, cellIndex.Y] == null)
                return;

            Cell cell = this.Cells[cellIndex.X, cellIndex.Y];
            int nextCellInIndex;
            // Nothing happens across a side with no neighbour.
            Cell nextCell = cell.NextCell[outIndex];
            if (nextCell != null)
            {
                // Check if can go there, because of the next node
                nextCellInIndex = (outIndex + ReverseDir) % 6; // rotate nextCellInIndex to opposition
                // Both cells need a line ending at the shared side.
                if (cell.MiddleLines[outIndex, outIndex] && nextCell.MiddleLines[nextCellInIndex, nextCellInIndex])
                {
                    // Check if there was a change
                    if (cell.Exits[outIndex] != nextCell.Exits[nextCellInIndex])
                    {
                        // Check if the exit is accesible
                        if (cell.Exits[outIndex] != Cell.WhoseIsType.NoOne && nextCell.Exits[nextCellInIndex] == Cell.WhoseIsType.NoOne)
                        {// RECUSRION
                            // A free entry takes the outgoing owner. Connected sides of the
                            // current cell are marked Passed, so the walk does not come back
                            // through them.
                            nextCell.Exits[nextCellInIndex] = cell.Exits[outIndex];
                            cell.Passed[outIndex] = true;
                            for (int i = 0; i < 6; i++)
                            {
                                if (cell.CanGOFromTO[outIndex, i])
                                {
                                    cell.Passed[i] = cell.Passed[outIndex];
                                }
                            }

                            // Every side connected to the entry gets the owner and is followed
                            // further.
                            for (int i = 0; i < 6; i++)
                            {
                                if (nextCell.CanGOFromTO[nextCellInIndex, i])
                                {
                                    nextCell.Exits[i] = cell.Exits[outIndex];
                                    if (nextCell.NextCell[i] != null)
                                    {
                                        // to player exit which is in plan center, send lose information
                                        int nextNextCellInIndex = (i + ReverseDir) % 6; // rotate myIndex to opposition
                                        // The traffic has reached the centre cell on an exit still
                                        // held by a player. That player dies, and the kill is
                                        // credited to the seat on the move, whoever owns the
                                        // traffic.
                                        if ((nextCell.NextCell[i].GameIndex.X == LevelCells && nextCell.NextCell[i].GameIndex.Y == LevelCells) && nextCell.NextCell[i].Exits[nextNextCellInIndex] != Cell.WhoseIsType.Null)
                                        {
                                            Cell.WhoseIsType whoseRemoved = nextCell.NextCell[i].Exits[nextNextCellInIndex];
                                            if (PlayerIsAlive[(int)whoseRemoved])
                                            {
                                                // The exit becomes Null, so it can never be reached
                                                // or revived except by UndoMove.
                                                PlayerIsAlive[(int)whoseRemoved] = false;
                                                PlayerPoints[(int)whoseRemoved] = 0;
                                                EmptyThisColor(whoseRemoved);
                                                nextCell.NextCell[i].Exits[nextNextCellInIndex] = Cell.WhoseIsType.Null;
                                                nextCell.NextCell[i].Flow[nextNextCellInIndex] = Cell.FlowType.None;
                                                // If I didnt adlready killed any rival 
                                                if (this.killRival[(int)this.OnTheMove] && this.whomKilled[(int)this.OnTheMove] != whoseRemoved)
                                                    this.kill2Rivals[(int)this.OnTheMove] = true;
                                                this.killRival[(int)this.OnTheMove] = true;                                                
                                                this.whomKilled[(int)this.OnTheMove] = whoseRemoved;
                                                
                                                // Only the first kill's round is kept.
                                                if (this.killRivalInMove[(int)this.OnTheMove] == 0)
                                                    this.killRivalInMove[(int)this.OnTheMove] = this.ActualMoveIndex;
                                            }
                                        }

                                        // Recurse unless the neighbour's facing side was already
                                        // walked, which stops loops.
                                        if (!nextCell.NextCell[i].Passed[nextNextCellInIndex])
                                            ChangeCell(nextCell.GameIndex, insertedIndex, i, ref cellWasRemoved);
                                    }
                                }
                            }

                            // Set WhoseIs part, to who it is (for true dark colors, when mouse is over Cell). If this is new cell, this will be set to OnTheMove
                            if (OnTheMove == cell.Exits[outIndex])
                                if (nextCell.GameIndex == insertedIndex && insertedIndex.X != -1 && insertedIndex.Y != -1)
                                {
                                    // Only the mover's own traffic, reaching the cell it just
                                    // placed, sets that cell's owner.
                                    nextCell.WhoseIs = OnTheMove;
                                }

                            // Adding to SubTreeLength
                            if (nextCell.SubTreeLength[nextCellInIndex] == 0)
                            {
                                // Lengths come back from the recursion, so the deeper parts are
                                // already summed. For centre, then tile A with SegmentLength 3,
                                // then tile B with 2 as the end, A's sides hold 3 + 2 = 5 and the
                                // centre exit ends at 1 + 5 = 6 points.
                                nextCell.SubTreeLength[nextCellInIndex] = nextCell.SegmentLength[nextCellInIndex];
                                for (int i = 0; i < 6; i++)
                                {
                                    if (nextCell.CanGOFromTO[nextCellInIndex, i])
                                    {
                                        nextCell.SubTreeLength[i] = nextCell.SubTreeLength[nextCellInIndex];
                                    }
                                }
                            }
                            nextCell.Flow[nextCellInIndex] = Cell.FlowType.In;

                            cell.Flow[outIndex] = Cell.FlowType.Out;
                            if (cell.SubTreeLength[outIndex] == 0)
                            {
                                cell.SubTreeLength[outIndex] = cell.SegmentLength[outIndex];
                            }
                            // Adds the neighbour's subtree, then copies the sum to every side
                            // connected to this exit.
                            cell.SubTreeLength[outIndex] += nextCell.SubTreeLength[nextCellInIndex];

                            for (int i = 0; i < 6; i++)
                            {
                                if (cell.CanGOFromTO[outIndex, i])
                                {
                                    cell.SubTreeLength[i] = cell.SubTreeLength[outIndex];
                                }
                            }

                            // Resolve passisng all trafic
                            nextCell.Passed[nextCellInIndex] = false;
                            for (int i = 0; i < 6; i++)
                            {
                                if (nextCell.CanGOFromTO[nextCellInIndex, i])
                                {
                                    nextCell.Passed[i] = nextCell.Passed[nextCellInIndex];
                                }
                            }
                        }
                        else if (cell.Exits[outIndex] != Cell.WhoseIsType.NoOne && nextCell.Exits[nextCellInIndex] != Cell.WhoseIsType.NoOne) // collision, cell may be removed
                        {
                            // Remove Cell
                            if (nextCell.GameIndex.X != LevelCells || nextCell.GameIndex.Y != LevelCells)
                            {
                                // Two different owners meet head-on. The neighbour is removed
                                // unless it is the centre, and the removal is counted for the seat
                                // on the move.
                                RemoveCell(nextCell.GameIndex);
                                cellWasRemoved = true;
                                subseqRemoved[(int)OnTheMove]++;

                                // animations. If more removed function recalculate game plan is called
                                this.AnimRemovedCells.Add(new AnimationState(nextCell.Position, 4));

                                // The collision effect sits at this cell's outer point on the
                                // shared side and carries the colour of the traffic that arrived.
                                Point animPos = cell.Position;
                                animPos.X += this.CProps.OuterPointsPosition[outIndex].X;
                                animPos.Y += this.CProps.OuterPointsPosition[outIndex].Y;

                                this.AnimCollisions.Add(new AnimationState(animPos, 4, cell.Exits[outIndex]));
                                if (!TimerAnimation.Enabled)
                                    TimerAnimation.Enabled = true;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region class AnimationState
        /// <summary>
        /// One running animation. State counts down once per TimerAnimation tick, and the entry is
        /// dropped at 0.
        /// </summary>
        public class AnimationState : IComparable<AnimationState>
        {
            public Point Position;
            /// <summary>
            /// Ticks left.
            /// </summary>
            public int State;
            /// <summary>
            /// Null for Cell removed
            /// </summary>
            public Cell.WhoseIsType WhoseIs;

            public AnimationState(Point position, int state)
            {
                this.Position = position;
                this.State = state;
                this.WhoseIs = Cell.WhoseIsType.Null;
            }

            public AnimationState(Point position, int state, Cell.WhoseIsType whoseIs)
            {
                this.Position = position;
                this.State = state;
                this.WhoseIs = whoseIs;
            }

            #region IComparable<State> Members

            /// <summary>
            /// Reversed order, so List.Sort puts the highest State first.
            /// </summary>
            public int CompareTo(AnimationState other)
            {
                if (State < other.State)
                    return 1;
                else if (State > other.State)
                    return -1;
                else
                    return 0;
            }

            #endregion
        }
        #endregion

        #region class Operations

        /// <summary>
        /// One undo record. Remove set means a removed cell to recreate; otherwise Rotate 0 is a
        /// placement and 1..5 is a rotation. The generator fields hold either the tile in hand or
        /// the removed tile.
        /// </summary>
        class Operation
        {
            public int X;
            public int Y;
            /// <summary>
            /// 0 .. 5
            /// </summary>
            public int Rotate;
            public Cell.WhoseIsType WhoseIs = Cell.WhoseIsType.NoOne;
            /// <summary>
            /// True when the cell was removed and must be recreated from the generator fields and
            /// owner.
            /// </summary>
            public bool Remove;
            /// <summary>
            /// True when the generator fields describe the tile in hand that undo returns to the
            /// player.
            /// </summary>
            public bool HasNextCell;

            public int GeneratorNumber;
            public int GeneratorRotate;

            public Operation(int x, int y, int rotate, bool remove)
            {
                this.X = x;
                this.Y = y;
                this.Rotate = rotate;
                this.Remove = remove;
            }

            public Operation(int x, int y, int rotate, int genNum, int genRotate, Cell.WhoseIsType whoseIs, bool hasNextCell, bool remove)
            {
                this.X = x;
                this.Y = y;
                this.Rotate = rotate;
                this.Remove = remove;
                this.GeneratorNumber = genNum;
                this.GeneratorRotate = genRotate;
                this.WhoseIs = whoseIs;
                this.HasNextCell = hasNextCell;
            }

            /// <summary>
            /// Tile-only entry, used for the queues of tiles dealt to non-human turns.
            /// </summary>
            public Operation(int genNum, int genRotate)
            {
                this.GeneratorNumber = genNum;
                this.GeneratorRotate = genRotate;
            }

            public override string ToString()
            {
                return "[" + X + ", " + Y + "] rotate: " + Rotate + ", " + (Remove ? "remove" : "");
            }
        }

        #endregion

        #region enums
        /// <summary>
        /// CellAdded and CellCanRotate are also passed to NextPlayer and RecalculateGamePlan to
        /// tell a placement from a rotation.
        /// </summary>
        public enum ClickedType { CellAdded, CellCanRotate, NoCell }
        public delegate void ReDrawGameHandler();
        public enum OperationModes { MovePlan, RotateCell }
        /// <summary>
        /// Off seats are killed in StartGame. RemotePlayer is recorded like Computer but never
        /// started by MakeMove.
        /// </summary>
        public enum PlayerTypes { Player, Computer, Off, RemotePlayer }
        #endregion
    }
}
