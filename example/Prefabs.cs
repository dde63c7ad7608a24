// Prefab assets of the course: tiles, course parent, pillar, islands, foliage and projectors,
// built once as prefabs (rebuilt after EngineHost.Reset) on a LevelBuilder prefab that scenes copy.
using System.Collections.Generic;
using UnityEngine;
using Dir = Connector.Direction;

/// <summary>
/// Builds the level-builder template once and hands out copies; tile, hole, drop, island, foliage
/// and projector helpers each return a configured object that Build stores in the builder's prefab
/// fields.
/// </summary>
public static class Prefabs
{
    static LevelBuilder template;

    public static LevelBuilder LevelBuilder()
    {
        // Build runs inside PrefabScope, and every caller receives its own Instantiate copy, never
        // the template itself.
        if (template == null)
            using (EngineHost.PrefabScope()) template = Build();
        return Object.Instantiate(template);
    }

    static LevelBuilder Build()
    {
        LevelBuilder builder = Make.Add<LevelBuilder>("LevelBuilder");
        builder.courseParentPrefab = Make.Add<CourseParent>("CourseParent");
        builder.courseParentPrefab.gameObject.AddComponent<SimpleMeshCombine>();
        // Tile arguments are name, floor material, par, difficulty, frequency, floor width and
        // open sides, so the start tile is par 0, difficulty 0 and open only to the north.
        builder.startTilePrefab = Tile("StartTile", "tee", 0, 0, 1, 6, Dir.NORTH);
        // The end tile and the emergency end tile are built identically but as separate objects,
        // and each receives its own hole and flag.
        builder.endTilePrefabsIn = new List<Tile> { Hole(Tile("EndTile", "green", 1, 1, 1, 6, Dir.SOUTH)) };
        builder.emergencyEndPrefab = Hole(Tile("EmergencyEndTile", "green", 1, 1, 1, 6, Dir.SOUTH));
        Tile obstacle = Tile("ObstacleTile", "green", 1, 1.5f, 1, 6, Dir.SOUTH, Dir.NORTH);
        obstacle.fatPillar = true;
        // The bar floats 0.5 above the tile centre, turned -90 degrees about X, with a kinematic
        // Rigidbody so Rotate can move it without physics pushing it.
        GameObject bar = Make.Obj("RotatingBar", obstacle.transform, new Vector3(0, 0.5f, 0));
        bar.transform.localRotation = Quaternion.Euler(-90, 0, 0);
        bar.layer = Layers.Level;
        bar.AddComponent<Rigidbody>().isKinematic = true;
        bar.AddComponent<Rotate>();
        Make.Box(bar, new Vector3(0, 0, 0.3f), new Vector3(3, 0.3f, 0.6f));
        Make.Renderer(bar, Assets.Mat("red"));
        // Frequency is the fifth argument, so the straight tile is weighted 3, the corner 2 and
        // the others 1.
        builder.tilePrefabsIn = new List<Tile>
        {
            Tile("StraightTile", "green", 0, 1, 3, 6, Dir.SOUTH, Dir.NORTH),
            Tile("CornerTile", "green", 1, 1, 2, 6, Dir.SOUTH, Dir.EAST),
            Tile("BridgeTile", "light_wood", 0, 1, 1, 2.5f, Dir.SOUTH, Dir.NORTH),
            Drop(Tile("DropTile", "green", 0, 1, 1, 6, Dir.SOUTH, Dir.NORTH)),
            obstacle,
        };

        Pillar pillar = builder.pillarPrefab = Make.Add<Pillar>("Pillar");
        // The trigger is centred 20 below with a height of 38, so it spans local y -39 to -1.
        pillar.boundingBox = Make.Box(pillar.gameObject, new Vector3(0, -20, 0), new Vector3(1.5f, 38, 1.5f), true);
        Make.Renderer(pillar.gameObject, Assets.Mat("stone"));

        builder.islandPrefabs = new List<Island> { Island("Island", "brown"), Island("RockIsland", "stone") };
        builder.foliagePrefabs = new List<Foliage>
        {
            Foliage("Palm", "green_leafs", 5, 1),
            Foliage("Tree", "fall_leafs", 4, 2),
            Foliage("Pine", "leafs", 5, 3),
            Foliage("Bush", "leafs", 1.5f, 1, 2, 3),
        };
        builder.landscapeProjectorPrefab = Projector("LandscapeProjector");
        builder.foliageProjectorPrefab = Projector("FoliageProjector");
        builder.islandProjectorTexturePrefab = Projector("IslandProjector");
        // Each builder mask holds exactly one layer bit.
        builder.levelBuilderLayermask = Layers.Mask(Layers.LevelBuilder);
        builder.islandLayermask = Layers.Mask(Layers.Island);
        builder.foliageLayermask = Layers.Mask(Layers.Foliage);
        builder.islandColliderLayermask = Layers.Mask(Layers.IslandCollider);
        builder.badLevels = new List<int>();
        return builder;
    }

