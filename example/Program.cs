/*
 * Each command sets the stub Input fields, runs the player loop for some frames and then prints a
 * one-line summary of the player, the NPC, the moving platform and the knight. A first argument of
 * -1 turns gravity round. A line with too few numeric arguments, or with an unknown command,
 * prints a message and no summary.
 */
using System;
using System.Linq;
using UnityEngine;

// The host: builds the level, starts the player loop and plays the commands read from standard input.
if (args.Length > 0 && args[0] == "-1")
{
    // This must come before new Level(), whose constructor reads the toggle to pick the standing
    // radius and the NPC's facing.
    LevelManager.gravityDirToggle = -1;
}
Level level = new Level();
PlayerLoop.Run(0);

string[] counted = { "right", "left", "up", "down", "wait" };
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
    {
        continue;
    }
    // Counts the numeric arguments the command needs: two for click, one for each counted command,
    // none otherwise; "right 12" needs one.
    int needed = words[0] == "click" ? 2 : counted.Contains(words[0]) ? 1 : 0;
    // For "right" alone, words.Length 1 is not above needed 1, so the line is rejected; "click 400
    // x" is rejected because x does not parse.
    if (words.Length <= needed || !words.Skip(1).Take(needed).All(word => int.TryParse(word, out int _)))
    {
        Console.WriteLine("missing number: " + line);
        continue;
    }
    // For click this is the pixel x, and words[2] is the y.
    int number = needed > 0 ? int.Parse(words[1]) : 0;
    switch (words[0])
    {
        case "right": hold("Horizontal", 1, number); break;
        case "left": hold("Horizontal", -1, number); break;
        case "up": hold("Vertical", 1, number); break;
        case "down": hold("Vertical", -1, number); break;
        case "wait": PlayerLoop.Run(number); break;
        case "jump":
            Input.buttonsDown.Add("Jump");
            PlayerLoop.Run(1);
            break;
        case "click":
            Input.mousePosition = new Vector3(number, int.Parse(words[2]), 0);
            Input.mouseButtonsDown.Add(0);
            PlayerLoop.Run(1);
            break;
        case "rclick":
            Input.mouseButtonsDown.Add(1);
            PlayerLoop.Run(1);
            break;
        case "gem":
            // as a gem pickup calls it, during a frame
            level.player.addGem();
            PlayerLoop.Run(1);
            break;
        case "hud": GUI.labels.ForEach(Console.WriteLine); break;
        case "gizmos": Gizmos.icons.ForEach(icon => Console.WriteLine(icon.name + " at " + icon.center)); break;
        default:
            Console.WriteLine("unknown command: " + line);
            // This is continue, not break, so no state line follows an unknown command.
            continue;
    }
    Console.WriteLine(state());
}

// Holds the axis for the given number of frames, then puts it back to 0 so that later commands
// start with it released.
void hold(string axis, float value, int frames)
{
    Input.axes[axis] = value;
    PlayerLoop.Run(frames);
    Input.axes[axis] = 0;
}

string angle(Transform transform)
{
    Vector3 position = transform.position;
    // Atan2 gets x before y, which gives degrees clockwise from the top, as Level.pointAt takes
    // them; adding 360 before % 360 turns a negative angle into 0 to 360, so position (-10, 0)
    // gives -90 and then 270.0.
    return ((Mathf.Atan2(position.x, position.y) * 180 / Mathf.PI + 360) % 360).ToString("F1");
}

string state()
{
    PlayerController player = level.player;
    WalkingNPC npc = level.npc;
    Vector3 knight = level.mouse.transform.position;
    // When no label starts with GEMS, FirstOrDefault returns null, which string concatenation
    // writes as nothing.
    return "frame " + Time.frameCount
        + " | player " + angle(player.transform) + " deg r " + player.transform.position.magnitude.ToString("F2")
        + (player.grounded ? " grounded" : " in air") + (player.isClimbing ? " climbing" : "")
        + " on " + (player.currentPlatform == null ? "none" : player.currentPlatform.name)
        + " " + GUI.labels.FirstOrDefault(label => label.StartsWith("GEMS"))
        + " | npc " + angle(npc.transform) + " deg on " + (npc.currentPlatform == null ? "none" : npc.currentPlatform.name)
        + " facing " + (npc.lookingClockwise ? "clockwise" : "anticlockwise")
        + " | moving platform " + angle(level.movingPlatform.transform) + " deg"
        + " | knight " + new Vector2(knight.x, knight.y) + " " + level.mouse.GetComponent<Animator>().lastTrigger;
}
