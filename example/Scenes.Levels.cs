/// <summary>The truck levels: each truck's stops on its road (LevelParts/&lt;truck&gt;) and its work clips.</summary>
public static partial class Scenes
{
    static partial void RegisterLevels()
    {
        RegisterStoneLevels();
        RegisterBoxLevels();
    }

    /// <summary>bulldozer, concrete, driller, dumper, excavator, wrecking.</summary>
    static partial void RegisterStoneLevels();
    /// <summary>crane, forklift, grab, wheel, back.</summary>
    static partial void RegisterBoxLevels();
}
