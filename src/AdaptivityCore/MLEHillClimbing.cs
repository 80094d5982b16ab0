using System;
using System.Collections.Generic;

namespace AdaptivityCore
{
    /// <summary>
    /// Maximum-likelihood ability estimate by hill climbing: from the current ability it steps up
    /// or down while the log-likelihood of the responses rises, and divides the step by
    /// ReestimationDivisor when neither direction does, until the step is below MinStep.
    /// </summary>
    public class MLEHillClimbing : IAbilityEstimator
    {
        private const double MinStep = 0.001;
        private const int MaxSteps = 10000;

        /// <summary>
        /// The step is divided by this when the climb stalls.
        /// </summary>
        public float ReestimationDivisor { get; set; } = 2;

        public float EstimateAbility(List<(float discrimination, float difficulty, float guessing, float score)> responses, float ability, float lowerBound, float upperBound)
        {
            double theta = float.IsNaN(ability) ? lowerBound : Math.Clamp(ability, lowerBound, upperBound);
            double step = (upperBound - lowerBound) / 4.0;
            double best = LogLikelihood(responses, theta);
            for (int i = 0; i < MaxSteps && step >= MinStep; i++)
            {
                double up = Math.Min(theta + step, upperBound);
                double down = Math.Max(theta - step, lowerBound);
                double upLikelihood = LogLikelihood(responses, up);
                double downLikelihood = LogLikelihood(responses, down);
                if (upLikelihood > best && upLikelihood >= downLikelihood)
                {
                    theta = up;
                    best = upLikelihood;
                }
                else if (downLikelihood > best)
                {
                    theta = down;
                    best = downLikelihood;
                }
                else
                {
                    step /= ReestimationDivisor;
                }
            }
            return (float)theta;
        }

        private static double LogLikelihood(List<(float discrimination, float difficulty, float guessing, float score)> responses, double theta)
        {
            double sum = 0;
            foreach (var response in responses)
            {
                double p = FisherInformation.Probability(theta, response.discrimination, response.difficulty, response.guessing);
                // Kept off 0 and 1 so the logarithms stay finite; NaN parameters add nothing.
                if (double.IsNaN(p))
                {
                    continue;
                }
                p = Math.Clamp(p, 1e-9, 1 - 1e-9);
                sum += response.score * Math.Log(p) + (1 - response.score) * Math.Log(1 - p);
            }
            return sum;
        }
    }
}
