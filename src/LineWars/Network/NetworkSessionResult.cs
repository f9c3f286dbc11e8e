/*
 * The four ways a network session can end.
 */
namespace LineWars.Network
{
    public enum NetworkSessionResult
    {
        BattleEnd,
        PlayerDisconnect,
        OpponentDisconnect,
        PlayerLeave
    }
}
