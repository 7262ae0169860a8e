/*
 * Creates a TestGame, runs its loop until it ends, then disposes it.
 */
namespace SceneManagerTest
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (var game = new TestGame())
                game.Run();
        }
    }
}
