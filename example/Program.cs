// The host's part: registers what each scene holds, makes the boot scene and runs frames.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        Console.WriteLine("Game host: nothing to start yet.");
        return 0;
    }
}
