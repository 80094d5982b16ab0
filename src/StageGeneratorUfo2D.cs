/*
 * Builds the single stage of a run. It loads every Mesh under Resources "Meshes", keeps those
 * whose name contains "Human", and fixes five of them in a set order. Trailing meshes are then
 * dropped until humanGroupsCount remain. Each dropped colour's count in
 * runData.HumanColorDistribution is zeroed and handed to the remaining colours. The adjusted
 * counts and text distance settings then feed one UfoStage2D, which also gets the seed and the
 * kept meshes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Object = UnityEngine.Object;

public class StageGeneratorUfo2D : AdaptivityCore.IStageGenerator
{
	private int seed;
	private UfoRunData runData;
	private int humanGroupsCount;

	public StageGeneratorUfo2D(int seed, UfoRunData runData, int humanGroupsCount)
	{
		this.seed = seed;
		this.runData = runData;
		this.humanGroupsCount = humanGroupsCount; 
	}

	public List<AdaptivityCore.IAdaptivityStage> GenerateStages ()
	{
        List<Object> loadedMeshes = Resources.LoadAll("Meshes", typeof(Mesh)).ToList();
		List<Mesh> meshes = new List<Mesh>();
		List<Mesh> selectedHumans = new List<Mesh>();
		loadedMeshes.ForEach(delegate (Object mesh) {
			meshes.Add((Mesh)mesh);
		});
		meshes = meshes.ToList().FindAll(delegate (Mesh mesh) {
			return mesh.name.Contains("Human");
		});
		// Needs at least five Human meshes, or ElementAt throws ArgumentOutOfRangeException.
		selectedHumans.Add(meshes.ElementAt(0));
		selectedHumans.Add(meshes.ElementAt(2));
		selectedHumans.Add(meshes.ElementAt(4));
		selectedHumans.Add(meshes.ElementAt(3));
		selectedHumans.Add(meshes.ElementAt(1));

        int meshesCount = selectedHumans.Count;
		// With humanGroupsCount 3 this runs twice, removing list index 4 and then 3; a count of 5
		// or more drops nothing.
		for(int i = 0; i < meshesCount - humanGroupsCount; i++)
		{
			int index = selectedHumans.Count - 1;
			selectedHumans.RemoveAt(index);

            // The colour entry at the same enumeration position as the removed mesh is taken as
            // its colour, so the distribution's order must line up with the list above.
            string droppedColorName = runData.HumanColorDistribution.ElementAt(index).Key;
            int countToSpread = runData.HumanColorDistribution[droppedColorName];
			runData.HumanColorDistribution[droppedColorName] = 0;

            // Counts are spread one per remaining colour from the last back until none is left;
            // with 7 and 3 colours left, the last gets 3 and the others 2.
            while (countToSpread > 0)
            {
                for(int j = selectedHumans.Count - 1; j >= 0 && countToSpread > 0; j--)
                {
                    string key = runData.HumanColorDistribution.ElementAt(j).Key;
                    runData.HumanColorDistribution[key]++;

                    countToSpread--;
                }
            }
		}

        // Colours are read by fixed keys, which must all exist; dropped colours pass 0.
        UfoStage2D stage = new UfoStage2D (
			runData.HumanColorDistribution["redHumans"], 
            runData.HumanColorDistribution["yellowHumans"],
			runData.HumanColorDistribution["greenHumans"],
			runData.HumanColorDistribution["darkBlueHumans"],
			runData.HumanColorDistribution["lightBlueHumans"],
            runData.TextMaxDistance,
            runData.TextDistanceStep,
            runData.TextMinDistance);
		stage.Seed = seed;
		stage.AddMeshes (selectedHumans.ToArray());

		return new List<AdaptivityCore.IAdaptivityStage>() { stage };
	}
}
