// The "Feeding" scene.
public static partial class Scenes
{
    private static void BuildFeeding()
    {
    }
}
