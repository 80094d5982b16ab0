using System;

namespace AdaptivityCore
{
    /// <summary>
    /// Fisher information of the three-parameter logistic model:
    /// P(θ) = c + (1 − c) / (1 + exp(−a·(θ − b))), I(θ) = a²·((P − c)/(1 − c))²·(1 − P)/P.
    /// </summary>
    public class FisherInformation : IInformationCriteria
    {
        public float GetInformation(float ability, float discrimination, float difficulty, float guessing)
        {
            double p = Probability(ability, discrimination, difficulty, guessing);
            // Covers NaN parameters too, which then carry no information.
            if (!(p > 0 && p < 1))
            {
                return 0;
            }
            double share = (p - guessing) / (1 - guessing);
            double information = discrimination * discrimination * share * share * (1 - p) / p;
            return double.IsNaN(information) ? 0 : (float)information;
        }

        /// <summary>
        /// The probability of a correct answer in the three-parameter logistic model.
        /// </summary>
        public static double Probability(double ability, double discrimination, double difficulty, double guessing)
        {
            return guessing + (1 - guessing) / (1 + Math.Exp(-discrimination * (ability - difficulty)));
        }
    }
}
