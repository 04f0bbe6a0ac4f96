// The Menu scene (build index 0) and the resources only the menus load.
public static class MenuContent
{
    public static void Register()
    {
    }
}
