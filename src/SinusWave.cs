using System;

/// <summary>
/// Sine oscillator from -1 to 1 at the requested frequency. Like SawWave it keeps its phase when
/// the frequency changes, so the signal has no jump.
/// </summary>
public class SinusWave
{
    private double currentSignalFrequency;
    private double currentSignalPhaseOffset;

    public double CalculateSignalValue(double newSignalTime, double newFrequency)
    {
        if (currentSignalFrequency != newFrequency)
        {
            double lastPhase = currentSignalFrequency * newSignalTime + currentSignalPhaseOffset;
            double newPhase = newFrequency * newSignalTime + currentSignalPhaseOffset;
            // Whole cycles are dropped from the offset, which keeps it small without moving the
            // phase.
            currentSignalPhaseOffset = (currentSignalPhaseOffset + lastPhase - newPhase) % 1d;
        }

        currentSignalFrequency = newFrequency;
        // A negative frequency gives a negative phase, which the sine handles like any other.
        return Math.Sin(2d * Math.PI * ((newFrequency * newSignalTime + currentSignalPhaseOffset) % 1d));
    }
}
