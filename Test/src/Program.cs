/*
 * Entry point: creates the game, runs its loop until exit, then disposes it.
 */
namespace Test
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (var game = new Game1())
                game.Run();
        }
    }
}
