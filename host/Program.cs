// The start: loads the Battle scene on the engine stand-in and runs it on typed commands (see
// Commands), one a line, until the input ends.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Engine.RegisterScene(Util.SCENE_BATTLE, BattleScene.Build);
        Engine.LoadScene(Util.SCENE_BATTLE);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string output = Commands.Run(line);
            if (output.Length > 0)
                Console.WriteLine(output);
        }
    }
}
