namespace Example
{
    /// <summary>
    /// Stands in for the start while the classes of the start path are not all in the Game build (see
    /// StartPathReady in Example.csproj): says so and ends.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            System.Console.Error.WriteLine("The start waits for the start path to build (Game, GlobalData, PlayfabManager and the launch objects); see StartPathReady in example/Example.csproj.");
            return 1;
        }
    }
}
