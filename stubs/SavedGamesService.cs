// Stand-in for the games service's sign-in and cloud saved games: no account or cloud is reached.
// Snapshots are kept as files in a folder under persistentDataPath; the saved-games UI prints
// them and picks the newest as the player's choice.
using System;
using System.IO;
using UnityEngine;

public static class SavedGamesService
{
    private static string Folder { get { return Path.Combine(Application.persistentDataPath, "snapshots"); } }

    public static void CreateNewSnapshot(byte[] data)
    {
        Directory.CreateDirectory(Folder);
        string file = Path.Combine(Folder, "snapshot_" + DateTime.Now.Ticks + ".dat");
        File.WriteAllBytes(file, data);
        Console.WriteLine("saved games: snapshot " + Path.GetFileName(file) + " uploaded");
    }

    public static void ShowSavedGamesUI(Action<byte[]> onPicked)
    {
        string[] files = Directory.Exists(Folder) ? Directory.GetFiles(Folder, "snapshot_*.dat") : new string[0];
        Array.Sort(files);
        Console.WriteLine("saved games: " + string.Join(", ", Array.ConvertAll(files, Path.GetFileName))
            + (files.Length > 0 ? "; picked " + Path.GetFileName(files[files.Length - 1]) : "; none"));
        if (files.Length > 0)
        {
            onPicked(File.ReadAllBytes(files[files.Length - 1]));
        }
    }
}
