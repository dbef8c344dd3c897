using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Drawing;
using static HexaLines.GameObjects.Game;
using HexaLines.Menus;
using HexaLines.Other;

namespace HexaLines.GameSettings
{
    /// <summary>
    /// XmlSerializer writes only public fields without XmlIgnore, so statistics, scores and
    /// achievements persist while tutorial, demo and animation data are rebuilt at runtime.
    /// </summary>
    [XmlRootAttribute("Settings")]
    public class Settings
    {
        /// <summary>
        /// Both events are optional; SaveSettings checks each for null before raising it.
        /// </summary>
        public event StartWaitHandler StartWaitCursor;
        public event EndWaitHandler EndWaitCursor;

        /// <summary>
        /// Method is used to save settings to settings xml
        /// </summary>
        public void SaveSettings()
        {
            // Every failure is swallowed, so a save that fails leaves no error and the previous
            // file may already be truncated by FileMode.Create.
            try
            {
                // If serialization throws, the catch raises EndWaitCursor, so the wait cursor set
                // here does not stay on.
                if (this.StartWaitCursor != null)
                    StartWaitCursor();
                // create serializer for "Settings" class
                XmlSerializer ser = new XmlSerializer(typeof(Settings));
                // The settings live in a Hexalines folder under the roaming application data
                // folder, created on first save.
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                if (!Directory.Exists(folder + @"\Hexalines"))
                {
                    Directory.CreateDirectory(folder + @"\Hexalines");
                }
                // create stream for writing into xml
                FileStream fstrm = new FileStream(folder + @"\Hexalines\Settings.xml", FileMode.Create, FileAccess.Write);
                // create writer for file
                TextWriter writer = new StreamWriter(fstrm);
                // serialize (save) "Settings" to xml file
                ser.Serialize(writer, this);
                // close file
                writer.Close();
                // The writer's Close already closes the underlying stream, so this second close
                // has no further effect.
                fstrm.Close();
                if (this.EndWaitCursor != null)
                    EndWaitCursor();
            }
            catch
            {
                if (this.EndWaitCursor != null)
                    EndWaitCursor();
            }
        }

        /// <summary>
        /// Represents the type of each player (player or computer)
        /// </summary>
        public PlayerTypes[] PlayerType = new PlayerTypes[] { PlayerTypes.Player, PlayerTypes.Computer, PlayerTypes.Computer };
        /// <summary>
        /// Represents size of gamepaln (1,2,3)
        /// </summary>
        public int GamePlanSize = 3;
        /// <summary>
        /// Represents maximum of scorepoints in game played on shown size of gameplan.
        /// If there are two players on gameplan, there are saved two scores - scores of both playes.
        /// </summary>
        public int[] MaxScore = new int[3];
        /// <summary>
        /// Represents average value of scorepoints gained in game played on shown size of gameplan.
        /// If there are two players on gameplan, there are saved two scores - scores of both playes.
        /// </summary>
        public int[] AverageScore = new int[3];
        /// <summary>
        /// Represents how many games has finished for all gameplan sizes
        /// </summary>
        public int[] FinishedGames = new int[3];
        /// <summary>
        /// Represents how many games has won for all gameplan sizes
        /// </summary>
        public int[] WonGames = new int[3];

        /// <summary>
        /// Represents achievement state. TRUE = achievement gained. FALSE = achievement lost.
        /// </summary>
        public bool[] Achievements = new bool[25];

        /// <summary>
        /// Represents position of achievements markers on achievament star picture.
        /// </summary>
        [XmlIgnore]
        public Point[] AchievPositions = new Point[25];
        /// <summary>
        /// Represents strings which are going to be displayed when user has selected achievement image.
        /// Each parameter in array represents one achievement strings
        /// </summary>
        [XmlIgnore]
        public List<string[]> AchievStrings = new List<string[]>();

        /// <summary>
        /// The attribute sits above the doc comment, which still applies to this field; the same
        /// holds for the fields below.
        /// </summary>
        [XmlIgnore] // ignore for serialization to xml
        /// <summary>
        /// Represents list of all menu states
        /// </summary>
        public List<MenuAnimState> AnimStates = new List<MenuAnimState>();

        /// <summary>
        /// Represents the game mode
        /// -1 - Offline
        /// 0 - Online Friendly
        /// 1 - Online Arranged
        /// </summary>
        public int GameMode;

        /// <summary>
        /// Represents if the game should play sounds. This option can be changed in game, in lase of Online Arranged game, when player makes one of his game count loose, this option changes to 0.
        /// 0 - No sounds
        /// 1 - Sounds on
        /// </summary>
        public int Sounds;

        /// <summary>
        /// Represents language of the game
        /// </summary>
        public int Language;

        /// <summary>
        /// State if language if the game is set or not
        /// </summary>
        public bool LanguageSet;

        /// <summary>
        /// Represents if a game is being played now
        /// </summary>
        [XmlIgnore]
        public bool PlayingGameNow;