    /// <summary>
    /// Any direction other than north, east or south maps to Vector3.left, which is west.
    /// </summary>
    static Vector3 Side(Dir d) => d == Dir.NORTH ? Vector3.forward : d == Dir.EAST ? Vector3.right : d == Dir.SOUTH ? Vector3.back : Vector3.left;

    static Tile Tile(string name, string floor, int par, float difficulty, int frequency, float width, params Dir[] openings)
    {
        GameObject root = Make.Obj(name);
        root.layer = Layers.LevelBuilder;
        // The trigger box is 5.8 wide, 0.1 inside the 6-unit floor on each side, and spans y 0 to
        // 1.
        Make.Box(root, new Vector3(0, 0.5f, 0), new Vector3(5.8f, 1, 5.8f), true);
        Tile tile = root.AddComponent<Tile>();
        tile.par = par;
        tile.difficulty = difficulty;
        tile.frequency = frequency;
        tile.minimumLevel = 1;
        tile.connectors = new List<Connector>();
        // The floor box is centred at y 0.25 with a height of 0.5, so its top is at y 0.5, the
        // height connectors use.
        Level(Make.Obj("Floor", root.transform), floor, new Vector3(0, 0.25f, 0), new Vector3(width, 0.5f, 6));
        // Connectors are added in this fixed N, E, S, W order rather than in the order of
        // openings, so a tile opened SOUTH, NORTH has NORTH at index 0; Drop depends on this.
        foreach (Dir d in new[] { Dir.NORTH, Dir.EAST, Dir.SOUTH, Dir.WEST })
        {
            if (System.Array.IndexOf(openings, d) >= 0)
            {
                // The connector sits on the edge of its side, 3 units out from the centre, at the
                // floor top.
                Connector connector = Make.Add<Connector>("Connector" + d, root.transform, Side(d) * 3 + Vector3.up * 0.5f);
                connector.direction = d;
                tile.connectors.Add(connector);
            }
            else if (width == 6)
            {
                bool alongX = d == Dir.NORTH || d == Dir.SOUTH;
                // The wall centre sits 2.9 out and 0.8 up with a height of 0.6, so it spans y 0.5
                // to 1.1 above the floor; north and south walls run along X, east and west walls
                // along Z.
                Level(Make.Obj("Wall" + d, root.transform, Side(d) * 2.9f + Vector3.up * 0.8f), "light_wood",
                    Vector3.zero, alongX ? new Vector3(6, 0.6f, 0.2f) : new Vector3(0.2f, 0.6f, 6));
            }
        }
        return tile;
    }

    static void Level(GameObject go, string material, Vector3 center, Vector3 size)
    {
        go.layer = Layers.Level;
        Make.Box(go, center, size);
        Make.Renderer(go, Assets.Mat(material));
    }

    static Tile Hole(Tile tile)
    {
        // The cup is 1 unit north of the centre, on the floor top.
        Vector3 cup = new Vector3(0, 0.5f, 1);
        GameObject hole = Make.Obj("Hole", tile.transform, cup);
        hole.layer = Layers.Hole;
        Make.Box(hole, new Vector3(0, 0.1f, 0), new Vector3(0.7f, 0.3f, 0.7f), true);
        Make.Renderer(Make.Add<Flag>("Flag", tile.transform, cup).gameObject, Assets.Mat("red"));
        return tile;
    }

