/*
 * Evolves a random string of letters and spaces toward the phrase given on the command line,
 * printing the best individual of each generation. Main calls CalculateFitness before it reads
 * BestIndividual. It stops with 0 on an exact match or with 2 at the generation limit, and
 * otherwise calls NewGeneration.
 */
using System;
using EvolutionaryAlgorithms;

// Evolves the phrase given as the argument with GeneticAlgorithm<char>, printing each generation.
public static class Program
{
    /// <summary>
    /// The genes are drawn only from these characters, so a phrase containing any other character,
    /// such as a digit, can never match and always runs to the limit.
    /// </summary>
    private const string Letters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ ";
    private const int GenerationLimit = 1000;

    public static int Main(string[] args)
    {
        if (args.Length == 0 || args[0].Length == 0)
        {
            Console.Error.WriteLine("usage: dotnet run --project 001_EvolutionaryAlgorithms/example -- \"phrase to find\"");
            return 1;
        }

        // Several arguments are joined with single spaces, so an unquoted phrase also works; every
        // individual has as many genes as the phrase has characters.
        string phrase = string.Join(" ", args);
        Random random = new Random();

        // The fitness doubles with each character in place, so near misses stand out in the roulette.
        float Fitness(char[] genes)
        {
            int inPlace = 0;
            for (int i = 0; i < genes.Length; i++)
            {
                if (genes[i] == phrase[i]) inPlace++;
            }
            // With a three-character phrase and two characters in place, fitness is (4 - 1) / (8 -
            // 1) = 3/7, about 0.43. No match gives 0 and a full match gives 1.
            return (float)((Math.Pow(2, inPlace) - 1) / (Math.Pow(2, phrase.Length) - 1));
        }

        var ga = new GeneticAlgorithm<char>(200, phrase.Length, 0.01f, random,
            () => Letters[random.Next(Letters.Length)], Fitness, elitesNum: 5);

        while (true)
        {
            ga.CalculateFitness();
            string best = new string(ga.BestIndividual.Genes);
            Console.WriteLine($"Generation {ga.GenerationNum}: best fitness {ga.BestIndividual.Fitness:0.0000} {best}");
            if (best == phrase)
            {
                Console.WriteLine($"Found \"{phrase}\" in generation {ga.GenerationNum}");
                return 0;
            }
            if (ga.GenerationNum >= GenerationLimit)
            {
                Console.WriteLine($"Not found within {GenerationLimit} generations");
                return 2;
            }
            ga.NewGeneration();
        }
    }
}
