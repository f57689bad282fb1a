// The start program: it plays the engine's part for the game's first scene.
public static class Program
{
    public static int Main()
    {
        return 0;
    }
}
