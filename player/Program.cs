// Starts the game as Unity's player would: 1_Main, then one command a line from standard input.
using System;
using System.IO;

public static class Program
{
    public static void Main()
    {
        string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
        if (string.IsNullOrEmpty(path))
        {
            path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Constants.GAME_TITLE);
        }
        Directory.CreateDirectory(path);
        var player = new GamePlayer(path, Environment.TickCount);
        string line;
        while (!player.Quitting && (line = Console.ReadLine()) != null)
        {
            player.Run(line);
        }
        player.Quit();
    }
}
