/*
 * Holds the program entry point, whose Main body is empty, so running the program returns at once.
 */
namespace EvolutionaryAlgorithms
{
    public static class Program
    {
        
        public static void Main(string[] args)
        {
            
        
        }
    }
}
