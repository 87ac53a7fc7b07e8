/*
 * Holds static turn and result state shared across scenes. reset restores countdown and stopped
 * and clears the winner, but leaves turn and attackerTurn unchanged.
 */
using UnityEngine;

public class TurnState {
    public static int countdown = 2;
    public static int turn;
    public static bool attackerTurn;
    public static bool stopped = true;
    public static Player winner;
    public static bool didAttackerWin;

    public static void reset()
    {
        TurnState.countdown = 2;
        TurnState.stopped = true;
        winner = null;
        didAttackerWin = false;
    }
}
