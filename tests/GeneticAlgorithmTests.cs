/*
 * Tests the generic genetic algorithm and its DNA: reaching the optimum of a small all-true
 * problem, sorting and archiving each generation, keeping elites, fitness-weighted parent choice,
 * single-point crossover, mutation at rates 0 and 1, and an empty population. Each test seeds its
 * own Random and gene factory so that the draws repeat from run to run.
 */
using System;
using System.Linq;
using EvolutionaryAlgorithms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GeneticAlgorithmTests
{
    /// <summary>
    /// Fitness counts true genes, so an all-true genome of 12 scores 12.
    /// </summary>
    private static float CountTrue(bool[] genes) => genes.Count(g => g);

    [Fact]
    public void EvolvesToTheOptimumOfASmallProblem()
    {
        var random = new Random(1);
        var ga = new GeneticAlgorithm<bool>(50, 12, 0.02f, random, () => random.NextDouble() < 0.5, CountTrue, 2);

        // Stops at the optimum of 12 or after 200 generations. BestIndividual is checked for null
        // before any generation has been scored.
        while (ga.GenerationNum < 200 && (ga.BestIndividual == null || ga.BestIndividual.Fitness < 12))
        {
            ga.NewGeneration();
        }

        Assert.Equal(12, ga.BestIndividual.Fitness);
        Assert.All(ga.BestIndividual.Genes, Assert.True);
    }

    [Fact]
    public void NewGenerationSortsArchivesAndKeepsElitesAsTheSameObjects()
    {
        var random = new Random(2);
        var ga = new GeneticAlgorithm<bool>(20, 8, 0.1f, random, () => random.NextDouble() < 0.5, CountTrue, 3);
        // The starting list is kept to show that it is archived as the same object.
        var first = ga.Population;

        ga.NewGeneration();
        ga.NewGeneration();

        // Each call adds one generation and archives the population before it, so two calls give
        // generation 3 and two archived lists.
        Assert.Equal(3, ga.GenerationNum);
        Assert.Equal(2, ga.PastGenerations.Count);
        Assert.Same(first, ga.PastGenerations[0]);
        var archived = ga.PastGenerations[1];
        // The archived generation is sorted by fitness, highest first, and its top 3 are the same
        // objects that lead the new population.
        for (int i = 1; i < archived.Count; i++)
        {
            Assert.True(CountTrue(archived[i - 1].Genes) >= CountTrue(archived[i].Genes));
        }
        for (int i = 0; i < 3; i++)
        {
            Assert.Same(archived[i], ga.Population[i]);
        }
        Assert.Equal(20, ga.Population.Count);
    }

    [Fact]
    public void RouletteSelectionFollowsFitness()
    {
        // Two individuals of fitness 1 and 3: the second should be drawn three times as often.
        int next = 0;
        // The factory hands out 0 and then 1, so the two individuals score 1 and 3; mutation is
        // off.
        var ga = new GeneticAlgorithm<int>(2, 1, 0f, new Random(3), () => next++, genes => genes[0] == 0 ? 1f : 3f);
        ga.CalculateFitness();

        // The expected share is 3 / 4 = 0.75, and 4000 draws fit well inside 0.72 to 0.78.
        int fitter = Enumerable.Range(0, 4000).Count(_ => ga.SelectParent().Genes[0] == 1);

        Assert.Equal(4f, ga.GlobalFitness);
        Assert.InRange(fitter / 4000.0, 0.72, 0.78);
    }

    [Fact]
    public void CrossoverTakesAPrefixFromThisAndTheRestFromTheOther()
    {
        var random = new Random(4);
        var a = new DNA<char>(10, random, () => 'a', g => 0);
        var b = new DNA<char>(10, random, () => 'b', g => 0);
        var midpoints = new System.Collections.Generic.HashSet<int>();

        for (int i = 0; i < 500; i++)
        {
            string child = new string(a.Crossover(b).Genes);
            int midpoint = child.IndexOf('b');
            Assert.Equal(new string('a', midpoint) + new string('b', 10 - midpoint), child);
            midpoints.Add(midpoint);
        }

        // Across 500 children, each midpoint from 0 to 8 appears and no other, so the last gene
        // always comes from the other parent.
        Assert.Equal(Enumerable.Range(0, 9), midpoints.OrderBy(m => m));
    }

    [Fact]
    public void MutationReplacesNoGeneAtRateZeroAndEveryGeneAtRateOne()
    {
        int next = 0;
        var dna = new DNA<int>(6, new Random(5), () => next++, g => 0);

        // Rate 0 keeps every gene. Rate 1 redraws each gene in order from the factory, giving 6 to
        // 11.
        dna.Mutate(0f);
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, dna.Genes);

        dna.Mutate(1f);
        Assert.Equal(new[] { 6, 7, 8, 9, 10, 11 }, dna.Genes);
    }

    [Fact]
    public void AnEmptyPopulationIsLeftAsItIs()
    {
        // An empty population stays empty after NewGeneration, the generation number stays 1 and
        // nothing is archived.
        var ga = new GeneticAlgorithm<bool>(0, 5, 0.1f, new Random(6), () => true, CountTrue);

        ga.NewGeneration();

        Assert.Empty(ga.Population);
        Assert.Equal(1, ga.GenerationNum);
        Assert.Empty(ga.PastGenerations);
    }
}
