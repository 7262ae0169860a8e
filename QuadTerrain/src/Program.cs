/*
 * Creates a Game1, runs its loop until it ends, then disposes it.
 */
namespace QuadTerrain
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
