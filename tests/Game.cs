using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as example/ does, with its progress in a fresh temp folder.</summary>
public sealed class Game : IDisposable
{
    public readonly string DataPath = Path.Combine(Path.GetTempPath(), "peckgame-test-" + Guid.NewGuid().ToString("N"));
    public readonly StringWriter Output = new StringWriter();
    public readonly Driver Driver;

    public Game()
    {
        Driver = Driver.Start(DataPath, Output);
    }

    public void Dispose()
    {
        Host.Reset();
        if (Directory.Exists(DataPath))
        {
            Directory.Delete(DataPath, true);
        }
    }
}
