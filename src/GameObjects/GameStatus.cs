namespace HexaLines.GameObjects
{
    /// <summary>
    /// The screen the program is on. Form1 creates one instance and shares it with Game,
    /// GDIDrawer and GUIHitTests, so a change made by one is seen by all.
    /// </summary>
    public class GameStatus
    {
        public StatusType Status;

        public enum StatusType
        {
            MainMenu,
            Active,
            EndOfGameMenu,
            Tutorial,
            Achievements,
            SettingsMenu,
            DemoAlertFromMenu,
            DemoAlertFromSettings,
            DemoAlertBeforeEnd
        }
    }
}
