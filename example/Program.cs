// Starts the game on the engine stand-in and reads commands from standard input or a file.
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        string data = Environment.GetEnvironmentVariable("GAME_DATA_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".peckgame");
        string file = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data")
            {
                data = args[++i];
            }
            else
            {
                file = args[i];
            }
        }
        Driver driver = Driver.Start(data, Console.Out);
        TextReader input = file == null ? Console.In : new StreamReader(file);
        string line;
        while ((line = input.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            try
            {
                if (!driver.Run(line))
                {
                    break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
        // The engine writes the prefs when the application quits.
        UnityEngine.PlayerPrefs.Save();
        return 0;
    }
}
