/*
 * Names the targets a tap can hit while the game is being played.
 */
namespace HexaLines.HitTests
{
    public class HitEnums
    {
        public enum HitResults { GamePlan, ZoomIN, ZoomOUT, MenuButton, RotateMoveButton, Other }
    }
}
