/*
 * Builds a shrunken copy of the main terrain under this object, then each frame places a marker on
 * it at the submarine's position relative to the moving world root.
 */
using UnityEngine;

public class HologramTerrainScript : MonoBehaviour
{
    public GameObject TheMainTerrain;
    GameObject TheHologramTerrain;
    public GameObject TheSubmarine;
    public GameObject TheSubmarinePositionHologram;
    public GameObject AllThatsNotTheSub;



    [SerializeField]
    Vector3 SubmarinePositionRelativeToMap;

    [SerializeField]
    public float TestMultiplier;



    // Start is called before the first frame update
    void Start()
    {
        TheHologramTerrain = Instantiate(TheMainTerrain, transform);
        // Clones the terrain data, because the copied terrain still points at the main terrain's
        // data, and resizing that to 3 would shrink the main terrain too.
        TerrainData TheTerrainData = Instantiate(TheMainTerrain.GetComponent<Terrain>().terrainData);
        TheTerrainData.size = new Vector3(3, 3, 3);
        TheHologramTerrain.GetComponent<Terrain>().terrainData = TheTerrainData;
        TheHologramTerrain.transform.position = this.transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        // 3333.3333 × 3 is about 10000, so a 10000-unit world fits the 3-unit copy. For example, a
        // submarine at the origin with the world root at (-3333.33, 0, 0) gives a marker
        // localPosition of (1, 0, 0).
        float WorldUnitsPerMapUnit = 3333.3333f;
        Vector3 SubmarinePositionVector = TheSubmarine.transform.position / WorldUnitsPerMapUnit;
        Vector3 AllThatsNotTheSubPosVector = -AllThatsNotTheSub.transform.position / WorldUnitsPerMapUnit;
        SubmarinePositionRelativeToMap = (AllThatsNotTheSubPosVector) + (SubmarinePositionVector);
        TheSubmarinePositionHologram.transform.localPosition = SubmarinePositionRelativeToMap;
    }
}
