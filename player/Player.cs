using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part: starts a scene, runs the frames at a fixed step, feeds typed input and prints
/// what is on screen.
/// </summary>
public class Player
{
    public const float Step = 1f / 60f;

    private const float BulletY = -9.33f;

    public Player(string scene)
    {
        Scenes.Register();
        Screen.width = 720;
        Screen.height = 1280;
        Time.timeScale = 1;
        SceneManager.LoadScene(scene);
        Engine.RunFrame(Step);
    }

    public static void Main(string[] args)
    {
        var player = new Player(args.Length > 0 ? args[0] : "Boot");
        player.Run(0.1f);
        Console.WriteLine(player.Show());
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            var answer = player.Execute(line);
            if (answer != null)
                Console.WriteLine(answer);
            Console.WriteLine(player.Show());
        }
    }

    /// <summary>
    /// Runs one command; returns a short message when the command is not understood or can't be
    /// done.
    /// </summary>
    public string Execute(string line)
    {
        var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        var arg = words.Length > 1 ? words[1] : "";
        int col;
        float seconds;
        switch (words.FirstOrDefault())
        {
            case "shoot":
                if (!int.TryParse(arg, out col) || col < 0 || col > 4)
                    return "shoot takes a column from 0 to 4";
                Shoot(col);
                return null;
            case "wait":
                if (!float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds) || seconds < 0)
                    return "wait takes a number of seconds";
                Run(seconds);
                return null;
            case "press":
                return Press(arg);
            case "back":
                Input.PressKey(KeyCode.Escape);
                Engine.RunFrame(Step);
                Engine.RunFrame(Step);
                return null;
            default:
                return "commands: shoot C, wait S, press NAME, back, quit";
        }
    }

    public void Run(float seconds)
    {
        for (var i = 0; i < Math.Round(seconds / Step); i++)
            Engine.RunFrame(Step);
    }

    /// <summary>
    /// Presses on the column at the bullet line, releases a frame later, then gives the shot a
    /// second to land and merge.
    /// </summary>
    public void Shoot(int col)
    {
        var pixelsPerUnit = Screen.height / (2 * Scenes.CameraSize);
        var x = -4.88f + 2.44f * col;
        Input.mousePosition = new Vector3(Screen.width / 2f + x * pixelsPerUnit, Screen.height / 2f + BulletY * pixelsPerUnit, 0);
        Input.PressMouseButton();
        Engine.RunFrame(Step);
        Input.ReleaseMouseButton();
        Engine.RunFrame(Step);
        Run(1f);
    }

    /// <summary>
    /// Calls the handler of the button of that name on show, the one drawn last when there are two.
    /// </summary>
    public string Press(string name)
    {
        var button = Scenes.Buttons.LastOrDefault(b => b.Key.name == name && b.Key.activeInHierarchy);
        if (button.Key == null)
            return "no button '" + name + "' on show";
        button.Value();
        Engine.RunFrame(Step);
        return null;
    }

    public string Show()
    {
        var screen = new StringBuilder("== " + Engine.SceneName + " ==\n");
        var texts = UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.text != "").Select(t => t.gameObject.name + ": " + t.text.Replace("\n", " "));
        screen.AppendLine(string.Join(" | ", texts));
        if (BattleCtrl.Instance)
        {
            foreach (var row in Board())
                screen.AppendLine(string.Join(" ", row.Select(c => (c ?? ".").PadLeft(4))));
            var next = UnityEngine.Object.FindObjectsOfType<BlockCtrl>().FirstOrDefault(b => b.transform.parent == null);
            screen.AppendLine("next: " + (next ? Digits(next.transform) : "-"));
            var points = UnityEngine.Object.FindObjectsOfType<NumberCtrl>().Where(n => !n.GetComponent<BlockCtrl>()).Select(n => Digits(n.transform));
            if (points.Any())
                screen.AppendLine("points: " + string.Join(" ", points));
        }
        screen.AppendLine("on show: " + string.Join(", ", Scenes.Shown.Where(o => o.activeInHierarchy && (!o.GetComponent<Image>() || o.GetComponent<Image>().enabled)).Select(o => o.name)));
        screen.Append("buttons: " + string.Join(", ", Scenes.Buttons.Where(b => b.Key.activeInHierarchy).Select(b => b.Key.name).Distinct()));
        return screen.ToString();
    }

    /// <summary>
    /// The tiles on the board as they show, by row from row 0 at the top down to the lowest tile;
    /// null where a cell is empty.
    /// </summary>
    public List<string[]> Board()
    {
        var rows = new List<string[]> { new string[5] };
        foreach (var block in UnityEngine.Object.FindObjectsOfType<BlockCtrl>().Where(b => b.transform.parent == BattleCtrl.Instance.boardTrans))
        {
            var row = (int)Math.Round((7.23f - block.transform.localPosition.y) / 2.44f);
            var col = (int)Math.Round((block.transform.localPosition.x + 4.88f) / 2.44f);
            while (rows.Count <= row)
                rows.Add(new string[5]);
            if (row >= 0 && col >= 0 && col < 5)
                rows[row][col] = Digits(block.transform);
        }
        return rows;
    }

    /// <summary>
    /// The names of the digit sprites that a NumberCtrl shows, left to right.
    /// </summary>
    private static string Digits(Transform number)
    {
        var digits = new StringBuilder();
        for (var i = 0; i < number.childCount; i++)
        {
            if (number.GetChild(i).gameObject.activeSelf)
                digits.Append(number.GetChild(i).GetComponent<SpriteRenderer>().sprite.name);
        }
        return digits.ToString();
    }
}
