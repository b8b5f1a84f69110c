/*
 * A console front end for the scene: it builds a Scene, in bomb mode when any argument is "bomb",
 * runs one frame and prints, then reads commands until end of input or "quit". "move" sets both
 * input axes, which stay set for later frames, and runs one frame; "shot" presses and releases the
 * shot button over two frames; "wait" runs the frames that fit in the given seconds. After each
 * accepted command it prints both players, the ball, every power-up under the GameManager and the
 * HUD bars that are showing.
 */
using System;
using System.Linq;
using UnityEngine;

// The engine's part: commands as the player's input, frames, and what a player sees.
Scene scene = new Scene(args.Contains("bomb"));
Console.WriteLine("Commands: move <x> <z> (axes, held until changed), shot, wait <seconds>, quit");
// The first frame lets the engine call Awake and Start, which fill the fields Print reads, such as
// each player's PowerUp.
scene.Run(Scene.FrameTime);
Print(scene);

for (string line; (line = Console.ReadLine()) != null && line != "quit";)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    switch (words.FirstOrDefault())
    {
        case "move" when words.Length == 3:
            Input.Axes["Horizontal"] = float.Parse(words[1]);
            Input.Axes["Vertical"] = float.Parse(words[2]);
            scene.Run(Scene.FrameTime);
            break;
        case "shot":
            scene.Shot();
            break;
        case "wait" when words.Length == 2:
            scene.Run(float.Parse(words[1]));
            break;
        default:
            Console.WriteLine("?");
            // continue skips Print, so an unknown command or a wrong word count only prints "?".
            continue;
    }
    Print(scene);
}

static void Print(Scene scene)
{
    foreach (Player player in new[] { scene.Player, scene.Opponent })
    {
        string gun = player.GetComponentInChildren<TagGravGun>() != null ? "gravity gun" : player.GetComponentInChildren<TagFrostGun>() != null ? "frost gun" : "no gun";
        string loop = player.LoopSounds[1].isPlaying ? player.LoopSounds[1].clip.name : "-";
        Console.WriteLine($"{player.name} at {player.transform.position}: speed {player.CurrentSpeed}, {gun}, shield {player.PowerUp.IsProtected}, frozen {player.PowerUp.IsFrozen}, goal wall {player.Goal.Wall}, loop {loop}");
    }
    Ball ball = scene.Ball;
    Console.WriteLine($"Ball at {ball.transform.position}, velocity {ball.Rigidbody.velocity}{(ball.Grabbed ? ", held by " + ball.GrabbedBy.name : "")}");
    foreach (Transform powerUp in scene.GameManager.transform)
    {
        Console.WriteLine($"Power-up {powerUp.name} at {powerUp.position}, gone in {powerUp.GetComponent<PowerUp>().DisappearsIn:0.0} s");
    }
    GUIManager gui = scene.GameManager.GUIManager;
    var bars = new[] { gui.PowerUpRun, gui.PowerUpWall, gui.PowerUpShield, gui.PowerUpGravityGun, gui.PowerUpFrostGun }.Where(bar => bar.gameObject.activeSelf);
    Console.WriteLine("HUD: " + string.Join(", ", bars.Select(bar => $"{bar.name} {bar.Bar.fillAmount:0.00}")) + (gui.Crosshair.gameObject.activeSelf ? ", crosshair" : ""));
}
