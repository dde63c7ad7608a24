/*
 * Procedurally builds a golf course level under a fresh CourseParent. LoadLevel seeds Unity's
 * Random from the week, difficulty and hole, or from the hole alone in infinite mode, so the same
 * inputs rebuild the same layout. PlaceNextTile chains tiles, snapping each onto an open connector
 * of the previous one and rejecting overlaps, until the summed tile difficulty reaches a size
 * budget; an end tile then caps the chain. Every placed tile goes into pillarLocations, which
 * SpawnPillars, SpawnIslands and Center read in that order before the list is cleared. minY,
 * tracked during placement, sets the island and foliage heights, and par sums the tile pars with a
 * floor of 3.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelBuilder : MonoBehaviour
{
    public bool running = true;

    public CourseParent courseParentPrefab;

    public Tile startTilePrefab;
    /// <summary>
    /// Awake repeats each prefab frequency times into endTilePrefabs, so random picks are weighted
    /// by frequency.
    /// </summary>
    public List<Tile> endTilePrefabsIn;
    /// <summary>
    /// Filtered by minimumLevel and weighted by frequency into tilePrefabs the first time a level
    /// loads.
    /// </summary>
    public List<Tile> tilePrefabsIn;
    private Tile lastTile;

    /// <summary>
    /// Used on the last placement attempt and kept even if it collides, so placement cannot keep
    /// failing past 50 tries.
    /// </summary>
    public Tile emergencyEndPrefab;

    public List<Island> islandPrefabs;

    public List<Foliage> foliagePrefabs;

    public Pillar pillarPrefab;

    public Projector landscapeProjectorPrefab;
    public Projector foliageProjectorPrefab;

    public Projector islandProjectorTexturePrefab;

    public LayerMask levelBuilderLayermask;
    public LayerMask islandLayermask;
    public LayerMask foliageLayermask;
    public LayerMask islandColliderLayermask;

    private List<Tile> endTilePrefabs;
    private List<Tile> tilePrefabs;
    private CourseParent courseParent;

    [SerializeField] public List<int> badLevels;

    private int difficultyLevel;
    /// <summary>
    /// Ramp tiles placed in a row; PlaceNextTile rejects a candidate that would make this 2.
    /// </summary>
    private int numConsecRamps = 0;

    /// <summary>
    /// Every tile placed during the current LoadLevel, in chain order until SpawnIslands shuffles
    /// it.
    /// </summary>
    private List<Tile> pillarLocations;

    /// <summary>
    /// Depth of the water below the lowest connector, set per difficulty in LoadLevel.
    /// </summary>
    private float waterLevel = 5f;
    private float islandMinScale = 6f;
    private float islandMaxScale = 11f;
    private float islandYScale = 10f;
    private float islandMaxOffset = 5f;
    private float islandHeight;

    /// <summary>
    /// Live template instances parked at foliageCheckSpawnLocation; SpawnFoliage moves one to a
    /// candidate spot for its overlap test, then clones it.
    /// </summary>
    private List<Foliage> availableFoliages;
    private List<int> rotationReferences;

    /// <summary>
    /// Parking spot for the foliage templates, far above the course.
    /// </summary>
    private Vector3 foliageCheckSpawnLocation = new Vector3(0, 5000, 0);

    /// <summary>
    /// Lowest connector height relative to COURSE_SPAWN.y minus waterLevel; it is reset to 0 per
    /// level and only lowered, so it is never positive.
    /// </summary>
    public float minY;

    /// <summary>
    /// Mean tile position relative to COURSE_SPAWN, set near the end of LoadLevel.
    /// </summary>
    public Vector3 levelCenter = Vector3.zero;

    public int par = 0;

    private void Awake()
    {
        endTilePrefabs = new List<Tile>();
        pillarLocations = new List<Tile>();

        foreach (Tile prefab in endTilePrefabsIn)
        {
            for (int i = 0; i < prefab.frequency; i++)
            {
                endTilePrefabs.Add(prefab);
            }
        }

        // Quarter turns that give each island one of four yaw angles.
        rotationReferences = new List<int>();
        rotationReferences.Add(0);
        rotationReferences.Add(90);
        rotationReferences.Add(180);
        rotationReferences.Add(270);
    }

    public Transform LoadLevel(int interval, int difficulty, int hole)
    {
        if (GameMaster.GetMode() != GameMaster.Mode.INFINITE)
            Debug.Log("Loading Level... Week " + interval + ", Hole " + hole + ", Difficulty " + difficulty);
        else
            Debug.Log("Loading infinite level " + hole);

        int seed = 0;
        float size = 0;
        if (GameMaster.GetMode() != GameMaster.Mode.INFINITE)
        {
            // Example: week 2, difficulty 3, hole 5 gives 200 + 40 + 5 = 245.
            seed = interval * 100 + (difficulty - 1) * 20 + hole;
            // Every later Random call in this load draws from this seed, so reordering the calls
            // below changes the generated level.
            Random.InitState(seed);

            switch (difficulty)
            {
                case 1:
                    waterLevel = 7f;
                    break;
                case 2:
                    waterLevel = 10f;
                    break;
                default:
                    waterLevel = 10f;
                    break;

            }

            difficultyLevel = difficulty;

            // Size is the total tile difficulty to reach before the end tile: 7, 10 or 12.
            switch (difficulty)
            {
                case 3:
                    size = 12f;
                    break;
                case 2:
                    size = 10f;
                    break;
                default:
                    size = 7f;
                    break;

            }
        }
        else
        {
            // Infinite mode seeds on the hole alone and raises difficultyLevel after holes 50 and
            // 100.
            seed = hole;
            Random.InitState(seed);

            waterLevel = 8f;
            if (hole > 100)
            {
                difficultyLevel = 3;
            }
            else if (hole > 50)
            {
                difficultyLevel = 2;
            }
            else
            {
                difficultyLevel = 1;
            }

            // Example: hole 60 gives 0.05 * 60 + 5 = 8.
            size = 0.05f * hole + 5;

            // Drawn after seeding, so it is fixed per hole. It selects the foliage theme and is
            // stored on the current game.
            difficulty = Random.Range(1, 4);
            GameMaster.CurrentGame().difficulty = difficulty;
        }
        GameMaster.Mode mode = GameMaster.GetMode();
        // Infinite mode rebuilds both pools on every load because difficultyLevel and the theme
        // change per hole. Other modes keep the pools built on the first load.
        if (mode == GameMaster.Mode.INFINITE)
        {
            ResetPrefabs();
        }

        if (tilePrefabs == null || tilePrefabs.Count <= 0)
        {
            tilePrefabs = new List<Tile>();
            foreach (Tile prefab in tilePrefabsIn)
            {
                if (prefab.minimumLevel <= difficultyLevel)
                {
                    for (int i = 0; i < prefab.frequency; i++)
                    {
                        tilePrefabs.Add(prefab);
                    }
                }
            }
        }

        if (availableFoliages == null || availableFoliages.Count <= 0)
        {
            availableFoliages = new List<Foliage>();
            foreach (Foliage foliagePrefab in foliagePrefabs)
            {
                // Only foliage whose themes include this difficulty is eligible.
                if (foliagePrefab.themes.Contains(difficulty))
                {
                    Foliage foliageInstance = Instantiate(foliagePrefab, foliageCheckSpawnLocation, Quaternion.identity) as Foliage;
                    availableFoliages.Add(foliageInstance);
                }
            }
        }

        // Per-level totals are reset here because the builder is reused across loads.
        float currentDifficulty = 0;
        minY = 0;
        par = 0;

        courseParent = Instantiate(courseParentPrefab, GameController.COURSE_SPAWN, Quaternion.identity) as CourseParent;
        lastTile = Instantiate(startTilePrefab, GameController.COURSE_SPAWN, Quaternion.identity) as Tile;
        lastTile.transform.SetParent(courseParent.transform);

        par += lastTile.par;
        pillarLocations.Add(lastTile);

        // Adds tiles until their summed difficulty reaches size, with at most 49 middle tiles.
        // Example: size 7 with tiles of difficulty 2 gives four tiles (2, 4, 6, 8).
        for (int i = 1; currentDifficulty < size && i < 50; i++)
        {
            lastTile = PlaceNextTile(lastTile);
            lastTile.transform.SetParent(courseParent.transform);
            par += lastTile.par;
            pillarLocations.Add(lastTile);
            currentDifficulty += lastTile.difficulty;
        }

        lastTile = PlaceNextTile(lastTile, true);
        lastTile.transform.SetParent(courseParent.transform);
        par += lastTile.par;
        pillarLocations.Add(lastTile);

        // A level never has a par below 3.
        if (par < 3)
        {
            par = 3;
        }

        // Pillars go first because SpawnIslands shuffles pillarLocations. Islands go before
        // foliage because foliage raycasts onto island colliders.
        SpawnPillars();
        SpawnIslands(seed);
        SpawnFoliage(seed);

        // The mean does not depend on the shuffled order. The list must be read here, before it is
        // cleared.
        levelCenter = Center(pillarLocations);
        pillarLocations.Clear();

        courseParent.OptimizeMeshes();

        return courseParent.transform;
    }

    /// <summary>
    /// Tries up to 50 random tiles against the open connector and returns the first that fits. The
    /// 50th try uses emergencyEndPrefab and is kept regardless of collisions.
    /// </summary>
    private Tile PlaceNextTile(Tile lastTile, bool end = false)
    {
        Connector nextConnection = null;
        // The attachment point is the last unconnected connector of the previous tile.
        foreach (Connector connector in lastTile.connectors)
        {
            if (!connector.connected)
            {
                nextConnection = connector;
            }
        }

        bool placed = false;
        Tile newTile = null;
        int attempts = 0;
        int maxAttempts = 50;

        while (!placed && attempts < maxAttempts)
        {
            attempts++;
            if (attempts == maxAttempts)
            {
                newTile = Instantiate(emergencyEndPrefab, Vector3.zero, Quaternion.identity) as Tile;
            }
            else if (end)
            {
                newTile = Instantiate(endTilePrefabs[Random.Range(0, endTilePrefabs.Count)], Vector3.zero, Quaternion.identity) as Tile;
            }
            else
            {
                newTile = Instantiate(tilePrefabs[Random.Range(0, tilePrefabs.Count)], Vector3.zero, Quaternion.identity) as Tile;
            }
            // The entry connector is redrawn until it is not exit-only.
            int entryIndex = Random.Range(0, newTile.connectors.Count);
            while (newTile.connectors[entryIndex].exitOnly)
            {
                entryIndex = Random.Range(0, newTile.connectors.Count);
            }

            // Rotates the tile, with a random bool, until its entry connector is opposite the open
            // one.
            while (!nextConnection.IsOpposite(newTile.connectors[entryIndex]))
            {
                newTile.Rotate(Random.Range(0, 2) == 1);
            }

            // The tile was spawned at the origin, so this offset moves its entry connector exactly
            // onto the open connector.
            Vector3 shift = nextConnection.transform.position - newTile.connectors[entryIndex].transform.position;
            newTile.transform.position = shift;

            bool colliding = false;
            if (Colliding(newTile, end))
            {
                colliding = true;
            }

            if (!colliding)
            {
                // Next, a sphere probe at each other connector stops exits from opening into
                // existing geometry.
                for (int i = 0; i < newTile.connectors.Count; i++)
                {
                    if (entryIndex != i)
                    {
                        if (Colliding(newTile, newTile.connectors[i].transform.position) || Colliding(newTile, end))
                        {
                            colliding = true;
                            break;
                        }
                    }
                }
            }

            // The ramp counter updates on every attempt, including attempts that are then
            // rejected.
            if (IsRamp(newTile, newTile.connectors[entryIndex]))
            {
                numConsecRamps++;
            }
            else
            {
                numConsecRamps = 0;
            }

            if ((!colliding && (numConsecRamps <= 1)) || attempts == maxAttempts)
            {
                placed = true;
                nextConnection.connected = true;
                newTile.connectors[entryIndex].connected = true;

                // Example: lowest connector y 3, COURSE_SPAWN.y 0 and waterLevel 7 give a
                // candidate minY of -4.
                float lowest = GetLowestConnector(newTile);
                if (lowest - GameController.COURSE_SPAWN.y - waterLevel < minY)
                {
                    minY = lowest - GameController.COURSE_SPAWN.y - waterLevel;
                }
            }
            else
            {
                // Deactivated first because Destroy takes effect at the end of the frame.
                // Otherwise the rejected copy would still be hit by the next attempt's overlap
                // queries.
                newTile.gameObject.SetActive(false);
                Destroy(newTile.gameObject);
            }
        }

        return newTile;
    }

    /// <summary>
    /// Starts at 10, so a tile whose connectors all sit above y = 10 reports 10.
    /// </summary>
    private float GetLowestConnector(Tile tile)
    {
        float lowest = 10;
        foreach (Connector connector in tile.connectors)
        {
            if (connector.transform.position.y < lowest)
            {
                lowest = connector.transform.position.y;
            }
        }
        return lowest;
    }

    /// <summary>
    /// The exit is the last connector other than the entry. A tile counts as a ramp when the exit
    /// differs from the entry by more than 1 unit of height. Single-connector tiles never count.
    /// </summary>
    private bool IsRamp(Tile tile, Connector inConnector)
    {
        if (tile.connectors.Count < 2)
        {
            return false;
        }

        Connector outConnector = null;

        foreach (Connector connector in tile.connectors)
        {
            if (connector != inConnector)
            {
                outConnector = connector;
            }
        }

        return (outConnector.transform.position.y > inConnector.transform.position.y + 1
            || outConnector.transform.position.y < inConnector.transform.position.y - 1);
    }

    /// <summary>
    /// Any collider on levelBuilderLayermask within 1.45 units counts as a hit, unless it belongs
    /// to the tile's own GameObject.
    /// </summary>
    private bool Colliding(Tile tile, Vector3 position)
    {
        Collider[] cols = Physics.OverlapSphere(position, 1.45f, levelBuilderLayermask);

        for (int i = 0; i < cols.Length; i++)
        {
            if (cols[i].gameObject != tile.gameObject)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Tests the world bounds of each BoxCollider on the tile. Only colliders on other GameObjects
    /// count as hits.
    /// </summary>
    private bool Colliding(Tile tile, bool end)
    {
        BoxCollider[] bCols = tile.GetComponents<BoxCollider>();

        for (int i = 0; i < bCols.Length; i++)
        {
            List<Collider> cols = Functions.OverlapBox(bCols[i].bounds, levelBuilderLayermask);
            for (int j = 0; j < cols.Count; j++)
            {
                if (cols[j].gameObject != tile.gameObject)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Ignores the foliage's own colliders and those of its children.
    /// </summary>
    private bool Colliding(Foliage foliage)
    {
        BoxCollider[] bCols = foliage.GetComponents<BoxCollider>();

        for (int i = 0; i < bCols.Length; i++)
        {
            List<Collider> cols = Functions.OverlapBox(bCols[i].bounds, foliageLayermask);
            for (int j = 0; j < cols.Count; j++)
            {
                if (cols[j].gameObject != foliage.gameObject && !cols[j].transform.IsChildOf(foliage.transform))
                {
                    return true;
                }
            }
        }

        return false;
    }

    private void SpawnPillars()
    {
        foreach (Tile t in pillarLocations)
        {
            SpawnPillar(t);
        }
    }

    /// <summary>
    /// Places the pillar at the tile's position. A fat pillar is three times as wide in x and z.
    /// </summary>
    private void SpawnPillar(Tile tile)
    {
        if (tile.canHavePillar)
        {
            Pillar pillar = Instantiate(pillarPrefab, tile.transform.position, Quaternion.identity) as Pillar;
            pillar.transform.SetParent(courseParent.transform);
            if (tile.fatPillar)
            {
                pillar.transform.localScale = new Vector3(3, 1, 3);
            }

            List<Collider> cols = Functions.OverlapBox(pillar.boundingBox.bounds, levelBuilderLayermask);
            // The pillar is removed if it overlaps level geometry, and also at random about 20% of
            // the time.
            if (cols.Count > 0 || Random.Range(0f, 1f) > 0.8f)
            {
                pillar.gameObject.SetActive(false);
                Destroy(pillar.gameObject);
            }
        }
    }

    private void SpawnIslands(int seed)
    {
        // Islands sit 4 units above the lowest water-adjusted connector.
        islandHeight = minY + 4 + GameController.COURSE_SPAWN.y;

        // Seeded shuffle, so which tiles get islands is reproducible per level.
        Functions.Shuffle(pillarLocations, seed);

        int numPlaced = 0;
        foreach (Tile t in pillarLocations)
        {
            // The first tile visited always gets an island attempt; each later tile gets one about
            // 20% of the time.
            if (Random.Range(0f, 1f) > 0.8f || numPlaced == 0)
            {
                numPlaced++;
                int attempts = 0;
                bool placed = false;
                while (!placed && attempts < 3)
                {
                    Vector3 location = t.transform.position;
                    // Height is lowered by up to 2.5, and x and z are jittered by up to ±5 around
                    // the tile.
                    location.y = islandHeight - Random.Range(0, islandMaxOffset / 2);
                    location.x += Random.Range(-islandMaxOffset, islandMaxOffset);
                    location.z += Random.Range(-islandMaxOffset, islandMaxOffset);

                    Island instanceIsland = Instantiate(islandPrefabs[Random.Range(0, islandPrefabs.Count)], location, Quaternion.identity) as Island;
                    instanceIsland.transform.SetParent(courseParent.transform);

                    float scale = Random.Range(islandMinScale, islandMaxScale);
                    instanceIsland.transform.localScale = new Vector3(scale, islandYScale, scale);
                    instanceIsland.transform.Rotate(0, rotationReferences[Random.Range(0, rotationReferences.Count)], 0);

                    // An island with more than one collider on islandLayermask inside its box is
                    // discarded and retried, up to 3 times.
                    List<Collider> cols = Functions.OverlapBox(instanceIsland.GetComponent<BoxCollider>().bounds, islandLayermask);
                    if (cols.Count > 1 || Random.Range(0f, 1f) > 1f)
                    {
                        instanceIsland.gameObject.SetActive(false);
                        Destroy(instanceIsland.gameObject);
                        attempts++;
                    }
                    else
                    {
                        placed = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stops after 50 placements or 100 outer attempts, whichever comes first.
    /// </summary>
    private void SpawnFoliage(int seed)
    {
        Vector3 spawnLocation = new Vector3();
        int maxAttempts = 100;
        int attempts = 0;

        int placed = 0;
        while (placed < maxAttempts / 2 && attempts < maxAttempts)
        {
            Foliage foliageInstance = availableFoliages[Random.Range(0, availableFoliages.Count)];

            bool validLocation = false;
            int locationAttempts = 0;
            // Each outer attempt may sample up to 10000 candidate spots.
            while (!validLocation && locationAttempts++ < maxAttempts * maxAttempts)
            {
                float range = 100;
                spawnLocation.x = Random.Range(-range, range);
                spawnLocation.z = Random.Range(-range, range);
                // Casts straight down 100 units from minY + 10 onto island colliders, within ±100
                // in x and z.
                spawnLocation.y = minY + 10;

                RaycastHit hit;
                if (Physics.Raycast(spawnLocation, Vector3.down, out hit, 100, islandColliderLayermask))
                {
                    // Non-shore foliage needs a normal of exactly straight up and a hit above minY
                    // + 1 + COURSE_SPAWN.y.
                    if (hit.normal == Vector3.up)
                    {
                        if (hit.point.y > minY + 1 + GameController.COURSE_SPAWN.y && !foliageInstance.shore)
                        {
                            spawnLocation = hit.point;
                            validLocation = true;
                        }
                    }
                    // Shore foliage needs a hit below that height, passes a coin flip, and is
                    // dropped to the waterline.
                    if (hit.point.y < minY + 1 + GameController.COURSE_SPAWN.y && foliageInstance.shore)
                    {
                        if (Random.Range(0f, 1f) > 0.5f)
                        {
                            spawnLocation = hit.point;
                            spawnLocation.y = minY + GameController.COURSE_SPAWN.y;
                            validLocation = true;
                        }
                    }
                }
            }
            if (!validLocation)
            {
                attempts++;
                continue;
            }

            // The template itself is posed at the spot so its colliders can be tested before
            // cloning.
            foliageInstance.transform.position = spawnLocation;
            float scale = Random.Range(foliageInstance.minScale, foliageInstance.maxScale);
            foliageInstance.transform.localScale = new Vector3(scale, scale, scale);
            float rotation = Random.Range(0, 360);
            foliageInstance.transform.Rotate(0, rotation, 0);

            if (!Colliding(foliageInstance))
            {
                Foliage instanceFoliage = Instantiate(foliageInstance, spawnLocation, Quaternion.identity) as Foliage;
                instanceFoliage.transform.SetParent(courseParent.transform);
                instanceFoliage.transform.Rotate(0, rotation, 0);
                instanceFoliage.transform.localScale = new Vector3(scale, scale, scale);                

                placed++;
            }
            attempts++;
            // The template is parked again with its scale and rotation reset. Rotate is relative,
            // so without the reset the angles would add up across tries.
            foliageInstance.transform.position = foliageCheckSpawnLocation;
            foliageInstance.transform.localScale = new Vector3(1, 1, 1);
            foliageInstance.transform.rotation = Quaternion.identity;

        }
    }

    /// <summary>
    /// Aims a landscape projector straight down from minY + 10. It is skipped when difficultyLevel
    /// is 3.
    /// </summary>
    private void SpawnProjector(Vector3 position, float angle, float size)
    {
        if (difficultyLevel != 3)
        {
            position.y = minY + 10;
            Projector projectorInstance = Instantiate(landscapeProjectorPrefab, position, Quaternion.identity) as Projector;
            projectorInstance.transform.Rotate(90, angle, 0);
            projectorInstance.orthographicSize = size;
            projectorInstance.transform.SetParent(courseParent.transform);
        }
    }

    /// <summary>
    /// Same as SpawnProjector, but uses the island texture projector prefab.
    /// </summary>
    private void SpawnIslandProjector(Vector3 position, float angle, float size)
    {
        if (difficultyLevel != 3)
        {
            position.y = minY + 10;
            Projector projectorInstance = Instantiate(islandProjectorTexturePrefab, position, Quaternion.identity) as Projector;
            projectorInstance.transform.Rotate(90, angle, 0);
            projectorInstance.orthographicSize = size;
            projectorInstance.transform.SetParent(courseParent.transform);
        }
    }

    private void SpawnFoliageProjector(Vector3 position, float angle, float size)
    {
        // Foliage projectors always spawn, 50 units above minY.
        position.y = minY + 50;
        Projector projectorInstance = Instantiate(foliageProjectorPrefab, position, Quaternion.identity) as Projector;
        projectorInstance.transform.Rotate(90, angle, 0);
        projectorInstance.orthographicSize = size;
        projectorInstance.transform.SetParent(courseParent.transform);
    }

    /// <summary>
    /// Averages tile positions relative to COURSE_SPAWN. LoadLevel always passes at least the start
    /// and end tiles, so the count is never zero.
    /// </summary>
    private Vector3 Center(List<Tile> tiles)
    {
        float totalX = 0;
        float totalY = 0;
        float totalZ = 0;

        foreach (Tile t in tiles)
        {
            totalX += (t.transform.position - GameController.COURSE_SPAWN).x;
            totalY += (t.transform.position - GameController.COURSE_SPAWN).y;
            totalZ += (t.transform.position - GameController.COURSE_SPAWN).z;
        }

        totalX /= tiles.Count;
        totalY /= tiles.Count;
        totalZ /= tiles.Count;

        Vector3 center = new Vector3(totalX, totalY, totalZ);
        return center;
    }

    /// <summary>
    /// Destroys the parked foliage templates and empties both pools so LoadLevel refills them.
    /// </summary>
    private void ResetPrefabs()
    {
        if (tilePrefabs != null && tilePrefabs.Count > 0)
        {
            tilePrefabs.Clear();
        }

        if (availableFoliages != null && availableFoliages.Count > 0)
        {
            foreach (Foliage f in availableFoliages)
            {
                Destroy(f.gameObject);
            }
            availableFoliages.Clear();
        }

    }
}
