/// <summary>The start: filled by the issue "Start the program".</summary>
public static class Program
{
    public static int Main(string[] args)
    {
        return 0;
    }
}
