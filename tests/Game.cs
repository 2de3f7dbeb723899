using UnityEngine;
using Xunit;

// The tests share the stand-in's static state, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the player does, on a reset stand-in, and runs its frames.
/// </summary>
internal static class Game
{
    public static GameObject Start()
    {
        UnityPlayer.Reset();
        return UnityPlayer.LoadScene();
    }

    /// <summary>
    /// Runs steps as the player's command line gives them, such as "60:W+LeftShift".
    /// </summary>
    public static void Run(params string[] steps)
    {
        foreach (string step in steps)
        {
            UnityPlayer.Step(step);
        }
    }

    public static T Find<T>() where T : Object
    {
        return Object.FindAnyObjectByType<T>();
    }

    public static Vector3 Flat(Vector3 vector)
    {
        vector.y = 0f;
        return vector;
    }
}
