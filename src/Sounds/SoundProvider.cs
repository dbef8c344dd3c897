/*
 * Plays short sound effects for game events, using sounds built once from the SoundResources
 * class. The constructor creates one Sound per effect and PlaySound picks one by event type.
 * Sounds play only when settings.Sounds is 0 and the platform is Windows CE.
 */
using System;
using System.Media;

using HexaLines.GameSettings;

using HexaLines.Sounds.SoundResources;

namespace HexaLines.Sounds
{
    public class SoundProvider 
    {
        private Settings settings = null;

        private Sound menuClick;
        private Sound newGameStart;
        private Sound addedCellPlayer;
        private Sound addedCellAI;
        private Sound rotatedCell;
        private Sound removedCell;
        private Sound endGood;
        private Sound endBad;

        public enum SoundType 
        {
            MenuClick, 
            NewGameStart, 
            AddedCellPlayer, 
            AddedCellAI,
            RotatedCell, 
            RemovedCell, 
            EndGood, 
            EndBad 
        };

        public SoundProvider(Settings sett)
        {
            settings = sett;

            menuClick = new Sound(SoundResources.SoundResources.click_me_menu);
            // New-game and rotation events have no sound, and PlaySound has no branch for them, so
            // these null fields are never played.
            newGameStart = null;
            addedCellPlayer = new Sound(SoundResources.SoundResources.click_me_menu);
            addedCellAI = new Sound(SoundResources.SoundResources.click_ai);
            rotatedCell = null;
            removedCell = new Sound(SoundResources.SoundResources.remove);
            endGood = new Sound(SoundResources.SoundResources.end_good);
            endBad = new Sound(SoundResources.SoundResources.end_bad);
        }

        public void PlaySound(SoundType soundType)
        {
            // Any other Sounds value, or any other platform, makes every call silent.
            if (settings.Sounds == 0 && Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                if (soundType == SoundType.MenuClick)
                {
                    this.menuClick.Play();
                }
                else if (soundType == SoundType.AddedCellPlayer)
                {
                    // Player placement plays the same sound object as a menu click.
                    this.menuClick.Play();
                }
                else if (soundType == SoundType.AddedCellAI)
                {
                    this.addedCellAI.Play();
                }
                else if (soundType == SoundType.RemovedCell)
                {
                    this.removedCell.Play();
                }
                else if (soundType == SoundType.EndGood)
                {
                    this.endGood.Play();
                }
                else if (soundType == SoundType.EndBad)
                {
                    this.endBad.Play();
                }
            }
        }
    }
}
