/// <summary>
/// Produces a phase-continuous sawtooth in [0, 1): the output is (frequency × time + offset + Phi)
/// mod 1, and negative results are wrapped up by adding 1. When the frequency changes, the offset
/// shifts by the phase difference at that instant, so the output does not jump. For example,
/// changing from 2 to 3 at time 1 subtracts 1 from the offset.
/// </summary>
public class SawWave
{
    private double currentSignalFrequency;
    private double currentSignalPhaseOffset;

    public SawWave(double phi)
    {
        this.Phi = phi;
    }
    public double Phi { get; set; }
    public double CurrentSignalOutValue { get; set; }

    public double CalculateSignalValue(double newSignalTime, double newFrequency)
    {
        if (currentSignalFrequency != newFrequency)
        {
            double lastPhase = currentSignalFrequency * newSignalTime + currentSignalPhaseOffset + Phi;
            double newPhase = newFrequency * newSignalTime + currentSignalPhaseOffset + Phi;
            currentSignalPhaseOffset += lastPhase - newPhase;
        }

        CurrentSignalOutValue = (newFrequency * newSignalTime + currentSignalPhaseOffset + Phi) % 1d;
        if (CurrentSignalOutValue < 0) CurrentSignalOutValue++;
        currentSignalFrequency = newFrequency;
        return CurrentSignalOutValue;
    }
}
