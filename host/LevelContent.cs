// The level scene of every map (build index 2 on, named by GameSceneInfo.Scene) and the
// resources only the level loads.
public static class LevelContent
{
    public static void Register()
    {
    }
}
