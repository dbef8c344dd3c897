/*
 * Runs a hexagon-cell board game inside one window. The constructor measures DPI, loads the XML
 * settings, builds both menus and starts a timer that animates background outlines. Every mouse
 * and key handler branches on gameStatus.Status. That status object is shared with the drawer and
 * the hit tester, so setting it both picks which handler branch runs next and is passed on to what
 * gets drawn. Menu actions create or replace the Game object, hand it to the drawer, and call
 * Invalidate so that OnPaint redraws through the drawer. DestroyGameObject stops the game's timers
 * and drops it when play ends or the tutorial closes.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using HexaLines.Drawers;
using HexaLines.Sounds;

using HexaLines.GameObjects;
using HexaLines.GameObjects.Cells;
using static HexaLines.HitTests.HitEnums;
using HexaLines.HitTests;
using HexaLines.Menus;
using HexaLines.GameSettings;




#endregion

namespace HexaLines {
        public partial class Form1 : System.Windows.Forms.Form {
            
		////////////////		VARIABLES		////////////////            
            //Drawing
            private float DPI = 96f;
            /// <summary>
            /// Stays null until New game or How to play builds one. The Active and Tutorial
            /// branches dereference it without a null check, so those states are only entered after
            /// a Game has been assigned here.
            /// </summary>
            GameObjects.Game game;
            /// <summary>
            /// Holds the same gameStatus, settings and menu objects as this form. Its own game
            /// field is set separately each time a new Game replaces this one, because it was built
            /// while game was still null.
            /// </summary>
            GDIDrawer drawer;
            /// <summary>
            /// Turns window pixel positions into hit results for buttons, the game plan, menu items
            /// and achievement stars. It keeps its own copy of the whole client rectangle, which
            /// ResizeWindow refreshes.
            /// </summary>
            GUIHitTests guiHitTest;
            /// <summary>
            /// Filled by InitializeMenus. Item positions are fixed there and then used as raw
            /// indices by HandleMainMenu, HandleSettingsMenu and ChangeParameter, so reordering
            /// items changes behaviour.
            /// </summary>
            MyMenu mainMenu, settingsMenu;
            GameSettings.Settings settings;
            /// <summary>
            /// One shared instance whose Status field is the screen state machine: MainMenu,
            /// SettingsMenu, Active, Tutorial, Achievements, EndOfGameMenu and the three demo alert
            /// states.
            /// </summary>
            GameObjects.GameStatus gameStatus;
            SoundProvider soundProvider;

            //Demo
            bool demoVersion = true;

            //Event ovladani mysi
            System.Drawing.Point lastMousePoint = new System.Drawing.Point(0, 0);
            /// <summary>
            /// Becomes true only after a drag has actually shifted the plan past the distance
            /// threshold. MouseUp uses it to tell the end of a drag from a plain click.
            /// </summary>
            bool mouseMoved = false;
            /// <summary>
            /// Snapshot of GamePlanShift taken at mouse down. Each MouseMove adds the total pointer
            /// offset to this snapshot instead of adding small steps, so rounding errors cannot
            /// build up during a drag.
            /// </summary>
            System.Drawing.Point lastGameShiftPoint = new System.Drawing.Point(0, 0);
            /// <summary>
            /// Set when a press on the plan did not start a cell rotation, which means later
            /// pointer motion may pan the plan.
            /// </summary>
            bool gameWillDrag = false;            
            
            //Animace pozadi v menu
            System.Windows.Forms.Timer timerAnimStates = new Timer();                       
            /// <summary>
            /// Set by a press on the main menu. A menu press can start a game right away, switching
            /// Status to Active before the button is released; this flag stops the following
            /// MouseUp from being taken as a click on the new board.
            /// </summary>
            bool wasDisplayedMenu = false;
            /// <summary>
            /// True only when the current press landed on the game plan. MouseMove and MouseUp
            /// ignore motion and releases from presses that began on buttons or outside the plan.
            /// </summary>
            bool clickedOnGamePlan = false;
            /// <summary>
            /// In the demo the first New game starts directly. Every later one first shows the
            /// DemoAlertFromMenu screen and starts only after that screen is confirmed.
            /// </summary>
            bool firstRunNewGame = true;

		////////////////		KONSTRUKTOR		////////////////
		public Form1() {			
            
            //Zjisteni rozliseni DPI
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(new Bitmap(1, 1));
            // Horizontal DPI read from a throwaway 1×1 bitmap, because the window handle does not
            // exist yet.
            DPI = g.DpiX;
            g.Dispose();
            

            // On any platform other than Windows CE the measured value is replaced by 192. Every
            // size below that scales by DPI / 96 is therefore doubled on a PC; for example the
            // initial cell radius 30 * 192 / 96 becomes 60 px.
            if (System.Environment.OSVersion.Platform != PlatformID.WinCE)
            {
                //Pokud to neni Windows CE, tak to nastav na 2 xy zvetseni
                DPI = 192;
            }
                        
            //Nacteni nastaveni
            settings = new GameSettings.Settings();
            // The flag goes on the default instance because LoadSettings saves this instance when
            // no settings file exists yet.
            settings.DemoVersion = demoVersion;

            // Replaces settings with the stored copy and then builds the menus. It must run before
            // the drawer is constructed, because the drawer receives mainMenu and settingsMenu and
            // would otherwise get nulls.
            LoadSettings();

            //Pripraveni animace pozadi
            for (int i = 0; i < 11; i++)
				AddAnimState();

			//Nastaveni rozdilneho stavu kazde animace
			for (int i = 0; i < settings.AnimStates.Count; i++)
			{
				// Gives each initial animation a random remaining state in 1..InitialState-1,
				// using the usual 0..n-1 range of Next(n), so the shapes do not all vanish on the
				// same tick. For example, InitialState 30 yields a State between 1 and 29.
				settings.AnimStates[i].State = Cell.Rand.Next(settings.AnimStates[i].InitialState - 1) + 1;
			}

            // Windows Forms timer: ticks every 200 ms on the UI thread, so the tick handler and
            // the input handlers never run at the same time and share settings.AnimStates without
            // locking.
            timerAnimStates.Interval = 200;
            timerAnimStates.Enabled = true;
            timerAnimStates.Tick +=new EventHandler(timerAnimStates_Tick);   

            //Herni uvodni stav
            gameStatus = new GameObjects.GameStatus();
            // The program opens on the main menu; no Game exists until a menu item creates one.
            gameStatus.Status = GameStatus.StatusType.MainMenu;

            //Vytvoreni hry
            game = null;

            // The game argument is null here. HandleMainMenu and ChangeTutorPage later assign
            // drawer.game directly.
            drawer = new GDIDrawer(this.game, DPI, mainMenu, settingsMenu, gameStatus, settings);
            // The size argument doubles from 41 to 82 once DPI reaches 192, so on a PC it is
            // always 82.
            guiHitTest = new GUIHitTests(DPI < 192 ? 41 : 82, DPI, gameStatus, settings);
            // The provider receives the current settings instance, which LoadSettings has already
            // replaced with the stored copy.
            soundProvider = new SoundProvider(settings);
            
            
            

			// Called last, because it wires the Resize handler. Once the handlers are wired, any
			// resize, including the window size set in Form1_Load, reaches ResizeWindow, which
			// needs the drawer, both menus and settings.ResetButton to exist.
			InitializeComponent();
		}

        /// <summary>
        /// Reads settings from Hexalines\Settings.xml under the user's application data folder. If
        /// the file is missing or unreadable as Settings, the defaults are written there first. If
        /// anything throws before deserialization, the default instance from the constructor stays
        /// in use. Whatever happens, the menus are built afterwards.
        /// </summary>
        public void LoadSettings()
        {
            // Declared outside the try, so the catch can close the file when reading it fails.
            XmlTextReader rdr = null;
            try
            {
                // Base folder for the settings path; the same subfolder and file name are
                // concatenated again at each use below.
                string saveDir = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                // Either a missing folder or a missing file triggers a save of the current default
                // settings. The reader opened next expects the file to exist after that.
                if (!Directory.Exists(saveDir + @"\Hexalines") || !File.Exists(saveDir + @"\Hexalines\Settings.xml"))
                {
                    settings.SaveSettings();    //Jestlize neexistuje soubor s nastavenim, ulozim to defaultni nastaveni
                    
                }
                // The serializer maps the whole Settings object to and from XML.
                XmlSerializer xmlSer = new XmlSerializer(typeof(Settings));
                rdr = new XmlTextReader(saveDir + @"\Hexalines\Settings.xml");
                // With DTD processing prohibited, a file containing a DOCTYPE makes the reader
                // throw, which lands in the catch and keeps the defaults.
                rdr.DtdProcessing = DtdProcessing.Prohibit;

                // CanDeserialize checks only whether the root element is one this serializer
                // recognizes. A well-formed file with another root is overwritten with defaults,
                // while a file that fails later during Deserialize goes to the catch.
                if (!xmlSer.CanDeserialize(rdr))
                {
                    // The file is closed before the defaults are written over it, and the
                    // defaults are then read back from a new reader.
                    rdr.Close();
                    settings.SaveSettings();
                    rdr = new XmlTextReader(saveDir + @"\Hexalines\Settings.xml");
                    rdr.DtdProcessing = DtdProcessing.Prohibit;
                }

                // From here on the form works with the deserialized object. The demo flag and the
                // wait-cursor events must be set on this new instance, because the ones set on the
                // default instance are lost.
                settings = (Settings)xmlSer.Deserialize(rdr);
                settings.DemoVersion = demoVersion;
                // Only this instance gets the wait-cursor handlers. If an exception occurred
                // earlier, the defaults in use have none attached.
                settings.StartWaitCursor += new Settings.StartWaitHandler(settings_StartWaitCursor);
                settings.EndWaitCursor += new Settings.EndWaitHandler(settings_EndWaitCursor);

                // Until a language has been chosen in the settings menu, it follows the current
                // culture on every start: Czech ("ces") selects index 1, the second string of
                // every English/Czech pair, and any other culture selects index 0.
                if (!settings.LanguageSet)
                {
                    //Nastavim jazyk na defaultni
                    if (System.Globalization.CultureInfo.CurrentCulture.ThreeLetterISOLanguageName == "ces")
                    {
                        settings.Language = 1;
                    }
                    else
                    {
                        settings.Language = 0;
                    }
                }
                
                // Closing on the success path releases the file so that later SaveSettings calls
                // can rewrite it.
                rdr.Close();
            }
            catch
            {
                //Neco je spatne
                if (rdr != null)
                    rdr.Close();
            }
            // Runs whether loading succeeded or failed, so the menus always match whichever
            // settings object is current.
            InitializeMenus();
        }

        /// <summary>
        /// Automaticky se naplni menu a nastaveni podle daneho ulozeneho stavu
        /// </summary>
        private void InitializeMenus()
        {
            // Drives the larger menu text; since DPI is forced to 192 off Windows CE, it is true
            // on a PC.
            bool largeText = DPI >= 192;
            mainMenu = new MyMenu(largeText);
            settingsMenu = new MyMenu(largeText);

            // Each item holds an English and a Czech label. HandleMainMenu depends on this exact
            // order: 0 new game, 1 resume, 2 undo, 3 tutorial, 4 achievements, 5 settings, 6 exit.
            mainMenu.Items.Add(new MyMenu.MenuItem("New game", "Nová hra"));
            mainMenu.Items.Add(new MyMenu.MenuItem("Resume game", "Pokračovat"));
            mainMenu.Items.Add(new MyMenu.MenuItem("Undo move", "Vrátit krok zpět"));
            mainMenu.Items.Add(new MyMenu.MenuItem("How to play?", "Jak hrát?"));
            mainMenu.Items.Add(new MyMenu.MenuItem("Achievements", "Dosažené cíle"));
            mainMenu.Items.Add(new MyMenu.MenuItem("Settings", "Nastavení"));
            mainMenu.Items.Add(new MyMenu.MenuItem("Exit", "Ukončit"));
            // Starts with the first item highlighted for keyboard navigation.
            mainMenu.SelectedItem = 0;

            // The title is a language pair just like the item labels.
            settingsMenu.MenuTitle = new string[] { "Settings", "Nastavení" };
            settingsMenu.Items.Add(new MyMenu.MenuItem("Red color", "Červená barva"));
            settingsMenu.Items.Add(new MyMenu.MenuItem("Green color", "Zelená barva"));
            settingsMenu.Items.Add(new MyMenu.MenuItem("Blue color", "Modrá barva"));
            settingsMenu.Items.Add(new MyMenu.MenuItem("Game plan size", "Velikost hracího plánu"));
            settingsMenu.Items.Add(new MyMenu.MenuItem("Game mode", "Mód hry"));
            settingsMenu.Items.Add(new MyMenu.MenuItem("Sounds", "Zvuky"));
            settingsMenu.Items.Add(new MyMenu.MenuItem("Language", "Jazyk"));
            settingsMenu.Items.Add(new MyMenu.MenuItem("Back to menu", "Zpět do menu"));

            // The three player items share one option list. SelectedParameter and PlayerTypes are
            // cast to each other, so the option order must match the enum's integer values: 0
            // player, 1 computer, 2 off.
            for (int i = 0; i <= 2; i++)
            {
                // Options are added in index order, and ChangeParameter cycles through them in
                // that same order.
                settingsMenu.Items[i].Parameters.Add(new string[] { "player", "hráč" });
                settingsMenu.Items[i].Parameters.Add(new string[] { "computer", "počítač" });
                settingsMenu.Items[i].Parameters.Add(new string[] { "turned off", "vypnutý" });
            }
            // Option index plus 2 gives GamePlanSize, so these three options stand for sizes 2, 3
            // and 4.
            settingsMenu.Items[3].Parameters.Add(new string[] { "tiny little", "malinkatý" });
            settingsMenu.Items[3].Parameters.Add(new string[] { "normal", "normální" });
            settingsMenu.Items[3].Parameters.Add(new string[] { "large", "obrovský" });

            // The option index is stored directly as GameMode 0 or 1.
            settingsMenu.Items[4].Parameters.Add(new string[] { "classic", "klasický" });
            settingsMenu.Items[4].Parameters.Add(new string[] { "eliminator", "eliminátor" });

            // The option index is stored directly in settings.Sounds.
            settingsMenu.Items[5].Parameters.Add(new string[] { "turned on", "zapnuté" });
            settingsMenu.Items[5].Parameters.Add(new string[] { "turned off", "vypnuté" });

            // Both labels are the same in each language, so every language name always shows in
            // its own language.
            settingsMenu.Items[6].Parameters.Add(new string[] { "english", "english" });
            settingsMenu.Items[6].Parameters.Add(new string[] { "čeština", "čeština" });
            
            //Vypocitani stavu menu itemu
            mainMenu.Items[1].IsActive = settings.PlayingGameNow;   //Pokracovat v hre
            // Resume and Undo become selectable only when the stored settings say a game is in
            // progress or a move can be undone. Keyboard navigation skips inactive items.
            mainMenu.Items[2].IsActive = settings.CanUndoMove;      //Vzit krok zpet

            // In the full version the stored values are clamped into the menu ranges before they
            // select options. For example, a stored GamePlanSize of 7 becomes 4 and selects option
            // 4 - 2 = 2.
            if (!settings.DemoVersion)
            {
                //Vypocitani stavu settings menu itemu
                for (int i = 0; i <= 2; i++)
                {
                    // Clamps an out-of-range stored enum value so the cast back to an option index
                    // cannot point past the three player options.
                    if ((int)settings.PlayerType[i] < 0)
                        settings.PlayerType[i] = GameObjects.Game.PlayerTypes.Player;
                    // Any value above 2 becomes Off, the highest option.
                    if ((int)settings.PlayerType[i] > 2)
                        settings.PlayerType[i] = GameObjects.Game.PlayerTypes.Off;
                    // Shows the (possibly clamped) player type as the selected option.
                    settingsMenu.Items[i].SelectedParameter = (int)settings.PlayerType[i];
                }
                //Velikost hraciho planu
                if (settings.GamePlanSize < 2)
                    settings.GamePlanSize = 2;
                // Together with the check above, the range is 2..4.
                if (settings.GamePlanSize > 4)
                    settings.GamePlanSize = 4;
                // Size 2 maps to option 0, size 4 to option 2.
                settingsMenu.Items[3].SelectedParameter = settings.GamePlanSize - 2;
                //GameMode
                if (settings.GameMode < 0)
                    settings.GameMode = 0;
                // Restricts the mode to the two defined options.
                if (settings.GameMode > 1)
                    settings.GameMode = 1;
                // The mode value doubles as the option index.
                settingsMenu.Items[4].SelectedParameter = settings.GameMode;


            }
            else
            {
                //Demo pouze vypnu vsechny hrace
                settings.PlayerType[0] = GameObjects.Game.PlayerTypes.Player;
                // The demo ignores stored choices: red is human, green and blue are computers, and
                // the plan size and mode are fixed to their first options. HandleSettingsMenu
                // keeps these items from changing.
                settings.PlayerType[1] = GameObjects.Game.PlayerTypes.Computer;
                settings.PlayerType[2] = GameObjects.Game.PlayerTypes.Computer;
                // Shows the forced player types in the settings menu.
                for (int i = 0; i <= 2; i++)
                {
                    // The same cast mapping as in the full-version branch.
                    settingsMenu.Items[i].SelectedParameter = (int)settings.PlayerType[i];
                }
                //Velikost hraciho planu
                settings.GamePlanSize = 2;
                // Size 2 gives option 0.
                settingsMenu.Items[3].SelectedParameter = settings.GamePlanSize - 2;
                //GameMode
                settings.GameMode = 0;
                // Mode 0 gives option 0.
                settingsMenu.Items[4].SelectedParameter = settings.GameMode;
            }
            //Zvuky
            if (settings.Sounds < 0)
                settings.Sounds = 0;
            // Clamps Sounds into the two menu options in every version.
            if (settings.Sounds > 1)
                settings.Sounds = 1;
            // Shows the clamped value as the sound option.
            settingsMenu.Items[5].SelectedParameter = settings.Sounds;            

            //Jazyk
            if (settings.Language < 0)
                settings.Language = 0;
            // Clamps Language to the two string columns; every pair below is indexed with it.
            if (settings.Language > 1)
                settings.Language = 1;
            // Shows the clamped language as the selected option.
            settingsMenu.Items[6].SelectedParameter = settings.Language;
            
            
            
            //Achievements strings
            settings.AchievStrings.Add(new String[] { "You obtained 100 points in one game", "Získal jsi 100 bodů v jedné hře" });
            // Entries are English/Czech pairs appended to AchievStrings in this order, after the
            // first one added just above.
            settings.AchievStrings.Add(new String[] { "You obtained 200 points in one game", "Získal jsi 200 bodů v jedné hře" });
            settings.AchievStrings.Add(new String[] { "You obtained 450 points in one game", "Získal jsi 450 bodů v jedné hře" });
            settings.AchievStrings.Add(new String[] { "All paths were filled with color", "Všechny cesty byly zaplněné barvou" });
            settings.AchievStrings.Add(new String[] { "You destroyed 2 cells in a row", "Odbouchl jsi za sebou 2 buňky" });
            settings.AchievStrings.Add(new String[] { "You destroyed 3 cells in a row", "Odbouchl jsi za sebou 3 buňky" });
            settings.AchievStrings.Add(new String[] { "You destroyed 4 cells in a row", "Odbouchl jsi za sebou 4 buňky" });
            settings.AchievStrings.Add(new String[] { "You destroyed 5 cells in a row", "Odbouchl jsi za sebou 5 buněk" });
            settings.AchievStrings.Add(new String[] { "2 cells were destroyed at once", "Byly odbouchnuté 2 buňky najednou" });
            settings.AchievStrings.Add(new String[] { "3 cells were destroyed at once", "Byly odbouchnuté 3 buňky najednou" });
            settings.AchievStrings.Add(new String[] { "You poured over color to the opponent's source", "Zabil jsi protivníka vlitím barvy do zdroje" });
            settings.AchievStrings.Add(new String[] { "You killed two opponents in one game", "Zabil jsi oba protivníky v jedné hře" });
            settings.AchievStrings.Add(new String[] { "You killed the opponent in less than 7 steps", "Zabil jsi protivníka v alespoň 7 krocích" });
            settings.AchievStrings.Add(new String[] { "You killed the opponent in less than 5 steps", "Zabil jsi protivníka v alespoň 5 krocích" });
            settings.AchievStrings.Add(new String[] { "You killed the opponent in less than 3 steps", "Zabil jsi protivníka v alespoň 3 krocích" });
            settings.AchievStrings.Add(new String[] { "You finished the game 5 times per day", "Dohrál jsi hru 5x za den" });
            settings.AchievStrings.Add(new String[] { "You finished the game 10 times per day", "Dohrál jsi hru 10x za den" });
            settings.AchievStrings.Add(new String[] { "You finished the game 15 times per day", "Dohrál jsi hru 15x za den" });
            settings.AchievStrings.Add(new String[] { "You finished the game 2 days in a row", "Dohrál jsi hru 2 dny za sebou" });
            settings.AchievStrings.Add(new String[] { "You finished the game 4 days in a row", "Dohrál jsi hru 4 dny za sebou" });
            settings.AchievStrings.Add(new String[] { "You finished the game 7 days in a row", "Dohrál jsi hru 7 dní za sebou" });
            settings.AchievStrings.Add(new String[] { "You finished 15 games in sum", "Celkem jsi dohrál 15 her" });
            settings.AchievStrings.Add(new String[] { "You finished 30 games in sum", "Celkem jsi dohrál 30 her" });
            settings.AchievStrings.Add(new String[] { "You finished 60 games in sum", "Celkem jsi dohrál 60 her" });
            settings.AchievStrings.Add(new String[] { "You won a game between 2 a.m. and 4 a.m.", "Vyhrál jsi hru mezi 2:00 a 4:00 ráno" });
            

            //Tutor text
            settings.TutorText[0, 0] = new String[] { "Your aim in the game HexaLines is", "Ve hře HexaLines je tvým cílem zaplnit" };
            // TutorText is indexed [page, line] with six pages of five lines each, and each entry
            // is an English/Czech pair. An empty string is a blank line. Because the two languages
            // wrap differently, one line can hold text in one language and be empty in the other.
            settings.TutorText[0, 1] = new String[] { "   to fill as many paths as possible", "   co nejvíce cestiček svojí barvou." };
            settings.TutorText[0, 2] = new String[] { "   with your color.", "" };
            settings.TutorText[0, 3] = new String[] { "You are playing against two other players.", "Hraješ proti dalším dvěma hráčům." };
            settings.TutorText[0, 4] = new String[] { "Players are alternating in moves.", "" };
            settings.TutorText[1, 0] = new String[] { "By clicking on the plan you can add a cell,", "Hráči se střídají v tazích. Kliknutím na plán" };
            settings.TutorText[1, 1] = new String[] { "   which you see at the bottom.", "   můžeš umístit buňku, kterou vidíš dole." };
            settings.TutorText[1, 2] = new String[] { "You have to put it next to the", "" };
            settings.TutorText[1, 3] = new String[] { "   others, no to the free space.", "Musíš ji položit k ostatním," };
            settings.TutorText[1, 4] = new String[] { "You can try it!", "   ne do volného prostoru. Zkus to!" };
            settings.TutorText[2, 0] = new String[] { "If you add a cell and extend the length", "Pokud vložíš buňku tak," };
            settings.TutorText[2, 1] = new String[] { "   of the path of your color,", "   že prodloužíš cestu své barvy," };
            settings.TutorText[2, 2] = new String[] { "   cell become your colored.", "   buňka se zabarví tvojí barvou." };
            settings.TutorText[2, 3] = new String[] { "", "" };
            settings.TutorText[2, 4] = new String[] { "", "" };
            settings.TutorText[3, 0] = new String[] { "Instead of adding cell, you can rotate", "Místo vložení buňky můžeš nějakou otočit," };
            settings.TutorText[3, 1] = new String[] { "   with one, just click and drag with it.", "   stačí za ni chytnout a táhnout." };
            settings.TutorText[3, 2] = new String[] { "", "" };
            settings.TutorText[3, 3] = new String[] { "You can only rotate with cells of your color,", "Buňkami tvé barvy si můžeš otáčet jen ty," };
            settings.TutorText[3, 4] = new String[] { "   everybody can rotate with light gray cells.", "   světle šedými může otáčet každý." };
            settings.TutorText[4, 0] = new String[] { "If you pour over one color into the other,", "Pokud navážeš barvu do jiné barvy," };
            settings.TutorText[4, 1] = new String[] { "  the consequential cell will be destroyed.", "   zničí to navazující buňku." };
            settings.TutorText[4, 2] = new String[] { "", "" };
            settings.TutorText[4, 3] = new String[] { "Game ends if the whole game plan is filled,", "Hra končí zaplněním celého plánu," };
            settings.TutorText[4, 4] = new String[] { "  or if the only one player has survived.", "   nebo zničením zdrojů obou protivníků." };
            settings.TutorText[5, 0] = new String[] { "You can play against friends,", "Můžeš hrát proti kamarádům," };
            settings.TutorText[5, 1] = new String[] { "   or against an AI (computer player).", "   nebo proti umělé inteligenci." };
            settings.TutorText[5, 2] = new String[] { "", "" };
            settings.TutorText[5, 3] = new String[] { "You play with the red color, by default.", "Ve výchozím nastavení" };
            settings.TutorText[5, 4] = new String[] { "", "   hraješ s červenou barvou." };
            // The label for the arrow that marks the player's color in the tutorial.
            settings.TutorArrowText = new string[] { "Your color is red", "Tvoje barva je červená" };
                        
            //End game strings
            settings.EndGameStrings[0] = new String[] { "End of game", "Konec hry" };
            // Entry 0 is the heading. Entries 1–3 are the winners in the same red, green, blue
            // order as the three player items. Entry 4 is a draw, and entry 5 is the prompt to
            // continue.
            settings.EndGameStrings[1] = new String[] { "Red won!", "Červený vyhrál!" };
            settings.EndGameStrings[2] = new String[] { "Green won!", "Zelený vyhrál!" };
            settings.EndGameStrings[3] = new String[] { "Blue won!", "Modrý vyhrál!" };
            settings.EndGameStrings[4] = new String[] { "End in a draw!", "Remíza!" };
            settings.EndGameStrings[5] = new String[] { "Click to continue...", "Pokračuj kliknutím..." };

            //Demo alert strings
            settings.DemoAlertStrings[0] = new String[] { "You can download full version", "Můžeš si stáhnout plnou verzi" };
            settings.DemoAlertStrings[1] = new String[] { "from www.tilegame-download.example", "z www.tilegame-download.example" };
            // Entries 0–1 are the heading lines, entries 2–6 list what the demo lacks, and entry 7
            // is the continue prompt.
            settings.DemoAlertStrings[2] = new String[] { "playing with friends", "hraní s přáteli" };
            settings.DemoAlertStrings[3] = new String[] { "eliminator mode", "mód eliminátor" };
            settings.DemoAlertStrings[4] = new String[] { "all achievements unlocked", "odemčené všechny cíle" };
            settings.DemoAlertStrings[5] = new String[] { "larger game plan", "větší herní plán" };
            settings.DemoAlertStrings[6] = new String[] { "even enjoyable gameplay", "ještě zábavnější hraní" };
            settings.DemoAlertStrings[7] = new String[] { "Click to continue...", "Pokračuj kliknutím..." };

            
            //Reset button
            settings.ResetButton = new MyMenu(largeText);
            // The reset control is a one-item menu, so the achievements screen can hit-test it
            // with the same GetMenuItemIndex call used for real menus.
            settings.ResetButton.Items.Add(new MyMenu.MenuItem("Reset", "Resetovat"));
            
            //Demo text
            settings.DemoVersionText = new String[] { "FREE", "FREE" };
            // Both lines are language pairs like every other displayed string.
            settings.DemoVersionText2 = new String[] { "Restricted version", "Omezená verze" };
        }

        /// <summary>
        /// Vypsani zpravy v pripade, ze to neni mobilni zarizeni
        /// </summary>
        private void Form1_Load(object sender, System.EventArgs e)
        {
            // On Windows CE the form fills the screen without a control box. Elsewhere it opens at
            // a fixed size and shows a notice in the chosen language.
            if (System.Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                // Without the control box the window cannot be closed through the title bar; the
                // Exit menu item closes it.
                this.ControlBox = false;
                // Maximizing changes the client size, which raises Resize and lays out the menus
                // for the device screen.
                this.WindowState = FormWindowState.Maximized;
            }
            else
            {
                this.Width = 640;
                // Setting the size raises Resize, which runs the first full layout through
                // ResizeWindow.
                this.Height = 800;

                // Language index 1 is Czech, matching the second column of every string pair.
                if (settings.Language == 1)
                {
                    MessageBox.Show("Tato verze je pouze pro mobilní telefony (s OS Windows Mobile nebo Windows CE).\nNa PC nebude fungovat zvuk a některé grafické efekty.\n\nProsím, sežeňte si HexaLines pro PC.",
                                    "HexaLines",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Information,
                                    MessageBoxDefaultButton.Button1);
                }
                else
                {
                    // English text for every language index other than 1.
                    MessageBox.Show("This version is only for mobile phones (with OS Windows Mobile or Windows CE).\nSounds and some special graphical effects will not work on PC.\n\nPlease, obtain the HexaLines for PC.",
                                    "HexaLines",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Information,
                                    MessageBoxDefaultButton.Button1);
                }
            }

        }

        #region Ovladani pomoci udalosti
        //Handler pro zmenu velikosti okna - prvni vypocet pautu
        private void Form1_Resize(object sender, EventArgs e)
        {
            // All layout work sits in ResizeWindow so it can be triggered from any size change.
            ResizeWindow();
        }

        //Udalost pro zmenu velikosti okna - hlavne ho je potreba volat pri zmenach rozliseni na mobilu (klavesnice apod.)
        //Taky se vola v eventu Load pro nastaveni pocatecniho rozmerove okna a volani menu
        private void ResizeWindow()
        {
            // A minimized window or an empty client area has zero width or height; laying out
            // menus for it would create zero-size rectangles.
            if (this.ClientRectangle.Width == 0 || this.ClientRectangle.Height == 0)
                return;
            // The drawer recomputes its element positions and zoom before the hit tester receives
            // the new full-window rectangle.
            drawer.RecalculateAppearancePositions(this.ClientRectangle);            
            drawer.RecalculateZoom();
            // The hit tester keeps its own copy of the window rectangle, so it has to be refreshed
            // on every resize.
            guiHitTest.RectangleWholeWindow = this.ClientRectangle;
            // The visible region is expressed in plan coordinates with the origin at the center of
            // the area above the bottom panel. For example, a 480×640 client with an 82 px panel
            // gives the rectangle (-240, -279, 480, 558).
            if (game != null)
            {
                //Je zapotrebi dat znovu rozmery, kde se kresli a kde ne
                game.ChangeWhatCellsAreVisible(new Rectangle(
                        -this.ClientRectangle.Width / 2,
                        -(this.ClientRectangle.Height - guiHitTest.BottomPanelHeight) / 2,
                        this.ClientRectangle.Width,
                        this.ClientRectangle.Height - guiHitTest.BottomPanelHeight), false);
            }

            //Menu
            int dpiDifference = 1;
            // Default values for low resolution. The high-resolution branch doubles the item
            // height and takes the height of the larger menu image.
            int imageHeight = HexaLines.Drawers.ImagesResources.menu_qvga.Height;
            int menuItemHeight = 8;
            // On a high-resolution display, dpiDifference becomes 2 and scales every fixed pixel
            // value below.
            if (drawer.IsHighResolution)
            {
                //pridam vice sice dalsi HiResolution produkty
                dpiDifference = 2;
                imageHeight = HexaLines.Drawers.ImagesResources.menu_vga.Height;
            }
            // The unit is 8 px at low resolution and 16 px at high resolution. It is used for
            // margins and spacing in all three menu rectangles.
            menuItemHeight *= dpiDifference;
            
            
            //Menu, ktere spousti hru
            int menuMarginBottom = imageHeight - (int)(4.5 * menuItemHeight);
            // The main menu starts 4.5 item heights above the bottom of the header image and is
            // inset by one item height on the left, right and bottom. For example, a 300 px image
            // at high resolution puts its top at 300 - 72 = 228.
            mainMenu.MenuRect = new Rectangle(menuItemHeight, menuMarginBottom, this.ClientRectangle.Width - 2 * menuItemHeight, this.ClientRectangle.Height - menuItemHeight - menuMarginBottom);
            // The menu recomputes its item rectangles from MenuRect; both steps must be repeated
            // after each size change.
            mainMenu.RecalculatePositions();
            // The settings menu has no header image, so its top margin is only one item height.
            menuMarginBottom = menuItemHeight;

            //Menu, ktere je nastaveni
            settingsMenu.MenuRect = new Rectangle(menuItemHeight, menuMarginBottom, this.ClientRectangle.Width - 2 * menuItemHeight, this.ClientRectangle.Height - menuItemHeight - menuMarginBottom);
            // Item positions are recomputed for the settings menu as well.
            settingsMenu.RecalculatePositions();
            menuMarginBottom = 92 * dpiDifference;

            //Tlacitko "+" na vyresetovani uspechu
            settings.ResetButton.MenuRect = new Rectangle(this.ClientRectangle.Width * 7 / 10, 87* dpiDifference, this.ClientRectangle.Width - this.ClientRectangle.Width * 7 / 10 - menuItemHeight, 3 * menuItemHeight);
            // The one-item menu lays out its single item within this rectangle.
            settings.ResetButton.RecalculatePositions();

            // Repaints the whole window with the new layout.
            this.Invalidate();
        }

        /// <summary>
        /// Prazdna metoda - tato metoda je prvni co je zavolana v ramci OnPaint eventu
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            
        }

        //Vykresleni hry
        protected override void OnPaint(PaintEventArgs e)
        {
            // All drawing goes through the drawer, which chooses what to paint from the shared
            // status, menus and game. Because the background override is empty, the drawer has to
            // cover the whole client area.
            drawer.Draw(e.Graphics);
        }


        //Udalost tikne, kdyz nahodou bude potreba prekreslit plan, ale nebuqde se na nej moct kliknout (animace doplneni)
        private void game_ReDrawGame()
        {            
            // The game raises ReDrawGame while it animates the board after play ends. In the
            // end-of-game state the board is resized and repositioned so that the whole plan fits.
            if (gameStatus.Status == GameStatus.StatusType.EndOfGameMenu)
            {
                //Centrovani vzhledem k sirce
                int hexSize = 0;
                // Cell size by plan size: 2 rings give 26, 3 give 19, 4 give 16. Any other
                // LevelCells value leaves 0.
                if (game.LevelCells == 2)
                    hexSize = 26;
                if (game.LevelCells == 3)
                    hexSize = 19;
                if (game.LevelCells == 4)
                    hexSize = 16;
                // The plan is moved down by this many pixels, doubled at high DPI like the cell
                // size.
                int gameShift = 28;
                // At 192 DPI the values become 52, 38 or 32 for the cell size and 56 for the
                // shift.
                if (DPI >= 192)
                {
                    hexSize *= 2;
                    gameShift *= 2;
                }
                    
                // Replaces any pan offset left over from play, so the plan is horizontally
                // centered again.
                game.GamePlanShift = new Point(0, gameShift);
                // Resets the cell geometry to the chosen radius; the second argument is passed as
                // 0.
                game.CProps.Change(hexSize, 0d);
                // The animation's starting cell position depends on the radius and shift just
                // changed, so it is recomputed after them.
                game.RecalculateAnimFirstCellPosition();
                // With the new geometry, the set of cells on screen is recomputed before the
                // drawer recalculates its zoom.
                game.ChangeWhatCellsAreVisible(true);
                // Keeps the drawer's zoom-dependent values in line with the new radius.
                drawer.RecalculateZoom();
            }
            //NIC NEDELAT - bude potreba maximalne prekreslit okno
            Invalidate();
        }

        //Zmena stavu animace na pozadi
        private void timerAnimStates_Tick(object sender, EventArgs e)
        {
            // The counting loop below compares only neighbouring entries. It counts groups
            // correctly only if this sort, which uses MenuAnimState's own ordering, places entries
            // with equal InitialState next to each other.
            settings.AnimStates.Sort();
            
            //Snizeni stavu o 1
            for (int i = 0; i < settings.AnimStates.Count; i++)
            {
                // Every state moves one step per 200 ms tick.
                settings.AnimStates[i].State--;
            }
            //Pokud nejaka animace dosahla 0, tak ji odstranim ze seznamu
            for (int i = settings.AnimStates.Count - 1; i >= 0; i--)
            {
                // Walking backwards lets RemoveAt drop entries without skipping the element that
                // moves into the freed slot.
                if (settings.AnimStates[i].State == 0)
                {
                    // A state that reaches 0 has finished and is removed.
                    settings.AnimStates.RemoveAt(i);
                }
            }
            //Spocitani animaci - musi byt vic nez 12 aby nejaka zanikla a nova se pridala
            int difAnims = 0;
            // Counts the boundaries between runs of different InitialState, which is the number of
            // groups minus one. For example, InitialState values 30, 30, 42, 42, 25 give 2. An
            // empty list skips the loop, leaving 0.
            for (int i = 0; i < settings.AnimStates.Count - 1; i++)
            {
                // Entries from one AddAnimState call share animSpeed and are meant to fall in the
                // same run here.
                if (settings.AnimStates[i].InitialState != settings.AnimStates[i+1].InitialState)
                    difAnims++;
            }
            // Tops up to 12: with 2 boundaries, 10 new groups are added. With 12 or more
            // boundaries, nothing is added on this tick.
            for (int i = difAnims; i < 12; i++)
                AddAnimState();

            //Prekreslit
            Invalidate();
        }

        /// <summary>
        /// Prida novy animacni stav do seznamu
        /// </summary>
        private void AddAnimState()
        {
            // Scale factor for every pixel size below: 1 at 96 DPI, 2 at 192.
            float dpiDiff = DPI / 96;
            // The outer shape's parameters; the nested and second sets below are copied from it.
            GameSettings.Settings.MenuAnimState.AnimParams actAnimParam = new GameSettings.Settings.MenuAnimState.AnimParams();

            // Radius between 12 and 150 px, scaled by dpiDiff.
            actAnimParam.Radius = Cell.Rand.Next((int)(12 * dpiDiff), (int)(150 * dpiDiff));

            //Umisteni animace tak, aby se nezjevila uprostred, ale aby se jen u kraje postupne objevovala
            int placingShift = (int)(actAnimParam.Radius * 3)/4;
            // Centers can lie up to three quarters of the radius outside each window edge, so
            // shapes partly enter from the border. For example, radius 100 lets x range from -75
            // to Width+75. Width and Height here are the whole form, not just its client area.
            actAnimParam.Center = new Point(Cell.Rand.Next(-placingShift, this.Width + placingShift), Cell.Rand.Next(-placingShift, this.Height + placingShift));
         
            //Urceni typu animace
            if (Cell.Rand.Next(2) == 0)
                actAnimParam.AnimType = GameSettings.Settings.MenuAnimType.Circle;
            else
                actAnimParam.AnimType = GameSettings.Settings.MenuAnimType.Hexagon;

            //Rotace
            actAnimParam.Rotation = Cell.Rand.Next(0, 628) / 100f;

            //Sirka okraje
            actAnimParam.BorderWidth = Cell.Rand.Next((int)(1*dpiDiff), (int)(4*dpiDiff));

            //Barva okraje
            int borderColor = 195 + Cell.Rand.Next(0, 15);
            // Light grey between 195 and 209 on all three channels; for example, 200 gives
            // RGB(200, 200, 200).
            actAnimParam.BorderColor = Color.FromArgb(borderColor, borderColor, borderColor);     
            
            //Pridani do seznamu stavu animaci
            GameSettings.Settings.MenuAnimState.AnimParams actAnimParamI = new GameSettings.Settings.MenuAnimState.AnimParams();
            // Each MenuAnimState receives two parameter sets for the same shape. The second is a
            // copy of the first with a border that is the same or thinner and a fixed grey of 222.
            CopyAnimState(actAnimParam, actAnimParamI);
            // Reduces the border by up to a third of its width, rounded down. For example, width 7
            // gives Next(0, 2), so 0 or 1 is subtracted. Widths of 1 or 2 give Next(0, 0), which
            // leaves them unchanged.
            actAnimParamI.BorderWidth = actAnimParam.BorderWidth - Cell.Rand.Next(0, actAnimParam.BorderWidth / 3);            
            // The same lighter grey is used for the second set of every shape.
            actAnimParamI.BorderColor = Color.FromArgb(222, 222, 222);
            // One speed per call, shared by the nested shapes added below, so a group moves
            // together.
            int animSpeed = Cell.Rand.Next(20, 50);
            // The outer shape is added to the list first.
            GameSettings.Settings.MenuAnimState animState = new GameSettings.Settings.MenuAnimState(actAnimParam, actAnimParamI, animSpeed);
            // Becomes part of the list the tick handler decrements, sorts and prunes.
            settings.AnimStates.Add(animState);

            // 0 adds no nested shape, 1 adds one at half the radius, and 2 adds two, at two thirds
            // and one third of the radius.
            int animCountInRow = Cell.Rand.Next(3);            
            // A single nested shape at half the outer radius.
            if (animCountInRow == 1)
            {
                //Vnorena animace                
                GameSettings.Settings.MenuAnimState.AnimParams actAnimParam2 = new GameSettings.Settings.MenuAnimState.AnimParams();
                // Starts from the outer shape, so the center, type, color and border are the same.
                CopyAnimState(actAnimParam, actAnimParam2);
                // Half the outer radius; for example, 120 becomes 60.
                actAnimParam2.Radius = actAnimParam.Radius / 2f;
                // Turns the nested shape by up to 0.30 radians more than the outer one.
                actAnimParam2.Rotation += Cell.Rand.Next(0, 31) / 100f;
                //Pro vnitrni animaci
                GameSettings.Settings.MenuAnimState.AnimParams actAnimParam2I = new GameSettings.Settings.MenuAnimState.AnimParams();
                // The nested shape gets its own second parameter set.
                CopyAnimState(actAnimParam2, actAnimParam2I);
                // The trim range is based on the outer border width, not the nested one.
                actAnimParam2I.BorderWidth = actAnimParam2.BorderWidth - Cell.Rand.Next(0, actAnimParam.BorderWidth / 3);
                // The same fixed lighter grey as for the outer shape.
                actAnimParam2I.BorderColor = Color.FromArgb(222, 222, 222);
                // Reuses the outer animSpeed so the nested shape keeps step with its parent.
                animState = new GameSettings.Settings.MenuAnimState(actAnimParam2, actAnimParam2I, animSpeed);
                // The nested state goes into the list right after its parent.
                settings.AnimStates.Add(animState);
                
                
            }
            // Two nested shapes at two thirds and one third of the outer radius.
            if (animCountInRow == 2)
            {
                //Vnorena animace                
                GameSettings.Settings.MenuAnimState.AnimParams actAnimParam2 = new GameSettings.Settings.MenuAnimState.AnimParams();
                // Also copied from the outer shape.
                CopyAnimState(actAnimParam, actAnimParam2);
                // For example, radius 120 gives 80 here and 40 for the innermost shape.
                actAnimParam2.Radius = actAnimParam.Radius * 2f / 3f;
                // The random extra turn is applied once, here; the innermost shape repeats it.
                actAnimParam2.Rotation += Cell.Rand.Next(0, 31) / 100f;
                //Pro vnitrni animaci
                GameSettings.Settings.MenuAnimState.AnimParams actAnimParam2I = new GameSettings.Settings.MenuAnimState.AnimParams();
                // The middle shape's second set, built from its first.
                CopyAnimState(actAnimParam2, actAnimParam2I);
                // Trimmed by up to a third of the outer border, as in the single nested case.
                actAnimParam2I.BorderWidth = actAnimParam2.BorderWidth - Cell.Rand.Next(0, actAnimParam.BorderWidth / 3);
                // The same fixed grey.
                actAnimParam2I.BorderColor = Color.FromArgb(222, 222, 222);
                // The middle shape shares the group speed.
                animState = new GameSettings.Settings.MenuAnimState(actAnimParam2, actAnimParam2I, animSpeed);
                // Added after the outer shape.
                settings.AnimStates.Add(animState);

                //Dalsi vnorena animace
                GameSettings.Settings.MenuAnimState.AnimParams actAnimParam3 = new GameSettings.Settings.MenuAnimState.AnimParams();
                // The innermost shape is copied from the outer shape as well.
                CopyAnimState(actAnimParam, actAnimParam3);
                // One third of the outer radius.
                actAnimParam3.Radius = actAnimParam.Radius * 1f / 3f;
                // Continues the same rotation step outward to inward. For example, outer 1.00 and
                // middle 1.20 give 1.40.
                actAnimParam3.Rotation = actAnimParam2.Rotation + (actAnimParam2.Rotation - actAnimParam.Rotation);
                //Pro vnitrni animaci
                GameSettings.Settings.MenuAnimState.AnimParams actAnimParam3I = new GameSettings.Settings.MenuAnimState.AnimParams();
                // The innermost shape's second set.
                CopyAnimState(actAnimParam3, actAnimParam3I);
                // Its border equals the amount trimmed from the middle shape's border, so it lies
                // between 0 and a third of the outer width.
                actAnimParam3I.BorderWidth = actAnimParam2.BorderWidth - actAnimParam2I.BorderWidth;
                // The same fixed grey.
                actAnimParam3I.BorderColor = Color.FromArgb(222, 222, 222);
                // All three shapes share animSpeed.
                animState = new GameSettings.Settings.MenuAnimState(actAnimParam3, actAnimParam3I, animSpeed);
                // Added last, so all three states of the group sit together in the list until it
                // is sorted.
                settings.AnimStates.Add(animState);
            }

        }
        /// <summary>
        /// Copies all six fields one by one. Center and BorderColor are structs, so the target
        /// never shares them with the source.
        /// </summary>
        static void CopyAnimState(GameSettings.Settings.MenuAnimState.AnimParams animFrom, GameSettings.Settings.MenuAnimState.AnimParams animTo)
        {
            animTo.Radius = animFrom.Radius;
            animTo.Center = animFrom.Center;
            animTo.AnimType = animFrom.AnimType;
            animTo.Rotation = animFrom.Rotation;
            animTo.BorderColor = animFrom.BorderColor;
            animTo.BorderWidth = animFrom.BorderWidth;
        }
        #endregion

        #region Event Settings

        /// <summary>
        /// Shows the busy cursor. The Settings events call it, and so does the new-game setup
        /// around its slow steps.
        /// </summary>
        private void settings_StartWaitCursor()
        {
            //Zafixujeme, aby kursor byl klepsydra
            Cursor.Current = Cursors.WaitCursor;
        }
        /// <summary>
        /// Restores the normal cursor after StartWaitCursor.
        /// </summary>
        private void settings_EndWaitCursor()
        {
            //Uvolnime, kursor je normalni
            Cursor.Current = Cursors.Default;
        }
        #endregion

        #region Klikani mysi na polozky v menu
        /// <summary>
        /// Acts on a main-menu index from a click or from Enter. An index of -1 (nothing hit) plays
        /// no sound and matches no branch.
        /// </summary>
        private void HandleMainMenu(int itemIndex)
        {
            // Only a real item plays the click.
            if (itemIndex >= 0)
                soundProvider.PlaySound(SoundProvider.SoundType.MenuClick);
            // The demo gating for item 0 is done by the callers before they reach this point.
            if (itemIndex == 0)
            {
                //Nova hra                
                settings_StartWaitCursor();

                // The background animation stops while a game is shown. PauseGame,
                // DisplayAchievements and the end of the tutorial restart it.
                timerAnimStates.Enabled = false;

                //Vypocitani pocatecniho obsahu cells podle modu
                Cell.FillCellsList(settings.GameMode);
                //Prvotni zmena hraci plochy kvuli prvni inicializaci hry
                game = new Game(settings.GamePlanSize, (int)(30 * DPI / 96), gameStatus, settings, soundProvider);
                // The drawer was built with no game, so it must receive every new Game object
                // explicitly.
                drawer.game = game;

                //Udalost prekresleni hry. (Vola se prekresleni hry pri animaci vyplnovani po skonceni hry (pri vyplnovani nezadouci))
                game.ReDrawGame += new Game.ReDrawGameHandler(game_ReDrawGame);
                
                
                // The same visible rectangle as in ResizeWindow, computed for the new game before
                // the first draw.
                game.ChangeWhatCellsAreVisible(new Rectangle(
                    -this.ClientRectangle.Width / 2,
                    -(this.ClientRectangle.Height - guiHitTest.BottomPanelHeight) / 2,
                    this.ClientRectangle.Width,
                    this.ClientRectangle.Height - guiHitTest.BottomPanelHeight), false);
                // Zoom and appear positions depend on the new game's geometry.
                drawer.RecalculateZoom();
                // Runs after the zoom recalculation, as in the tutorial setup.
                drawer.RecalculateGameAppearPos();

                //Ruzne druhy hracu
                for (int i = 0; i < 3; i++)
                {
                    // Copies the three player slots. An AI object is created only for computer
                    // slots, using the slot index as the WhoseIsType value.
                    game.PlayerType[i] = settings.PlayerType[i];
                    if (game.PlayerType[i] == GameObjects.Game.PlayerTypes.Computer)
                        game.ComputerAI[i] = new AI(game, (Cell.WhoseIsType)i);
                }
                
                // Begins play once players and AIs are in place.
                game.StartGame();
                // Repaints the screen, which now shows the new game.
                Invalidate();

                // Restores the cursor once setup is complete.
                settings_EndWaitCursor();
            }

            else if (itemIndex == 1)
            {
                //Pokracovat v partii
                timerAnimStates.Enabled = false;

                // Continues the Game object kept from the last pause.
                game.ResumeGame();
                // Repaints to show the resumed board.
                Invalidate();
            }

            else if (itemIndex == 2)
            {
                // Undo acts only when the settings allow it; otherwise the press just repaints.
                if (settings.CanUndoMove)
                {
                    timerAnimStates.Enabled = false;

                    //Zpatky o jeden krok
                    gameStatus.Status = GameStatus.StatusType.Active;
                    // The status is set to Active first, so the undone position is shown as live
                    // play.
                    game.UndoMove();
                }
                // Repaints in both cases.
                Invalidate();
            }
            else if (itemIndex == 3)
            {
                //Jak hrat
                //Nova hra, tutorial (stranky prepinane animovane thumbsy)
                int tmpSounds = settings.Sounds;
                // The sound setting is temporarily replaced during tutorial setup and restored to
                // its saved value at the end of this branch.
                settings.Sounds = 1;//Povolim zvuky

                // The background animation stops for the tutorial board.
                timerAnimStates.Enabled = false;

                //Vypocitani pocatecniho obsahu cells podle modu
                Cell.FillCellsList(0);
                //Prvotni zmena hraci plochy kvuli prvni inicializaci hry
                game = new Game(2, (int)(30 * DPI / 96), gameStatus, settings, soundProvider);
                // The tutorial always uses a 2-ring plan in mode 0 with the default scaled radius.
                drawer.game = game;

                //O tom to troch zarovna po y
                int bottomHeight = (int)(99 * DPI / 96);
                // The tutorial reserves its own bottom strip of 99 px (198 at 192 DPI). The plan
                // moves down by a fifth of the remaining height; for example, an 800 px client
                // gives (800 - 198) / 5 = 120.
                game.GamePlanShift.Y += (this.ClientRectangle.Height - bottomHeight) / 5;

                //Udalost prekresleni hry. (Vola se prekresleni hry pri animaci vyplnovani po skonceni hry (pri vyplnovani nezadouci))
                game.ReDrawGame += new Game.ReDrawGameHandler(game_ReDrawGame);


                // The visible region uses the tutorial strip height instead of the game's bottom
                // panel height.
                game.ChangeWhatCellsAreVisible(new Rectangle(
                    -this.ClientRectangle.Width / 2,
                    -(this.ClientRectangle.Height - bottomHeight) / 2,
                    this.ClientRectangle.Width,
                    this.ClientRectangle.Height - bottomHeight), false);
                // Zoom and appear positions are recalculated as for a new game.
                drawer.RecalculateZoom();
                // Runs after the zoom recalculation.
                drawer.RecalculateGameAppearPos();

                //Pouze lidsti hrac / hraci
                for (int i = 0; i < 3; i++)
                {
                    // All three slots are human, so no AI moves during the tutorial.
                    game.PlayerType[i] = GameObjects.Game.PlayerTypes.Player;
                }
                
                // Starts the game before the fixed starting cells are placed.
                game.StartGame();

                //Pridani pocatecnich 4 buněk, které jsou specifické pro Tutorial
                Cell nextStartCell = new Cell();
                // Four fixed cells are placed by grid index. Each OnTheMove assignment decides
                // whose turn it is for the following add.
                nextStartCell.GenerateLines(2, 1);
                // The first cell goes to grid index (1, 1).
                game.AddCellToIndex(new Point(1, 1), nextStartCell);
                // Sets the turn before the second add.
                game.OnTheMove = Cell.WhoseIsType.Player1;
                nextStartCell = new Cell();
                nextStartCell.GenerateLines(1, 0);
                // The second cell goes to grid index (0, 1).
                game.AddCellToIndex(new Point(0, 1), nextStartCell);
                // The third add is also made on Player1's turn.
                game.OnTheMove = Cell.WhoseIsType.Player1;
                nextStartCell = new Cell();
                nextStartCell.GenerateLines(3, 5);
                // The third cell goes to grid index (1, 0).
                game.AddCellToIndex(new Point(1, 0), nextStartCell);
                // The fourth cell is added on Player2's turn.
                game.OnTheMove = Cell.WhoseIsType.Player2;
                nextStartCell = new Cell();
                nextStartCell.GenerateLines(4, 0);
                // The fourth cell goes to grid index (3, 2).
                game.AddCellToIndex(new Point(3, 2), nextStartCell);

                // Page 0 shows the introduction text over this board.
                settings.TutorActivePage = 0;
                gameStatus.Status = GameStatus.StatusType.Tutorial;
                // Clearing these flags keeps the main menu from offering Resume or Undo for the
                // tutorial board.
                settings.CanUndoMove = false;
                settings.PlayingGameNow = false;
                // Restores the sound setting saved at the start of this branch.
                settings.Sounds = tmpSounds;
                Invalidate();
            }
            else if (itemIndex == 4)
            {
                //Dosazene cile, achievements
                gameStatus.Status = GameStatus.StatusType.Achievements;
                // Repaints to show the achievements screen.
                Invalidate();
            }
            else if (itemIndex == 5)
            {
                //Nastaveni jake parametry hry ma zvolit
                gameStatus.Status = GameStatus.StatusType.SettingsMenu;
                // The settings menu opens with its last item, Back to menu, highlighted.
                settingsMenu.SelectedItem = settingsMenu.Items.Count - 1;
                Invalidate();
            }
            else if (itemIndex == 6)
            {
                //Ukonceni aplikace
                //Pokud je to demo, tak napred display alert before end
                if (demoVersion)
                {
                    // The demo shows an alert first. The window closes only after that alert is
                    // confirmed in the DemoAlertBeforeEnd branch of the input handlers.
                    gameStatus.Status = GameStatus.StatusType.DemoAlertBeforeEnd;
                    Invalidate();
                    
                }
                else
                {                    
                    // The timer is stopped before the form closes.
                    timerAnimStates.Enabled = false;
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Handles a settings-menu index from a click or from Enter. In the demo, items 0–4 only
        /// show an alert. ChangeParameter still runs for them but returns without changing
        /// anything.
        /// </summary>
        private void HandleSettingsMenu(int itemIndex)
        {
            // Player types, plan size and mode are fixed in the demo; pressing one of them plays a
            // different sound and switches to the alert screen.
            if(itemIndex >= 0 && itemIndex <= 4 && settings.DemoVersion)
            {
                //4 prvni parametry v nabidce nastaveni nelze menit v demu
                //Display demo alert from settings
                soundProvider.PlaySound(SoundProvider.SoundType.AddedCellAI);
                // The alert screen returns to the settings menu when confirmed.
                gameStatus.Status = GameStatus.StatusType.DemoAlertFromSettings;
            }
            else if (itemIndex != 5 && itemIndex >= 0)
            {
                //ostatni zvuky zvuk z teto tady
                soundProvider.PlaySound(SoundProvider.SoundType.MenuClick);
            }
            //Azk na posledni item by se melo pak normalne zmackat

            if (itemIndex <= 6)
            {
                //Pokud je vybrana polozka, ktera ma parametry
                ChangeParameter(settingsMenu, itemIndex);
            }
            else if (itemIndex == 7)
            {
                //Item reprezentuje navrat do hlavni nabidky
                gameStatus.Status = GameStatus.StatusType.MainMenu;
            }
            // For the sound item, the click is played only after ChangeParameter has stored the
            // new Sounds value.
            if (itemIndex == 5)
            {
                // Played after the change for item 5, unlike the other items.
                soundProvider.PlaySound(SoundProvider.SoundType.MenuClick);
            }
        }

        /// <summary>
        /// Advances the item to its next option, wrapping to the first, and writes the result into
        /// settings. Every change is saved to disk immediately.
        /// </summary>
        private void ChangeParameter(MyMenu menu, int itemIndex)
        {
            
            // A -1 index comes from a click that missed every item.
            if (itemIndex == -1)
                return;

            // The item is looked up by index, so the index must be within the menu.
            MyMenu.MenuItem actItem = menu.Items[itemIndex];
            //Pokud polozka neobsahuje parametry, tak neni co menit
            if (actItem.Parameters.Count == 0)
                return;

            //azk clovek klikne na jeden ze tri zakladnich, tak pokud je v demu, tak nebude nic menit
            if (itemIndex >= 0 && itemIndex <= 4 && settings.DemoVersion)
            {
                // The demo gate is repeated here because keyboard Left/Right calls this method
                // directly, without passing through HandleSettingsMenu.
                return;
            }

            //Pokud je vyvolano zmacknuti -> zvetsim index o 1 (odcyklim)
            actItem.SelectedParameter = (actItem.SelectedParameter + 1) % actItem.Parameters.Count;
            
            // For player items, at most one player may be Off. For example, with [Player, Off,
            // Computer], pressing the third item turns Computer into Off; that makes two Off, so
            // it moves on to (2 + 1) % 3 = 0, Player.
            if (itemIndex <= 2)
            {
                //Zmena parametru pro hrace				
                settings.PlayerType[itemIndex] = (GameObjects.Game.PlayerTypes)actItem.SelectedParameter;

                //A jestlize jsou 2 hraci  Off, tak daj zpatky +1
                int offCount = 0;
                // Counts Off across all three slots after the change.
                for (int i = 0; i <= 2; i++)
                {
                    if (settings.PlayerType[i] == GameObjects.Game.PlayerTypes.Off)
                        offCount++;
                }

                // Two or more Off slots trigger one extra step.
                if (offCount > 1)
                {
                    // One extra step always moves off Off, because the next option after Off (2)
                    // wraps to Player (0).
                    actItem.SelectedParameter = (actItem.SelectedParameter + 1) % actItem.Parameters.Count;
                    // Stores the corrected option for this player slot.
                    settings.PlayerType[itemIndex] = (GameObjects.Game.PlayerTypes)actItem.SelectedParameter;
                }
            }

            // Option 0, 1 or 2 becomes size 2, 3 or 4.
            if (itemIndex == 3)
            {
                //Zmena velikost planu				
                settings.GamePlanSize = actItem.SelectedParameter + 2;
            }

            // The option index is the mode value.
            if (itemIndex == 4)
            {
                //Mod hry
                settings.GameMode = actItem.SelectedParameter;
            }

            // The option index is stored as the sound value.
            if (itemIndex == 5)
            {
                //Zvuky
                settings.Sounds = actItem.SelectedParameter;
            }

            // Once chosen here, the language is no longer taken from the culture on later starts.
            if (itemIndex == 6)
            {
                //Jazyk
                settings.Language = actItem.SelectedParameter;

                //A uz se nastavuje automaticky
                settings.LanguageSet = true;
            }

            // Saved on every change, so the file always mirrors the menu.
            settings.SaveSettings();
            // Repaints the menu with the new option.
            Invalidate();
        }


        /// <summary>
        /// Routes a press by screen state. Every path that does not return early ends with a
        /// repaint.
        /// </summary>
        private void Form1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {

            // During play, the press is classified by the hit tester: game plan, mode toggle,
            // zoom, or menu button.
            if (gameStatus.Status == GameStatus.StatusType.Active)
            {
                // Cleared first, so a press on a button cannot drive the drag and rotate code in
                // MouseMove and MouseUp.
                clickedOnGamePlan = false;
                // Each hit result has its own case.
                switch (guiHitTest.GetGameHitResult(e.X, e.Y))
                {
                    // A press on the board itself.
                    case HitEnums.HitResults.GamePlan:
                        // Converts window pixels to plan coordinates centered on the area above
                        // the bottom panel. For example, in a 480×640 client with an 82 px panel,
                        // the pixel (240, 279) becomes (0, 0).
                        Point clickedPoint = new Point(e.X - this.ClientSize.Width / 2, e.Y - (this.ClientSize.Height - guiHitTest.BottomPanelHeight) / 2);
                        // Grid index of the cell under the press; the range checks below guard the
                        // array access.
                        Point cellIndex = game.ReturnCellIndex(clickedPoint);
                        // Lets MouseMove and MouseUp act on this press.
                        clickedOnGamePlan = true;
                        // Rotation starts only in rotate mode, on a human turn, for an index
                        // inside the (2·LevelCells+1)-square grid, on an existing cell owned by
                        // nobody or by the current player. For example, LevelCells 2 allows
                        // indices 0..4.
                        if (game.OperationMode == Game.OperationModes.RotateCell &&
                            gameStatus.Status == GameStatus.StatusType.Active &&
                            game.PlayerType[(int)game.OnTheMove] == Game.PlayerTypes.Player &&
                            cellIndex.X >= 0 && cellIndex.Y >= 0 && cellIndex.X <= game.LevelCells * 2 && cellIndex.Y <= game.LevelCells * 2 &&
                            game.Cells[cellIndex.X, cellIndex.Y] != null &&
                            (
                                game.Cells[cellIndex.X, cellIndex.Y].WhoseIs == Cell.WhoseIsType.NoOne ||
                                game.Cells[cellIndex.X, cellIndex.Y].WhoseIs == game.OnTheMove)
                            )
                        {
                            //Tady by to nemuselo fungovat, azk nejsou dva touch inputy pamatovany
                            game.ClickOnPoint(clickedPoint);
                            // Drag is turned off so the following MouseMove events rotate the cell
                            // instead of panning.
                            game.DragDropTime = false;
                            // The plan does not pan during this press.
                            gameWillDrag = false;                            
                        }
                        else
                        {
                            // Any other press on the plan may become a pan; the pointer and the
                            // current shift are recorded as its origin.
                            lastMousePoint = new Point(e.X, e.Y);
                            // Snapshot that MouseMove adds offsets to.
                            lastGameShiftPoint = game.GamePlanShift;
                            // Allows a pan once the pointer moves past the threshold.
                            gameWillDrag = true;
                            // Reset so a release without movement counts as a click.
                            mouseMoved = false;
                        }
                        // Ends handling of the game-plan press.
                        break;
                    // Switches between moving the plan and rotating cells.
                    case HitEnums.HitResults.RotateMoveButton:
                        // Plays the click before the mode changes.
                        soundProvider.PlaySound(SoundProvider.SoundType.MenuClick);
                        // Toggles the operation mode and repaints.
                        RotateMoveChange();
                        // Ends handling of the mode button.
                        break;
                    // Zooms in one step.
                    case HitEnums.HitResults.ZoomIN:
                        // The click sound comes first.
                        soundProvider.PlaySound(SoundProvider.SoundType.MenuClick);
                        // The zoom is limited by the cell radius.
                        ZoomIn();
                        // Ends handling of zoom in.
                        break;
                    // Zooms out one step.
                    case HitEnums.HitResults.ZoomOUT:
                        // The click sound comes first.
                        soundProvider.PlaySound(SoundProvider.SoundType.MenuClick);
                        // The zoom is limited by the cell radius.
                        ZoomOut();
                        // Ends handling of zoom out.
                        break;
                    // Pauses the game and returns to the main menu.
                    case HitEnums.HitResults.MenuButton:
                        // The click sound comes first.
                        soundProvider.PlaySound(SoundProvider.SoundType.MenuClick);
                        // Leaves the Game object in place so it can be resumed.
                        PauseGame();
                        // Ends handling of the menu button.
                        break;
                    // Presses that hit nothing do nothing.
                    default:
                        // No action.
                        break;
                }
            }
            else if (gameStatus.Status == GameStatus.StatusType.MainMenu)
            {
                //Pokud byl ukazovan v menu a kliklo se tak skonci - tady jen nastavim flag, protoze menu bude ukazovano az po uvolneni tlacitka mysi
                wasDisplayedMenu = true;
                // -1 when the press hits no item. The highlight follows the press either way.
                int selectedItem = guiHitTest.GetMenuItemIndex(e.X, e.Y, mainMenu);
                // Keeps the keyboard highlight on the pressed item.
                mainMenu.SelectedItem = selectedItem;
                
                //Demo dela mezi skutecnou hrou a demem inverzni pristup
                if (demoVersion && selectedItem == 0)
                {
                    //Tlacitko new game je nyni demovany
                    //Nastavit status, kdyz vykresli to, tak rovnou provede korektni zacatek hry
                    if(!firstRunNewGame)
                    {
                        // A second or later New game in the demo goes to the alert screen.
                        // Confirming it calls HandleMainMenu(0).
                        gameStatus.Status = GameStatus.StatusType.DemoAlertFromMenu;
                        // The click sound for the alert.
                        soundProvider.PlaySound(SoundProvider.SoundType.MenuClick);
                        // Repaints to show the alert.
                        Invalidate();
                        // Returns before HandleMainMenu, so no game starts yet.
                        return;
                    }
                    // Cleared on the first New game, so only that one skips the alert.
                    firstRunNewGame = false;
                }
                // This may switch Status to Active while the button is still down;
                // wasDisplayedMenu keeps the release from counting as a board click.
                HandleMainMenu(selectedItem);
                
            }
            else if (gameStatus.Status == GameStatus.StatusType.DemoAlertFromMenu)
            {
                // Only a press on the alert's hit area confirms it; the status is first returned
                // to MainMenu, and New game then starts.
                if (guiHitTest.GetDemoAlertHitResult(e.X, e.Y))
                {
                    // Set back before the new game is built.
                    gameStatus.Status = GameStatus.StatusType.MainMenu;
                    //Korekce jako by hra skocila do new game primo a ne pres demo alert
                    HandleMainMenu(0);
                }
            }
            else if (gameStatus.Status == GameStatus.StatusType.SettingsMenu)
            {
                // The index may be -1; HandleSettingsMenu and ChangeParameter tolerate it.
                int itemIndex = guiHitTest.GetMenuItemIndex(e.X, e.Y, settingsMenu);
                // The highlight follows the press.
                settingsMenu.SelectedItem = itemIndex;
                // Acts on the item, or on -1 by doing nothing.
                HandleSettingsMenu(itemIndex);
                
            }
            else if (gameStatus.Status == GameStatus.StatusType.DemoAlertFromSettings)
            {
                // Confirming the alert returns to the settings menu.
                if (guiHitTest.GetDemoAlertHitResult(e.X, e.Y))
                {
                    // The settings menu is shown again.
                    gameStatus.Status = GameStatus.StatusType.SettingsMenu;
                    // The click sound on returning.
                    soundProvider.PlaySound(SoundProvider.SoundType.MenuClick);
                }
            }
            else if (gameStatus.Status == GameStatus.StatusType.DemoAlertBeforeEnd)
            {
                // Confirming the exit alert closes the window.
                if (guiHitTest.GetDemoAlertHitResult(e.X, e.Y))
                {
                    //Je potreba jeste prehrat zvuk menu jeste pred timto - protoze okno se zavre
                    soundProvider.PlaySound(SoundProvider.SoundType.MenuClick);                                        
                    // The background timer is stopped before closing.
                    this.timerAnimStates.Enabled = false;
                    // Closes the form.
                    this.Close();
                }
            }
            else if (gameStatus.Status == GameStatus.StatusType.Achievements)
            {
                //Dosazene cile
                int itemIndex = guiHitTest.GetMenuItemIndex(e.X, e.Y, settingsMenu);
                // The achievements screen reuses the settings menu's layout; a press on its last
                // item, Back to menu, leaves the screen.
                if (itemIndex == settingsMenu.Items.Count - 1)
                {
                    //Pokud bylo kliknuto na tlacitko Back to menu
                    soundProvider.PlaySound(SoundProvider.SoundType.MenuClick);
                    // Returns to the main menu.
                    gameStatus.Status = GameStatus.StatusType.MainMenu;
	                // Repaints to show it.
	                Invalidate();
                }
                else
                {

                    // Otherwise the press is tested against the one-item reset menu, where index 0
                    // is the reset button.
                    itemIndex = guiHitTest.GetMenuItemIndex(e.X, e.Y, settings.ResetButton);

                    // A press on the reset button.
                    if (itemIndex == 0)
                    {
                        //kliklo se na tlacitko reset achievments                    
                        soundProvider.PlaySound(SoundProvider.SoundType.MenuClick);
                        // Clears the score and game counters for all three players and saves them
                        // at once.
                        for (int i = 0; i < 3; i++)
                        {
                            // The best score for this player goes to zero.
                            settings.MaxScore[i] = 0;
                            // The average score for this player goes to zero.
                            settings.AverageScore[i] = 0;
                            // The finished-game count for this player goes to zero.
                            settings.FinishedGames[i] = 0;
                            // The won-game count for this player goes to zero.
                            settings.WonGames[i] = 0;
                        }

                        // The reset is written to disk immediately.
                        settings.SaveSettings();
                        // Repaints the cleared counters.
                        Invalidate();
                    }
                    else
                    {
                        // Otherwise the press selects an achievement star through a hit test sized
                        // by the star bitmap. The click sounds only when the selection actually
                        // changes.
                        int lastAchievSelectedStar = settings.AchievSelectedStar;
                        // Stores the star found under the press.
                        settings.AchievSelectedStar = guiHitTest.GetAchievHitResult(e.X, e.Y, drawer.bmpStar.Width, drawer.bmpStar.Height);

                        // Compares the new star with the previous one.
                        if (lastAchievSelectedStar != settings.AchievSelectedStar)
                        {
                            // The click sounds for a new selection only.
                            soundProvider.PlaySound(SoundProvider.SoundType.MenuClick);
                        }
                        // Repaints the selection.
                        Invalidate();
                    }
                }
            }
            else if (gameStatus.Status == GameStatus.StatusType.Tutorial)
            {
                //Udalosti pro Tutorial

                int bottomHeight = (int)(99 * DPI / 96);
                //Pokud je kliknuto pod, jen potvrdi stranku
                if (e.Y >= this.ClientRectangle.Height - bottomHeight)
                {
                    // A press in the bottom strip (99 px, 198 at 192 DPI) turns the tutorial page.
                    ChangeTutorPage();
                }
                else
                {
                    //Tady bude udalost, kterou tutorial nahraje

                    if (settings.TutorCanAdd)
                    {
                        // On pages 1 and 2 the player may place one cell. Once a placement
                        // succeeds, TutorCanAdd is cleared and no more cells can be added.
                        if (settings.TutorActivePage == 1 || settings.TutorActivePage == 2)
                        {
                            //Stranky 1 a 2
                            Game.ClickedType result = game.ClickOnPoint(new Point(e.X - this.ClientSize.Width / 2, e.Y - (this.ClientSize.Height - bottomHeight) / 2));
                            // Only a successful placement clears the flag; a missed click lets the
                            // player try again.
                            if (result == Game.ClickedType.CellAdded)
                            {
                                //Prida se prvni novy cell, az se udela posledni strana Tutorialu, tak smaz tento flag
                                settings.TutorCanAdd = false;
                            }
                        }
                    }
                    // On pages 3 and 4 a press starts rotating a cell, following the same rules as
                    // in play.
                    if (settings.TutorActivePage == 3 || settings.TutorActivePage == 4)
                    {
                        //Stranky 3 a 4
                        Point clickedPoint = new Point(e.X - this.ClientSize.Width / 2, e.Y - (this.ClientSize.Height - bottomHeight) / 2);
                        // Grid index of the cell under the press.
                        Point cellIndex = game.ReturnCellIndex(clickedPoint);
                        // Lets the tutorial branches of MouseMove and MouseUp act on this press.
                        clickedOnGamePlan = true;
                        // The turn is forced to Player1 on every press, so the learner always acts
                        // as red whatever the previous adds changed.
                        game.OnTheMove = Cell.WhoseIsType.Player1;
                        // Only unowned cells and Player1's cells can be rotated, within the grid
                        // bounds.
                        if (cellIndex.X >= 0 && cellIndex.Y >= 0 && cellIndex.X <= game.LevelCells * 2 && cellIndex.Y <= game.LevelCells * 2 &&
                            game.Cells[cellIndex.X, cellIndex.Y] != null &&
                            (
                                game.Cells[cellIndex.X, cellIndex.Y].WhoseIs == Cell.WhoseIsType.NoOne ||
                                game.Cells[cellIndex.X, cellIndex.Y].WhoseIs == Cell.WhoseIsType.Player1)
                            )
                        {
                            //Tady by to nemuselo fungovat, azk nejsou dva touch inputy pamatovany
                            game.ClickOnPoint(clickedPoint);
                            // Drag is turned off so the following motion rotates the cell.
                            game.DragDropTime = false;
                            // The plan does not pan during this press.
                            gameWillDrag = false;
                        }
                    }

                }
            }
            else if (gameStatus.Status == GameStatus.StatusType.EndOfGameMenu)
            {
                //Po skonceni hry jde do achievementu
                soundProvider.PlaySound(SoundProvider.SoundType.MenuClick);
                // After a finished game, any press opens the achievements screen, and the main
                // menu highlight returns to New game.
                mainMenu.SelectedItem = 0;
                // Also drops the finished Game and restarts the background animation.
                DisplayAchievements();
            }
            // Repaints after every press that did not return early.
            Invalidate();
        }

        /// <summary>
        /// Pointer motion matters only with a button held, and only for presses that started on the
        /// plan.
        /// </summary>
        private void Form1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // In play, motion either rotates a cell or pans the plan.
            if (gameStatus.Status == GameStatus.StatusType.Active)
            {
                // Motion without a button, or from a press that missed the plan, is ignored.
                if (e.Button != MouseButtons.None && clickedOnGamePlan)
                {
                    // While a cell is being rotated on a human turn, it turns toward the pointer.
                    if (game.RotateTime && game.PlayerType[(int)game.OnTheMove] == Game.PlayerTypes.Player)
                    {
                        //Rotace nejedne celulky                        
                        game.RotateCellToDirection(new Point(e.X - this.ClientSize.Width / 2, e.Y - (this.ClientSize.Height - guiHitTest.BottomPanelHeight) / 2));
                        // Repaints the turning cell.
                        Invalidate();
                    }
                    else
                    {

                        //Rotace celeho planu

                        bool mouseMovedOnly = false;
                        //Kontrola minimalni delky pri drganeni (ve finalni fixaci)
                        float dist = (float)Math.Sqrt(Math.Pow(e.X - lastMousePoint.X, 2) + Math.Pow(e.Y - lastMousePoint.Y, 2));
                        // Motion up to 6 px (12 at 192 DPI) from the press point does not pan. For
                        // example, a 5,5 offset is about 7.07 px, which pans at 96 DPI but not at
                        // 192.
                        if (dist <= 6 * DPI / 96)
                            mouseMovedOnly = true;

                        // Panning needs both a press that allowed it and motion past the
                        // threshold.
                        if (gameWillDrag && !mouseMovedOnly)
                        {
                            //Pokud se pohnulo o vice nez 6 pixelu, tak se povoli drag
                            game.DragDropTime = true;
                            // The new shift is the snapshot plus the total pointer offset. For
                            // example, a snapshot of (10, -20) and a pointer moved from (100, 100)
                            // to (130, 90) give (40, -30).
                            game.GamePlanShift = new Point(lastGameShiftPoint.X + (e.X - lastMousePoint.X), lastGameShiftPoint.Y + (e.Y - lastMousePoint.Y));
                            // Tells MouseUp that this press was a drag.
                            mouseMoved = true;
                            // Repaints the moved plan.
                            Invalidate();
                        }
                    }
                }
            }
            else if (gameStatus.Status == GameStatus.StatusType.Tutorial)
            {
                // The tutorial layout uses its own bottom strip height.
                int bottomHeight = (int)(99 * DPI / 96);
                // Only motion with a button held matters.
                if (e.Button != MouseButtons.None)
                {
                    // Only the rotation pages react to motion.
                    if (settings.TutorActivePage == 3 || settings.TutorActivePage == 4)
                    {
                        // Turns the cell only after a press has started a rotation.
                        if (game.RotateTime)
                        {
                            //Rotace nejedne celulky                        
                            game.RotateCellToDirection(new Point(e.X - this.ClientSize.Width / 2, e.Y - (this.ClientSize.Height - bottomHeight) / 2));
                            // Repaints the turning cell.
                            Invalidate();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Completes a drag, a rotation or a click. It ignores the release that follows a main-menu
        /// press and releases from presses that missed the plan.
        /// </summary>
        private void Form1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Both flags come from the matching MouseDown.
            if (gameStatus.Status == GameStatus.StatusType.Active && !wasDisplayedMenu && clickedOnGamePlan)
            {
                // A finished pan: the visible region is recomputed for the new shift before the
                // drag flags are cleared.
                if (game.DragDropTime && mouseMoved)
                {
                    //Timto se zmeni rozmer souradnic, na kterych se bude hrat kvuli ktere plochy se hledaji dane bunky aj.
                    game.ChangeWhatCellsAreVisible(new Rectangle(
                            -this.ClientRectangle.Width / 2,
                            -(this.ClientRectangle.Height - guiHitTest.BottomPanelHeight) / 2,
                            this.ClientRectangle.Width,
                            this.ClientRectangle.Height - guiHitTest.BottomPanelHeight), false);
                    // Leaves drag mode after the pan.
                    game.DragDropTime = false;
                    // The next press must allow panning again.
                    gameWillDrag = false;
                    // The next release is not taken as a drag.
                    mouseMoved = false;
                    // Repaints after the pan.
                    Invalidate();
                    // Returns before the flag reset at the end of this method.
                    return;
                }
                else if (game.RotateTime && game.PlayerType[(int)game.OnTheMove] == Game.PlayerTypes.Player)
                {
                    // Finishes the rotation at the release point, on a human turn only.
                    game.EndRotate(new Point(e.X - this.ClientSize.Width / 2, e.Y - (this.ClientSize.Height - guiHitTest.BottomPanelHeight) / 2));
                    // Repaints the finished rotation.
                    Invalidate();
                    // Returns before the flag reset at the end of this method.
                    return;
                }
                else if (!mouseMoved)
                {
                    // A release without panning is a click on the board. The game decides what it
                    // does at that point.
                    game.ClickOnPoint(new Point(e.X - this.ClientSize.Width / 2, e.Y - (this.ClientSize.Height - guiHitTest.BottomPanelHeight) / 2));
                    // Repaints after the click.
                    Invalidate();
                }

            }
            else if (gameStatus.Status == GameStatus.StatusType.Tutorial && clickedOnGamePlan)
            {
                // The tutorial layout uses its own bottom strip height.
                int bottomHeight = (int)(99 * DPI / 96);
                //Stranky 3 a 4
                if (settings.TutorActivePage == 3 || settings.TutorActivePage == 4)
                {
                    // Acts only when the press started a rotation.
                    if (game.RotateTime)
                    {
                        //Rotace nejedne celulky
                        game.PlayerLastCellIndex[(int)Cell.WhoseIsType.Player1] = game.CellToRotate.GameIndex;
                        // Finishes the rotation at the release point.
                        game.EndRotate(new Point(e.X - this.ClientSize.Width / 2, e.Y - (this.ClientSize.Height - bottomHeight) / 2));
                        // Repaints the result.
                        Invalidate();
                        // Returns before the flag reset at the end of this method.
                        return;
                    }
                }

            }
            // Runs only when no branch above returned early.
            wasDisplayedMenu = false;
            // Cleared together with wasDisplayedMenu.
            clickedOnGamePlan = false;
        }

        /// <summary>
        /// Keyboard equivalents for each screen state.
        /// </summary>
        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {           
            //Klavesove ovladani
            if (gameStatus.Status == GameStatus.StatusType.Active)
            {
                //V prubehu hry
                Keys key = e.KeyCode;

                // In play: Up and Down zoom, Left and Right toggle the operation mode, Enter
                // pauses.
                switch (key)
                {
                    // Down zooms out.
                    case Keys.Down:
                        //Zoom out
                        ZoomOut();
                        // Ends the Down case.
                        break;                        
                    // Left toggles the operation mode.
                    case Keys.Left:
                        //Rotackni move
                        RotateMoveChange();
                        // Ends the Left case.
                        break;
                    // Right toggles the mode the same way as Left.
                    case Keys.Right:
                        //Rotackni move
                        RotateMoveChange();
                        // Ends the Right case.
                        break;
                    // Up zooms in.
                    case Keys.Up:
                        //Zoom in
                        ZoomIn();
                        // Ends the Up case.
                        break;
                    // Enter pauses the game.
                    case Keys.Enter:
                        //Enter je pro pause game (bez animace, bez gui efektu)
                        PauseGame();
                        // Ends the Enter case.
                        break;
                    // Other keys do nothing.
                    default:
                        // No action.
                        break;
                }
            }
            else if (gameStatus.Status == GameStatus.StatusType.MainMenu)
            {
                //V menu
                Keys key = e.KeyCode;

                // Main-menu navigation.
                switch (key)
                {
                    // Right does nothing in the main menu.
                    case Keys.Right:
                        // No action.
                        break;
                    // Moves down with wraparound, skipping inactive items. For example, from 0
                    // with Resume and Undo inactive, the selection lands on 3. A selection of -1
                    // left by a missed click moves to 0.
                    case Keys.Down:
                        //Dole - zmena, o jeden index vice jestli tam je                        
                        do
                        {
                            // The modulo wraps the last item back to the first.
                            mainMenu.SelectedItem = (mainMenu.SelectedItem + 1) % (mainMenu.Items.Count);
                        } while ((!mainMenu.Items[mainMenu.SelectedItem].IsActive));
                        // Repaints the new highlight.
                        Invalidate();
                        // Ends the Down case.
                        break;
                    // Moves up the same way, wrapping from the first item to the last.
                    case Keys.Up:
                        // Skips inactive items on the way up.
                        do
                        {
                            // Moves up one item.
                            mainMenu.SelectedItem -= 1;
                            // Wraps below 0 to the last item.
                            if (mainMenu.SelectedItem < 0)
                                mainMenu.SelectedItem = mainMenu.Items.Count - 1;
                        } while ((!mainMenu.Items[mainMenu.SelectedItem].IsActive));
                        // Repaints the new highlight.
                        Invalidate();
                        // Ends the Up case.
                        break;
                    // Enter uses the same demo gate as a click on New game.
                    case Keys.Enter:
                        // Ignores Enter when nothing is selected.
                        if (mainMenu.SelectedItem != -1)
                        {
                            // Applies the demo rule to New game only.
                            if (demoVersion && mainMenu.SelectedItem == 0)
                            {
                                //Tlacitko new game je nyni demovany
                                //Nastavit status, kdyz vykresli to, tak rovnou provede korektni zacatek hry
                                if (!firstRunNewGame)
                                {
                                    // A later New game in the demo goes to the alert screen.
                                    gameStatus.Status = GameStatus.StatusType.DemoAlertFromMenu;
                                    // The click sound for the alert.
                                    soundProvider.PlaySound(SoundProvider.SoundType.MenuClick);
                                    // Repaints to show the alert.
                                    Invalidate();
                                    // Returns before HandleMainMenu, so no game starts yet.
                                    return;
                                }
                                // Only the first New game skips the alert.
                                firstRunNewGame = false;
                            }
                            // Acts on the highlighted item.
                            HandleMainMenu(mainMenu.SelectedItem);
                        }
                        // Ends the Enter case.
                        break;
                }
            }
            else if (gameStatus.Status == GameStatus.StatusType.DemoAlertFromMenu)
            {
               
                // Any arrow key or Enter confirms the alert and starts the new game.
                if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up || e.KeyCode == Keys.Left || e.KeyCode == Keys.Right ||e.KeyCode == Keys.Enter)
                {
                    // Restores the main menu status before the game is built.
                    gameStatus.Status = GameStatus.StatusType.MainMenu;
                    //Korekce jako by hra skocila do new game primo a ne pres demo alert
                    HandleMainMenu(0);
                }
                
            }
            else if (gameStatus.Status == GameStatus.StatusType.SettingsMenu)
            {
                //V menu
                Keys key = e.KeyCode;

                // Settings-menu navigation, following the same wraparound rules as the main menu.
                switch (key)
                {
                    // Down moves to the next item, skipping inactive ones.
                    case Keys.Down:
                        //Dole - zmena, o jeden index vice jestli tam je                        
                        do
                        {
                            // The modulo wraps the last item back to the first.
                            settingsMenu.SelectedItem = (settingsMenu.SelectedItem + 1) % (settingsMenu.Items.Count);
                        } while ((!settingsMenu.Items[settingsMenu.SelectedItem].IsActive));
                        // Repaints the new highlight.
                        Invalidate();
                        // Ends the Down case.
                        break;
                    // Up moves to the previous item, skipping inactive ones.
                    case Keys.Up:
                        // Repeats until an active item is found.
                        do
                        {
                            // Moves up one item.
                            settingsMenu.SelectedItem -= 1;
                            // Wraps below 0 to the last item.
                            if (settingsMenu.SelectedItem < 0)
                                settingsMenu.SelectedItem = settingsMenu.Items.Count - 1;
                        } while ((!settingsMenu.Items[settingsMenu.SelectedItem].IsActive));
                        // Repaints the new highlight.
                        Invalidate();
                        // Ends the Up case.
                        break;
                    // Enter acts like a click on the highlighted item.
                    case Keys.Enter:
                        // Ignores Enter when nothing is selected.
                        if (settingsMenu.SelectedItem != -1)
                        {
                            //Vybrani itemu nabidky
                            HandleSettingsMenu(settingsMenu.SelectedItem);
                        }
                        // Repaints after Enter.
                        Invalidate();
                        // Ends the Enter case.
                        break;
                    // Both Right and Left step the option forward, because ChangeParameter only
                    // cycles forward. Item 7 (Back to menu) is excluded.
                    case Keys.Right:
                        //Zmenseni parametru
                        if (settingsMenu.SelectedItem != -1 && settingsMenu.SelectedItem <= 6)
                        {
                            // Steps the highlighted item's option.
                            ChangeParameter(settingsMenu, settingsMenu.SelectedItem);
                        }
                        // Repaints the changed option.
                        Invalidate();
                        // Ends the Right case.
                        break;
                    // Left advances the option in the same direction as Right.
                    case Keys.Left:
                        //Zvetseni parametru
                        if (settingsMenu.SelectedItem != -1 && settingsMenu.SelectedItem <= 6)
                        {
                            // The same forward step as for Right.
                            ChangeParameter(settingsMenu, settingsMenu.SelectedItem);
                        }
                        // Repaints the changed option.
                        Invalidate();
                        // Ends the Left case.
                        break;
                }
            }
            else if (gameStatus.Status == GameStatus.StatusType.DemoAlertFromSettings)
            {
                // Any arrow key or Enter returns from the demo alert to the settings menu.
                if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up || e.KeyCode == Keys.Left || e.KeyCode == Keys.Right ||e.KeyCode == Keys.Enter)
                {
                    // The settings menu is shown again.
                    gameStatus.Status = GameStatus.StatusType.SettingsMenu;
                    // The click sound on returning.
                    soundProvider.PlaySound(SoundProvider.SoundType.MenuClick);
                }
            }
            else if (gameStatus.Status == GameStatus.StatusType.DemoAlertBeforeEnd)
            {
                // Any arrow key or Enter confirms the exit alert.
                if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up || e.KeyCode == Keys.Left || e.KeyCode == Keys.Right ||e.KeyCode == Keys.Enter)
                {
                    //Je potreba jeste prehrat zvuk menu jeste pred timto - protoze okno se zavre
                    soundProvider.PlaySound(SoundProvider.SoundType.MenuClick);                                        
                    // The background timer is stopped before closing.
                    this.timerAnimStates.Enabled = false;
                    // Closes the form.
                    this.Close();
                }
            }
            else if (gameStatus.Status == GameStatus.StatusType.EndOfGameMenu)
            {
                //Po skonceni hry jde do achievementu - jako v menu
                if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up || e.KeyCode == Keys.Left || e.KeyCode == Keys.Right || e.KeyCode == Keys.Enter)
                {
                    // Any arrow key or Enter leaves the end-of-game screen for the achievements
                    // screen.
                    mainMenu.SelectedItem = 0;
                    // Drops the finished game and restarts the background animation.
                    DisplayAchievements();
                }
            }
            else if (gameStatus.Status == GameStatus.StatusType.Tutorial)
            {
                //V menu
                Keys key = e.KeyCode;

                // Every arrow key and Enter turn the tutorial page; the page count is handled in
                // ChangeTutorPage.
                switch (key)
                {
                    // Down turns the page.
                    case Keys.Down:
                    // Up turns the page.
                    case Keys.Up:
                    // Left turns the page.
                    case Keys.Left:
                    // Right turns the page.
                    case Keys.Right:
                        // Enter turns the page.
                        case Keys.Enter:
                        // Turns to the next page.
                        ChangeTutorPage();
                        // Ends the page-turn cases.
                        break;
                    
                }
            }
            else if (gameStatus.Status == GameStatus.StatusType.Achievements)
            {
                //Dosazene cile
                Keys key = e.KeyCode;

                // On the achievements screen, Enter goes back and the arrows move the star
                // selection with wraparound.
                switch (key)
                {
                    // Enter returns to the main menu.
                    case Keys.Enter:
                        // Leaves the achievements screen.
                        gameStatus.Status = GameStatus.StatusType.MainMenu;
                        // Repaints the main menu.
                        Invalidate();
                        // Ends the Enter case.
                        break;
                    // Left moves the selection back one star.
                    case Keys.Left:
                        // Adding Length - 1 steps back without going negative. For example, if
                        // Length were 25, star 0 becomes 24.
                        settings.AchievSelectedStar = (settings.AchievSelectedStar + settings.Achievements.Length - 1) % (settings.Achievements.Length);
                        // Repaints the selection.
                        Invalidate();
                        // Ends the Left case.
                        break;
                    // Up moves back one star, the same as Left.
                    case Keys.Up:
                        // The same backward step as Left.
                        settings.AchievSelectedStar = (settings.AchievSelectedStar + settings.Achievements.Length - 1) % (settings.Achievements.Length);
                        // Repaints the selection.
                        Invalidate();
                        // Ends the Up case.
                        break;
                    // Right moves forward one star.
                    case Keys.Right:
                        // Moves forward and wraps from the last star to 0.
                        settings.AchievSelectedStar = (settings.AchievSelectedStar + 1) % (settings.Achievements.Length);
                        // Repaints the selection.
                        Invalidate();
                        // Ends the Right case.
                        break;
                    // Down moves forward, the same as Right.
                    case Keys.Down:
                        // The same forward step as Right.
                        settings.AchievSelectedStar = (settings.AchievSelectedStar + 1) % (settings.Achievements.Length);
                        // Repaints the selection.
                        Invalidate();
                        // Ends the Down case.
                        break;
                }
            }
        }

        //Zda se jedna o otaceni nebo pohyb hry
        private void RotateMoveChange()
        {
            // Toggles between the two operation modes. MouseDown only starts rotations while
            // RotateCell is active.
            if (game.OperationMode == Game.OperationModes.MovePlan)
                game.OperationMode = Game.OperationModes.RotateCell;
            else
                game.OperationMode = Game.OperationModes.MovePlan;
            // Repaints to show the new mode.
            Invalidate();
        }

        /// <summary>
        /// Shown after a finished game: the background animation restarts, Resume and Undo are
        /// disabled, and the Game object with its timers is dropped.
        /// </summary>
        private void DisplayAchievements()
        {
            //Zobrazi se cile hracovi
            gameStatus.Status = GameStatus.StatusType.Achievements;
            // Restarts the background animation.
            timerAnimStates.Enabled = true;
            // Undo is no longer possible after a finished game.
            settings.CanUndoMove = false;
            // With no game in progress, Resume is disabled.
            settings.PlayingGameNow = false;
            // Stops and drops the finished game.
            DestroyGameObject();
            // Repaints the achievements screen.
            Invalidate();
        }

        /// <summary>
        /// Keeps the Game object alive so that Resume can continue it.
        /// </summary>
        private void PauseGame()
        {
            //De se do pauzy
            game.PauseGame();
            // Restarts the background animation for the menu.
            timerAnimStates.Enabled = true;
            // The menu opens with Resume highlighted, ready for Enter.
            mainMenu.SelectedItem = 1;
            // Repaints the menu.
            Invalidate();
        }

        /// <summary>
        /// Zooms in only while the radius, normalized to 96 DPI, is below 90. The radius grows by a
        /// factor of 1.17, and the pan shift is scaled by the same factor so the point at the
        /// plan's center stays in place.
        /// </summary>
        private void ZoomIn()
        {
            //Zoom je omezen minimalne na vzdalenost 10px / 90 px od nuly
            if (game.CProps.Radius * 96 / DPI < 90)
            {
                // Zoom factor per step.
                float zoomOnClickCoef = 1.17f;

                // Rounded to the nearest integer. For example, radius 60 at 192 DPI (30
                // normalized) becomes 70.
                int nextRadius = Convert.ToInt32(game.CProps.Radius * zoomOnClickCoef);
                
                //Shift plocha
                double xShift = game.GamePlanShift.X * zoomOnClickCoef;
                // Scales the shift by the same factor.
                double yShift = game.GamePlanShift.Y * zoomOnClickCoef;
                // Truncates toward zero; for example, a shift of (100, -50) becomes (117, -58).
                game.GamePlanShift = new Point((int)xShift, (int)yShift);
                // Applies the new radius to the cell geometry.
                game.CProps.Change(nextRadius, 0);

                // The animation start position depends on the new radius and shift.
                game.RecalculateAnimFirstCellPosition();
                // During a computer or remote rotation, the rotating cell's geometry is resized as
                // well, keeping the remaining angle.
                if (game.RotateTime)
                {
                    if (game.PlayerType[(int)game.OnTheMove] == Game.PlayerTypes.Computer ||
                        game.PlayerType[(int)game.OnTheMove] == Game.PlayerTypes.RemotePlayer)
                    {
                        // The angle passed is the rotation angle minus its countdown.
                        game.RotateCProps.Change(nextRadius, game.RemoteRotateAngle - game.RemoteRotateCountdown);
                    }
                }
            }
            // Runs even when the limit blocked the zoom, so the view always refreshes.
            game.ChangeWhatCellsAreVisible(true);
            // Keeps the drawer's zoom in step with the radius.
            drawer.RecalculateZoom();
            // Repaints at the new zoom.
            Invalidate();
        }

        /// <summary>
        /// Zooms out only while the normalized radius is above 16. The radius and the shift are
        /// divided by 1.17.
        /// </summary>
        private void ZoomOut()
        {
            //Zoom je omezen minimalne na vzdalenost 10px / 90 px od nuly
            if (game.CProps.Radius * 96 / DPI > 16)
            {
                // Zoom factor per step.
                float zoomOnClickCoef = 1.17f;
                // For example, 60 / 1.17 = 51.28, which rounds to 51.
                int nextRadius = Convert.ToInt32(game.CProps.Radius / zoomOnClickCoef);

                //Shift plocha
                double xShift = game.GamePlanShift.X / zoomOnClickCoef;
                // Scales the shift by the same factor.
                double yShift = game.GamePlanShift.Y / zoomOnClickCoef;
                // Truncates the scaled shift toward zero.
                game.GamePlanShift = new Point((int)xShift, (int)yShift);

                // Applies the new radius to the cell geometry.
                game.CProps.Change(nextRadius, 0);
                // The animation start position depends on the new radius and shift.
                game.RecalculateAnimFirstCellPosition();
                // A running computer or remote rotation is resized in the same way.
                if (game.RotateTime)
                {
                    if (game.PlayerType[(int)game.OnTheMove] == Game.PlayerTypes.Computer ||
                        game.PlayerType[(int)game.OnTheMove] == Game.PlayerTypes.RemotePlayer)
                    {
                        // The angle passed is the rotation angle minus its countdown.
                        game.RotateCProps.Change(nextRadius, game.RemoteRotateAngle - game.RemoteRotateCountdown);
                    }
                }
            }
            // Runs even when the limit blocked the zoom.
            game.ChangeWhatCellsAreVisible(true);
            // Keeps the drawer's zoom in step with the radius.
            drawer.RecalculateZoom();
            // Repaints at the new zoom.
            Invalidate();
        }

        /// <summary>
        /// Advances the tutorial one page and prepares the board for that page. Past the last page,
        /// it returns to the main menu.
        /// </summary>
        private void ChangeTutorPage()
        {
            // The click is played before the sound setting is temporarily replaced.
            soundProvider.PlaySound(SoundProvider.SoundType.MenuClick);
            // The current setting is saved so it can be restored at the end.
            int tmpSounds = settings.Sounds;
            // Temporarily replaced while the page is built.
            settings.Sounds = 1;//Povolim zvuky
            
            // Leaving page 0 replaces the board with a fresh 2-ring game without the fixed
            // starting cells, so the player builds from an empty plan.
            if (settings.TutorActivePage == 0)
            {
                //Reset pri prichodu na stranku 1 z 0

                //Vypocitani pocatecniho obsahu cells podle modu
                Cell.FillCellsList(0);
                //Prvotni zmena hraci plochy kvuli prvni inicializaci hry

                DestroyGameObject();

                // Built with the same plan size and radius as the first tutorial board.
                game = new Game(2, (int)(30 * DPI / 96), gameStatus, settings, soundProvider);
                // The drawer must receive the new board.
                drawer.game = game;

                //O tom to troch zarovna po y
                int bottomHeight = (int)(99 * DPI / 96);


                //Udalost prekresleni hry. (Vola se prekresleni hry pri animaci vyplnovani po skonceni hry (pri vyplnovani nezadouci))
                game.ReDrawGame += new Game.ReDrawGameHandler(game_ReDrawGame);

                // The visible region is computed with the tutorial strip height.
                game.ChangeWhatCellsAreVisible(new Rectangle(
                    -this.ClientRectangle.Width / 2,
                    -(this.ClientRectangle.Height - bottomHeight) / 2,
                    this.ClientRectangle.Width,
                    this.ClientRectangle.Height - bottomHeight), false);
                // Zoom and appear positions are recalculated for the new board.
                drawer.RecalculateZoom();
                // Runs after the zoom recalculation.
                drawer.RecalculateGameAppearPos();

                //Pouze lidsti hrac / hraci
                for (int i = 0; i < 3; i++)
                {
                    // Every slot is human.
                    game.PlayerType[i] = GameObjects.Game.PlayerTypes.Player;
                }

                // The game must be started before any cell is added.
                game.StartGame();
                // Kept in tutorial mode after StartGame.
                gameStatus.Status = GameStatus.StatusType.Tutorial;
            }

            // Page numbers run 0–5, matching the six pages of TutorText; 6 means the tutorial is
            // over.
            settings.TutorActivePage++;

            // Page 1 allows exactly one placement.
            if (settings.TutorActivePage == 1)
            {
                //Moznost primo pridani prvniho cellu
                settings.TutorCanAdd = true;
            }

            // Page 3 completes the board. If the player never placed a cell, the game's next cell
            // is placed at (1, 1). Green and blue cells are then added at (3, 2) and (2, 3) if
            // those slots are empty.
            if (settings.TutorActivePage == 3)
            {
                //Plneni herni plochy barev na strance 2 kvuli reseni           
                if (settings.TutorCanAdd)
                {
                    //Kdyby nedosla odpoved, tak se prida
                    game.AddCellToIndex(new Point(1, 1), game.NextCell);
                    // No more placements once page 3 has begun.
                    settings.TutorCanAdd = false;
                }
                // The green cell is added on Player2's turn.
                game.OnTheMove = Cell.WhoseIsType.Player2;
                Cell nextStartCell = new Cell();
                // Line pattern for the green cell.
                nextStartCell.GenerateLines(6, 4);                
                // Slot (3, 2) is filled only if it is empty.
                if (game.Cells[3, 2] == null)
                {
                    //Pokud kvuli nejakemu omylu tam neni tak bude jinak to se hra nahraje
                    game.AddCellToIndex(new Point(3, 2), nextStartCell);
                }                
                // The blue cell is added on Player3's turn.
                game.OnTheMove = Cell.WhoseIsType.Player3;
                nextStartCell = new Cell();
                // Line pattern for the blue cell.
                nextStartCell.GenerateLines(9, 0);
                // Slot (2, 3) is filled only if it is empty.
                if (game.Cells[2, 3] == null)
                {
                    //Pokud kvuli nejakemu omylu tam neni tak bude jinak to se hra nahraje
                    game.AddCellToIndex(new Point(2, 3), nextStartCell);
                }    
            }
            else if (settings.TutorActivePage == 4)
            {
                // Page 4 adds one more blue cell at (1, 3) if that slot is empty.
                game.OnTheMove = Cell.WhoseIsType.Player3;
                Cell nextStartCell = new Cell();
                // Line pattern for this cell.
                nextStartCell.GenerateLines(5, 0);
                // Only an empty slot gets the cell.
                if (game.Cells[1, 3] == null)
                {
                    //Pokud kvuli nejakemu omylu tam neni tak bude jinak to se hra nahraje
                    game.AddCellToIndex(new Point(1, 3), nextStartCell);
                }
            }

            // Past the last page: highlight New game, disable Resume and Undo, restart the
            // background animation and drop the tutorial board.
            if (settings.TutorActivePage == 6)
            {
                // The menu highlight returns to New game.
                mainMenu.SelectedItem = 0;
                // The tutorial board cannot be undone.
                settings.CanUndoMove = false;
                // The tutorial board cannot be resumed.
                settings.PlayingGameNow = false;
                // Restarts the background animation.
                timerAnimStates.Enabled = true;
                // Returns to the main menu.
                gameStatus.Status = GameStatus.StatusType.MainMenu;
                // Stops the board's timers and drops it.
                DestroyGameObject();
            }
            // Restores the sound setting saved at the top of this method.
            settings.Sounds = tmpSounds; //Nastavim zvuky zpet
            // Repaints the new page or the menu.
            Invalidate();
        }


        /// <summary>
        /// Metoda, ktera uvolni z pameti objekt hry, casovace v nem
        /// </summary>
        private void DestroyGameObject()
        {
            // Doing nothing when there is no game lets callers use this method in any state.
            if (game != null)
            {
                // All five game timers are disabled before their references are cleared, so none
                // of them ticks into a discarded game.
                game.TimerAddCell.Enabled = false;
                // Stops the timer that runs before a rotation.
                game.TimerBeforeRotate.Enabled = false;
                // Stops the rotation timer.
                game.TimerRotate.Enabled = false;
                // Stops the animation timer.
                game.TimerAnimation.Enabled = false;
                // Stops the first-cell timer.
                game.TimerFirstCell.Enabled = false;


                //a uvolneni z pameti
                game.TimerAddCell = null;
                // Drops the reference to the timer that runs before a rotation.
                game.TimerBeforeRotate = null;                                
                // Drops the reference to the rotation timer.
                game.TimerRotate = null;
                // Drops the reference to the animation timer.
                game.TimerAnimation = null;
                // Drops the reference to the first-cell timer.
                game.TimerFirstCell = null;
                // From here on the form has no game, so only the menu and achievement states may
                // be active.
                game = null;
            }
        }
        #endregion
    }
}
