// The start of the game here: does the engine player's part (see README.md).
public static class Program
{
    public static int Main(string[] args)
    {
        return 0;
    }
}
