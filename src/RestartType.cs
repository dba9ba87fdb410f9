/// <summary>
/// What to open after MainManager.Restart reloads a scene: RT_Feeding and RT_Football load their
/// own scenes, the others Scene1 with the start screen, the skins or the level map.
/// </summary>
public enum RestartType
{
    RT_None,
    RT_Feeding,
    RT_Football,
    RT_Skins,
    RT_Levels
}
