// The "Football" scene.
public static partial class Scenes
{
    private static void BuildFootball()
    {
    }
}
