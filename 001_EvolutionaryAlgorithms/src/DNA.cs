using System;

namespace EvolutionaryAlgorithms
{
    // Class representing an individual in a GeneticAlgorithm population
    public class DNA<T> : IComparable
    {
        public T[] Genes { get; private set; } // Ordered set of genes
        public float Fitness { get; private set; } // Fitness score of the individual

        private Func<T> _getRandomGene; // Procedure to generate a random gene
        private Func<T[], float> _calculateFitness; // Procedure to calculate the fitness of the individual
        private Random _random; // Used for randomness

        public DNA(int dnaSize, Random random, Func<T> getRandomGene, Func<T[], float> calculateFitness, bool initWithRandomGenes = true)
        {
            Genes = new T[dnaSize];
            _random = random;
            _getRandomGene = getRandomGene;
            _calculateFitness = calculateFitness;

            if (initWithRandomGenes)
            {
                for (int i = 0; i < Genes.Length; i++)
                {
                    Genes[i] = getRandomGene();
                }
            }
        }

        // Compute the fitness score of the DNA using the designed function
        public float CalculateFitness()
        {
            // Fitness keeps its last computed value, starting at 0, until this is called again.
            Fitness = _calculateFitness(Genes);
            return Fitness;
        }

        // Cross with an other DNA to get a child
        public DNA<T> Crossover(DNA<T> other)
        {
            // The child skips random initialisation because the loop below fills every slot. It
            // shares this DNA's Random and procedures.
            DNA<T> child = new DNA<T>(Genes.Length, _random, _getRandomGene, _calculateFitness, false);
            // Random.Next excludes its upper bound, so midpoint falls in 0..Length-2. With 10
            // genes and midpoint 4, genes 0-3 come from this DNA and genes 4-9 from other.
            int midpoint = _random.Next(0, Genes.Length - 1);

            for (int i = 0; i < Genes.Length; i++)
            {
                if (i < midpoint)
                {
                    child.Genes[i] = Genes[i];
                }
                else
                {
                    child.Genes[i] = other.Genes[i];
                }
            }

            return child;
        }

        // Mutate genes with respect to the mutation rate
        public void Mutate(float mutationRate)
        {
            for (int i = 0; i < Genes.Length; i++)
            {
                // Each gene is replaced independently with probability mutationRate. A rate of 0
                // never mutates, and a rate of 1 or more replaces every gene.
                if (_random.NextDouble() < mutationRate)
                {
                    Genes[i] = _getRandomGene();
                }
            }
        }

        // Used for sorting: decreasing DNAs
        public int CompareTo(object other)
        {
            DNA<T> o = other as DNA<T>;
            // Order is reversed so List.Sort puts the highest fitness first.
            if (Fitness > o.Fitness) return -1;
            else if (Fitness < o.Fitness) return 1;
            else return 0;
        }
    }
}
