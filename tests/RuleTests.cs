/*
 * Checks merge rules in "Battle" mode by shooting numbers into columns, advancing time with Run,
 * pressing buttons, and then reading rows from Board as strings, along with the score text and
 * dialog state.
 */
using Xunit;

public class RuleTests : GameTest
{
    [Fact]
    public void MergesTakeTheTileAboveKeepTheUpperCellAndChain()
    {
        var player = new Player("Battle");
        Shoot(player, 2, 1);
        Shoot(player, 4, 1);
        Shoot(player, 4, 2);
        Shoot(player, 4, 2);
        player.Run(1);
        // Three 4s merge into a single 16 in column 2, and the 2 stays where it is in column 1.
        Assert.Equal(new[] { null, "2", "16", null, null }, player.Board()[0]);
        // The lower 4 was absorbed, so the merged tile stays in the upper cell.
        Assert.Null(Cell(player, 1, 2));

        Shoot(player, 32, 4);
        Shoot(player, 16, 4);
        Shoot(player, 16, 4);
        player.Run(1);
        Assert.Equal(new[] { null, "2", "16", null, "64" }, player.Board()[0]);
        // 112 equals 16 + 32 + 64, the tiles made by the merges so far.
        Assert.Contains("score: 112", player.Show());

        // The last 32 takes the 32 at (2,1); the 4 rising there takes the 4 at (2,2), drops into
        // the 8 above, and that 16 takes both the 16 below and above: the 2 under them rises two rows.
        player.Press("pause");
        // Restart gives an empty board for the chain scenario.
        player.Press("restart");
        foreach (var number in new[] { 16, 8, 32, 4, 16, 2 })
            Shoot(player, number, 1);
        foreach (var number in new[] { 128, 256, 4 })
            Shoot(player, number, 2);
        foreach (var number in new[] { 2, 4, 32 })
            Shoot(player, number, 0);
        player.Run(2);
        Assert.Equal(new[] { "2", "64", "128", null, null }, player.Board()[0]);
        Assert.Equal(new[] { "4", "2", "256", null, null }, player.Board()[1]);
        Assert.Equal(new[] { "64", null, null, null, null }, player.Board()[2]);
    }

    [Fact]
    public void ContinueClearsFourRowsUpFromTheLowestOnATallBoard()
    {
        var player = new Player("Battle");
        // Alternating 2s and 4s never match, so the column stacks five tall.
        foreach (var number in new[] { 2, 4, 2, 4, 2 })
            Shoot(player, number, 0);
        // Allows up to 30 run steps for the continue dialog to appear.
        Assert.True(RunUntil(player, "on show: continue dialog", 30));
        player.Run(2);
        player.Press("watch");
        // Of the five tiles, only the topmost 2 survives, since the four lowest rows were cleared.
        Assert.Equal(new[] { "2", null, null, null, null }, player.Board()[0]);
        Assert.Single(player.Board());
    }
}
