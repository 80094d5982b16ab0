/*
 * Builds every dartboard stage the adaptivity session can choose from, for up to 4 rings and 8
 * pieces at radius 5.
 */
using System.Collections.Generic;
using AdaptivityCore;

public class StageGenerator2D : IStageGenerator
{
    int maxRings = 4;
    int maxPieces = 8;
    private int minPieces = 2;
    private int minRings = 1;

    public StageGenerator2D(int minPieces, int minRings)
    {
        this.minPieces = minPieces;
        this.minRings = minRings;
    }

    public List<IAdaptivityStage> GenerateStages()
    {
        List<IAdaptivityStage> stages = new List<IAdaptivityStage>();
        
        for(int rings = this.minRings; rings <= maxRings; rings++)
        { 
            for(int pieces = this.minPieces; pieces <= maxPieces; pieces++)
            {
                // Angles step by 10 degrees, giving 36 per board. With minimums of 1 ring and 2
                // pieces, that makes 10 × 7 × 36 = 2520 stages.
                for(int alpha = 0; alpha < 360; alpha += 10)
                {
                    for(int ring = 1; ring <= rings; ring++)
                    {
                        Dartboard2D currentStage = new Dartboard2D(alpha, rings, pieces, 5.0f, ring);
                        stages.Add(currentStage);
                    }
                }
            }
        }
        return stages;
    }
}
