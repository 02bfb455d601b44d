/*
 * Boots the server and runs it on standard input; always returns 0.
 */
namespace Content.Host;

public static class Program
{
    public static int Main(string[] args)
    {
        var server = ServerHost.Boot(args);
        server.Run(Console.In);
        return 0;
    }
}
