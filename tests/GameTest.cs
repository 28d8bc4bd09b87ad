using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Each test plays the player's scenes with empty PlayerPrefs and reads what is printed.
/// </summary>
public abstract class GameTest : IDisposable
{
    private readonly StringWriter output = new StringWriter();
    private readonly TextWriter stdout = Console.Out;

    protected GameTest()
    {
        EmptyPrefs();
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Console.SetOut(stdout);
    }

    protected static void EmptyPrefs()
    {
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tsv");
    }

    /// <summary>
    /// What the stand-ins and the game printed so far.
    /// </summary>
    protected string Log
    {
        get { return output.ToString(); }
    }

    protected static int Count(string text, string part)
    {
        return Regex.Matches(text, Regex.Escape(part)).Count;
    }

    protected static BlockCtrl Next()
    {
        return UnityEngine.Object.FindObjectsOfType<BlockCtrl>().Single(b => b.transform.parent == null);
    }

    /// <summary>
    /// Shoots a tile of this number into the column.
    /// </summary>
    protected static void Shoot(Player player, int number, int col)
    {
        Next().SetNumber(number);
        player.Shoot(col);
    }

    protected static string Cell(Player player, int row, int col)
    {
        var board = player.Board();
        return row < board.Count ? board[row][col] : null;
    }

    /// <summary>
    /// Ends the round as the continue dialog's close does, and lets the game-over dialog show.
    /// </summary>
    protected static void EndRound(Player player)
    {
        BattleCtrl.Instance.GameOver();
        player.Run(1);
    }

    /// <summary>
    /// Runs until the screen shows the text, for at most the given seconds.
    /// </summary>
    protected static bool RunUntil(Player player, string shown, float seconds)
    {
        for (var t = 0f; t < seconds; t += 0.5f)
        {
            if (player.Show().Contains(shown))
                return true;
            player.Run(0.5f);
        }
        return false;
    }
}