        /// <summary>
        /// Represents if we can undo last move. If player has click on RAND button, the undo move is not possible
        /// </summary>
        [XmlIgnore]
        public bool CanUndoMove;

        /// <summary>
        /// Saved together with FinishedGames, so both must be updated together to stay consistent
        /// after loading.
        /// </summary>
        public int SumFinishedGames;

        /// <summary>
        /// Represents date when player last played a game
        /// </summary>
        public DateTime LastPlayedTime;

        /// <summary>
        /// Represents number of (at least) single played games in one day
        /// </summary>
        public int TodayPlayed;

        /// <summary>
        /// Represents number of days in line, when player played at least one game
        /// </summary>
        public int DayInLinePlayed;

        /// <summary>
        /// Not saved, so the selected star resets to zero on every start.
        /// </summary>
        [XmlIgnore]
        /// <summary>
        /// Represents which star is shown in star achievements
        /// </summary>
        public int AchievSelectedStar;

        [XmlIgnore]
        /// <summary>
        /// Represents the reset button for tutorial resets
        /// </summary>
        public MyMenu ResetButton;

        [XmlIgnore]
        /// <summary>
        /// Represents actual page in tutorial
        /// </summary>
        public int TutorActivePage;

        [XmlIgnore]
        /// <summary>
        /// Represents tutor strings for continuing in tutorial
        /// </summary>
        public string[] TutorContinueText;

        [XmlIgnore]
        /// <summary>
        /// Represents tutor strings for the arrow in tutorial
        /// </summary>
        public string[] TutorArrowText;

        [XmlIgnore]
        /// <summary>
        /// Represents if actual tutor page has to display arrow or not
        /// </summary>
        public bool DisplayMenuArrow;

        /// <summary>
        /// Six pages by five entries, each entry an array of strings; the inner arrays start as
        /// null.
        /// </summary>
        [XmlIgnore]
        /// <summary>
        /// Represents actual tutor page strings
        /// </summary>
        public string[,][] TutorText = new string[6, 5][];

        [XmlIgnore]
        /// <summary>
        /// Represents whether user can add new move in the tutorial
        /// </summary>
        public bool TutorCanAdd = true;

        /// <summary>
        /// Six inner arrays that start as null and must be filled before use.
        /// </summary>
        [XmlIgnore]
        public string[][] EndGameStrings = new string[6][];

        /// <summary>
        /// Represents if this is demo version
        /// </summary>
        [XmlIgnore]
        public bool DemoVersion;

        [XmlIgnore]
        public string[] DemoVersionText;

        [XmlIgnore]
        public string[] DemoVersionText2;

        /// <summary>
        /// Eight inner arrays that start as null and must be filled before use.
        /// </summary>
        [XmlIgnore]
        public string[][] DemoAlertStrings = new string[8][];

        /// <summary>
        /// Handlers take no arguments and return nothing.
        /// </summary>
        public delegate void StartWaitHandler();
        public delegate void EndWaitHandler();

        /// <summary>
        /// Represents animation state structure
        /// </summary>
        public class MenuAnimState : IComparable<MenuAnimState>
        {
            /// <summary>
            /// Nothing in this class is saved even though AnimStates is already ignored, so these
            /// attributes only matter if the class is serialized on its own.
            /// </summary>
            [XmlIgnore]
            /// <summary>
            /// Represents initial state time
            /// </summary>
            public int InitialState;
            [XmlIgnore]
            /// <summary>
            /// Represents state time
            /// </summary>
            public int State;

            [XmlIgnore]
            public AnimParams StartParams = new AnimParams();
            [XmlIgnore]
            public AnimParams EndParams = new AnimParams();

            public class AnimParams
            {
                [XmlIgnore]
                public Point Center = new Point(0, 0);
                [XmlIgnore]
                public float Radius = 10;
                [XmlIgnore]
                public int BorderWidth = 2;
                [XmlIgnore]
                public Color BorderColor = Color.Black;
                [XmlIgnore]
                public float Rotation = 0;
                [XmlIgnore]
                public MenuAnimType AnimType = MenuAnimType.Circle;
            }

            /// <summary>
            /// Process constructor
            /// </summary>
            /// <param name="start">Initial animation parameters</param>
            /// <param name="end">End animation parameters</param>
            /// <param name="state">State time in which animation lasts</param>
            public MenuAnimState(AnimParams start, AnimParams end, int state)
            {
                // InitialState keeps the starting time while State is counted down, so progress
                // can be read as State over InitialState.
                this.InitialState = State = state;
                // The parameter objects are stored as given, so sharing one instance between
                // states makes them change together.
                this.StartParams = start;
                this.EndParams = end;
            }

            /// <summary>
            /// The order is reversed, so sorting puts the largest State first; for example states
            /// 5, 9 and 2 sort as 9, 5, 2.
            /// </summary>
            public int CompareTo(MenuAnimState other)
            {
                if (this.State < other.State)
                    return 1;
                else if (this.State > other.State)
                    return -1;
                else
                    return 0;
            }
        }

        public enum MenuAnimType
	    {
		    Circle,
            Hexagon 
	    }
    }
}
