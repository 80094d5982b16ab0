/*
 * Maps the position of the nut's grandparent onto the audio target. Each local coordinate is
 * clamped to the shell spawner's local extent, and the result goes to the audio manager with a
 * scale of twice the spawn scale on all three axes.
 */
using UnityEngine;

public class NutBehaviour : MonoBehaviour {
    public void UpdateSonification() {
        const float threshold = 0.01f;
        var scale = new Vector3(ShellSpawner.Instance.SpawnScale, ShellSpawner.Instance.SpawnScale, ShellSpawner.Instance.SpawnScale) * 2;

        (float minX, float maxX, float minY, float maxY, float minZ, float maxZ) = ShellSpawner.Instance.GetSpawnExtentLocal();
        float x = Mathf.Max(minX, Mathf.Min(maxX, transform.parent.parent.transform.localPosition.x));
        float y = Mathf.Max(minY, Mathf.Min(maxY, transform.parent.parent.transform.localPosition.y));
        float z = Mathf.Max(minZ, Mathf.Min(maxZ, transform.parent.parent.transform.localPosition.z));

        // Coordinates within 0.01 of zero snap to 0. A z outside that band has its sign flipped,
        // so z = 0.5 gives -0.5.
        var position = new Vector3(Mathf.Abs(x) < threshold? 0: x, Mathf.Abs(y) < threshold? 0: y, Mathf.Abs(z) < threshold? 0: -z);
        AudioManager.Instance.UpdatePosition(Address.Target, position, scale, AxisType.XYZ);
    }
}
