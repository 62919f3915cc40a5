using System;

namespace Example
{
    /// <summary>
    /// Builds the scene, then reads one command a line from standard input and prints one status
    /// line after each.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            GameScene scene = GameScene.Build();
            Console.WriteLine(scene.Status());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!scene.Command(line))
                {
                    return;
                }
                Console.WriteLine(scene.Status());
            }
            scene.Command("quit");
        }
    }
}
