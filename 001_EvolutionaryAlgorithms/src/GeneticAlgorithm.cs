using System;
using System.Collections.Generic;
using System.Linq;

namespace EvolutionaryAlgorithms
{
    // Main class of the package
    public class GeneticAlgorithm<T>
    {
        public List<DNA<T>> Population { get; private set; } // Current generation
        public int GenerationNum { get; private set; } // Current generation number
        public float GlobalFitness { get; private set; } // Global fitness of the current generation

        public List<List<DNA<T>>> PastGenerations { get; private set; } // Archive of past generations

        public DNA<T> BestIndividual { get; private set; } // DNA with the higher fitness from the current generation
        public float MutationRate; // Mutation rate

        private Func<T> _getRandomGene; // Procedure to generate a random gene
        private Func<T[], float> _calculateFitness; // Procedure to calculate the fitness of a DNA
        private int _elitesNum; // Number of elites DNAs preserved from a generation to the next one
        private Random _random; // Used for randomness

        public GeneticAlgorithm(int populationSize, int dnaSize, float mutationRate, Random random, Func<T> getRandomGene, Func<T[], float> calculateFitness, int elitesNum = 0)
        {
            // Generation numbering starts at 1, and NewGeneration increments it.
            GenerationNum = 1;
            GlobalFitness = 0;
            MutationRate = mutationRate;

            _getRandomGene = getRandomGene;
            _calculateFitness = calculateFitness;
            _elitesNum = elitesNum;
            _random = random;

            Population = new List<DNA<T>>(populationSize);
            PastGenerations = new List<List<DNA<T>>>();

            for (int i = 0; i < populationSize; i++)
            {
                Population.Add(new DNA<T>(dnaSize, random, getRandomGene, calculateFitness));
            }
            
        }

        /**
        * Creates a new generation
        */
        public void NewGeneration()
        {
            if (Population.Count == 0)
                return;

            // Fitness must be computed before sorting, and before SelectParent draws against
            // GlobalFitness.
            CalculateFitness();
            Population.Sort();
            List<DNA<T>> newPopulation = new List<DNA<T>>(Population.Count);

            // Elitism: some of the best DNAs from the population
            // are kept into the next generation
            for (int i = 0; i < Population.Count; i++)
            {
                // After the descending sort, the first _elitesNum entries are the fittest. They
                // carry over as the same objects, without crossover or mutation.
                if (i < _elitesNum)
                {
                    newPopulation.Add(Population[i]);
                }
                else
                {
                    DNA<T> parent1 = SelectParent();
                    DNA<T> parent2 = SelectParent();
                    DNA<T> child = parent1.Crossover(parent2);
                    child.Mutate(MutationRate);
                    newPopulation.Add(child);
                }
            }

            // Update current generation
            PastGenerations.Add(Population);          
            // The old list goes into the archive as it is. Elite DNA objects are shared with the
            // new generation, so their archived Fitness changes when it is recomputed later.
            Population = newPopulation;
            GenerationNum++;
        }

        // Compute fitness of each DNA, decides who will reproduce
        public void CalculateFitness()
        {
            GlobalFitness = 0;
            for (int i = 0; i < Population.Count; i++)
            {
                GlobalFitness += Population[i].CalculateFitness();
            }

            // On equal fitness the later DNA wins, because the comparison is strict.
            BestIndividual = Population.Aggregate((dna1, dna2) => dna1.Fitness > dna2.Fitness ? dna1 : dna2);
        }

        // Selects a DNA that will produce offsprings
        public DNA<T> SelectParent()
        {
            // This is roulette selection, so the chance of being picked is proportional to
            // fitness. With fitnesses 1 and 3 the total is 4. A draw of 2.5 passes the first DNA
            // (2.5 is not below 1, leaving 1.5) and picks the second.
            double random = _random.NextDouble() * GlobalFitness;
            for (int i = 0; i < Population.Count; i++)
            {
                if (random < Population[i].Fitness)
                {
                    return Population[i];
                }
                random -= Population[i].Fitness;
            }
            // This is reached only if rounding leaves the draw at or past the running total. It
            // falls back to the first entry, which after sorting is the fittest.
            return Population.First();
        }

    }
}
