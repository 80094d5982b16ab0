/*
 * Builds one audio sample from a bank of sweeping voices driven by position deltas. Each voice
 * pairs a sawtooth phasor running at deltaX hertz, starting at phase i/maxPhases, with a sine
 * whose pitch and Gaussian loudness follow the phasor value. SumSweepers first recomputes the
 * Gaussian's centre and width from deltaZ and then sums all voices. Positive deltaY adds rough
 * frequency modulation and gain, while negative deltaY multiplies the sum by a beating term.
 */
using System;

public class VallelioSweep
{
    private SawWave[] sawWaves;
    private SinusWave[] sineWaves;

    double my;
    double sigma;
    double twoSigmaSquared;
    double ampLowerFraction;

    double lowestFreq = 3.125d;
    double freqMultiplier = 12d;

    public double RoughFreq { get; set; }

    // vertical
    SinusWave sineRough = new SinusWave();

    // vertical
    SinusWave sineBeating = new SinusWave();

    private double sigma0 = 0.15;
    private double my0 = 0.5;
    private double sigmaPerDeltaZ = 0.25;

    public VallelioSweep(int maxPhases)
    {
        sawWaves = new SawWave[maxPhases];
        sineWaves = new SinusWave[maxPhases];

        for (int i = 0; i < maxPhases; i++)
        {
            sawWaves[i] = new SawWave(PhiN(i, maxPhases));
            sineWaves[i] = new SinusWave();
        }
    }

    /// <summary>
    /// Creates multiple different sweepers and adds them together
    /// <para>
    /// Values shown in Inspector:
    /// DeltaX: Horizontal Input of player
    /// DeltaY: Vertical Input of player
    /// DeltaZ: Distance from player plane
    /// </para>
    /// </summary>
    public double SumSweepers(double deltaX, double deltaY, double deltaZ, double time)
    {
        double sweepValue = 0;
        double beat = 0;
        
        // vertical
        if (deltaY > 0)
        {
            // Only positive deltaY drives roughness: at deltaY 0.5 the factor is 2.7^5, about 143,
            // and the scaled rough sine is added to each voice's frequency.
            beat = Math.Pow(1.8 * (deltaY + 1), 5);
        }
        double roughVal = sineRough.CalculateSignalValue(time, RoughFreq);
        roughVal *= beat;

        CalcStaticValues(deltaZ);
        for (int i = 0; i < sawWaves.Length; i++)
        {
            sweepValue += CalcSweepVal(deltaX, deltaY, time, roughVal, i);
        }

        if (deltaY < 0)
        {
            sweepValue *= Beating(deltaY, time);
        }

        return sweepValue;
    }

    private double CreateFrequencyModulations(double deltaX, double deltaY, double time, double phasorVal, double roughVal, int sweeperNumber)
    {
        // horizontal
        double frequency = Freq(deltaX, time, phasorVal);

        double modulatedFrequency = roughVal + frequency;

        return sineWaves[sweeperNumber].CalculateSignalValue(time, modulatedFrequency) * 0.1;
    }

    private double CalcSweepVal(double deltaX, double deltaY, double time, double roughVal, int i)
    {
        double phasorVal = sawWaves[i].CalculateSignalValue(time, deltaX);

        double isDeltaYPos = 0;

        if (deltaY > 0)
        {
            isDeltaYPos = 1;
        }

        // vertical
        double sweepVal = CalcAmplitudeVal(phasorVal) * CreateFrequencyModulations(deltaX, deltaY, time, phasorVal, roughVal, i) * (deltaY * isDeltaYPos * 0.15 + 3);

        return sweepVal;
    }

    private double CalcAmplitudeVal(double phasorVal)
    {
        // This is a Gaussian bell over the phasor value that peaks at my; with sigma 0.15 the peak
        // gain 1/sqrt(pi*0.045) is about 2.66.
        return Math.Exp(-(Math.Pow(phasorVal - my, 2) / twoSigmaSquared)) * ampLowerFraction;
    }

    private void CalcStaticValues(double deltaZ)
    {
        sigma = sigma0;
        if (deltaZ < 0)
        {
            // Negative deltaZ narrows the bell: deltaZ -0.4 gives sigma 0.05.
            sigma += deltaZ * sigmaPerDeltaZ;
        }

        my = my0;
        if (deltaZ > 0)
        {
            // Positive deltaZ shifts the peak: deltaZ 0.3 centres it at phasor 0.8.
            my += deltaZ;
        }

        twoSigmaSquared = 2 * sigma * sigma;
        ampLowerFraction = 1 / Math.Sqrt(Math.PI * twoSigmaSquared);
    }

    private double PhiN(int numberOfPhasor, int maxPhases)
    {
        // With 12 voices, voice 3 starts at phase 0.25, which spaces the voices evenly.
        return ((double)numberOfPhasor / maxPhases);
    }

    private double Freq(double deltaX, double time, double phasorValue)
    {
        // Spans twelve octaves up from 3.125 Hz: phasor 0 gives 3.125 Hz, 0.5 gives 200 Hz, and
        // values near 1 approach 12800 Hz.
        return lowestFreq * Math.Pow(2, (freqMultiplier * phasorValue));
    }

    // vertical
    private double Beating(double deltaY, double time)
    {
        double val = deltaY * 2;

        double sineResult = 1;
        if (val < 0)
        {
            sineResult = sineBeating.CalculateSignalValue(time, val * 5);

            // Maps a sine output of 1 to -0.5 and an output of -1 to -1.5.
            sineResult = (sineResult - 2) / 2;
        }
        return sineResult;
    }


}
