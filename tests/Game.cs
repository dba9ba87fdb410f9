using System;
using System.IO;
using System.Linq;
using System.Reflection;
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
        // A new process: the scripts' static flags and store handles start empty again.
        foreach (FieldInfo f in typeof(Gameplay).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
        {
            if (!f.IsInitOnly && !f.IsLiteral && (f.FieldType == typeof(bool) || f.FieldType.IsEnum || f.FieldType.IsInterface))
            {
                f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            }
        }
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