    static Tile Drop(Tile tile)
    {
        // The tile's trigger becomes 3 tall, centred at -0.5, so it spans y -2 to 1 and covers the
        // lower floor.
        BoxCollider bounds = tile.GetComponent<BoxCollider>();
        bounds.center = new Vector3(0, -0.5f, 0);
        bounds.size = new Vector3(5.8f, 3, 5.8f);
        // The upper floor shrinks to the south half (z -3 to 0), and the lower floor fills the
        // north half with its top at y -1.5, 2 below the upper top at 0.5.
        BoxCollider upper = tile.transform.Find("Floor").GetComponent<BoxCollider>();
        upper.center = new Vector3(0, 0.25f, -1.5f);
        upper.size = new Vector3(6, 0.5f, 3);
        Level(Make.Obj("LowerFloor", tile.transform), "green", new Vector3(0, -1.75f, 1.5f), new Vector3(6, 0.5f, 3));
        // Both side walls are at local y 0.8, so a box centred at -1 with a height of 2.6 spans
        // world y -1.5 to 1.1, from the lower floor up to the normal wall top.
        foreach (string side in new[] { "WallEAST", "WallWEST" })
        {
            BoxCollider wall = tile.transform.Find(side).GetComponent<BoxCollider>();
            wall.center = new Vector3(0, -1, 0);
            wall.size = new Vector3(0.2f, 2.6f, 6);
        }
        // Index 0 is the NORTH connector, moved down 2 to y -1.5 to meet the lower floor and
        // marked exit-only.
        tile.connectors[0].transform.localPosition += Vector3.down * 2;
        tile.connectors[0].exitOnly = true;
        return tile;
    }

    static Island Island(string name, string material)
    {
        Island island = Make.Add<Island>(name);
        island.gameObject.layer = Layers.Island;
        // The unit box centred at -0.5 puts the island's top at y 0; the Top child repeats it on
        // the IslandCollider layer.
        Make.Box(island.gameObject, new Vector3(0, -0.5f, 0), Vector3.one);
        Make.Renderer(island.gameObject, Assets.Mat(material));
        GameObject top = Make.Obj("Top", island.transform);
        top.layer = Layers.IslandCollider;
        Make.Box(top, new Vector3(0, -0.5f, 0), Vector3.one);
        return island;
    }

    static Foliage Foliage(string name, string leafs, float height, params int[] themes)
    {
        Foliage f = Make.Add<Foliage>(name);
        f.gameObject.layer = Layers.Foliage;
        // The box spans y 0 to height; the leaves below sit at 70% of it, for example 3.5 for the
        // 5-tall palm.
        Make.Box(f.gameObject, new Vector3(0, height / 2, 0), new Vector3(1.5f, height, 1.5f));
        f.minScale = 0.8f;
        f.maxScale = 1.2f;
        f.shore = false;
        f.themes = new List<int>(themes);
        Make.Renderer(Make.Obj("Trunk", f.transform), Assets.Mat("wood"));
        f.mr = Make.Renderer(Make.Obj("Leaves", f.transform, new Vector3(0, height * 0.7f, 0)), Assets.Mat(leafs));
        // The see-through copy is not cached, so each Foliage gets its own at alpha 0.3, while the
        // opaque material is the shared cached one.
        Material seeThrough = new Material(Assets.Mat(leafs));
        Color c = seeThrough.color;
        seeThrough.color = new Color(c.r, c.g, c.b, 0.3f);
        f.materials = new List<Material> { Assets.Mat(leafs) };
        f.transparentMaterials = new List<Material> { seeThrough };
        f.transparencyTimer = 0.2f;
        return f;
    }

    static Projector Projector(string name)
    {
        Projector projector = Make.Add<Projector>(name);
        projector.orthographic = true;
        // Each projector's material is the cached Material named after the projector.
        projector.material = Assets.Mat(name);
        return projector;
    }
}
