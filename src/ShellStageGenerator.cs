/*
 * Builds the shell game's stage list from every combination of grid layout, swap delay and shuffle
 * start time. The constructor limits which axes may hold more than one shell. GenerateStages then
 * walks each pair of axes in turn, with the third axis fixed at one shell.
 */
using System.Collections.Generic;
using AdaptivityCore;

public class ShellStageGenerator : IStageGenerator {
    private int[] numShellsX = new int[] { 1, 2, 3, 4, 5, 7, 9 };
    private int[] numShellsY = new int[] { 1, 2, 3, 5, 9 };
    private int[] numShellsZ = new int[] { 1, 2, 3, 4, 5, 7, 9 };

    private List<float> swapDelays = new List<float>() { 0.35f, 0.25f, 0.2f, 0.15f, 0.1f, 0.05f, 0.03f };
    private List<int> shuffleStartTimes = new List<int>() { 0, 2, 5 };

    public ShellStageGenerator(AxisType axisType) {
        AxisType = axisType;
    }

    /// <summary>
    /// Axes outside the given type are cut to a single shell. A type with no case here, such as
    /// XYZ, keeps all three ranges.
    /// </summary>
    private AxisType AxisType {
        set {
            switch (value) {
                case AxisType.X: numShellsY = new int[] { 1 }; numShellsZ = new int[] { 1 }; break;
                case AxisType.Y: numShellsX = new int[] { 1 }; numShellsZ = new int[] { 1 }; break;
                case AxisType.Z: numShellsX = new int[] { 1 }; numShellsY = new int[] { 1 }; break;

                case AxisType.XY: numShellsZ = new int[] { 1 }; break;
                case AxisType.XZ: numShellsY = new int[] { 1 }; break;
                case AxisType.ZY: numShellsX = new int[] { 1 }; break;
            }
        }
    }

    public List<IAdaptivityStage> GenerateStages() {
        var list = new List<IAdaptivityStage>();

        var checkValues = new (int[] x, int[] y, int[] z)[] {
            (numShellsX, numShellsY, new int[]{1}),
            (numShellsX, new int[]{1}, numShellsZ),
            (new int[]{1}, numShellsY, numShellsZ)
        };

        foreach (var numsToIterate in checkValues)
        foreach (var x in numsToIterate.x) {
            foreach (var y in numsToIterate.y) {
                foreach (var z in numsToIterate.z) {
                    // Each count is at least 1, so the sum is 3 only for the single-shell layout,
                    // which is skipped. A layout with only one axis above 1, such as 2,1,1, lies
                    // in two of the pairs and is added twice.
                    var totalExcessShells = x + y + z;
                    if (totalExcessShells != 3) {
                        foreach (var swapDelay in swapDelays) {
                            foreach (var shuffleStartTime in shuffleStartTimes) {
                                // Each layout yields 7 swap delays times 3 start times, which is
                                // 21 stages.
                                list.Add(new ShellGameStage(x, y, z, x + y + z, swapDelay, shuffleStartTime));
                            }
                        }
                    }
                }
            }
        }

        return list;
    }
}
