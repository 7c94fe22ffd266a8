using System;
using System.IO;
using Xunit;

// The engine stand-in and the game keep static state, so the test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The host's first start takes the game's statics as a new process has them, so it comes before
// any test touches them.
static class FirstStart
{
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Run()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "first-start"));
        Host.Start();
    }
}
