// The race tracks, built by the game's own editor tools as the level designer did: Spline.Create,
// AddPoint, the points and tangents dragged into a loop, CrossSections and checkpoints set in the
// inspector, then the rebuild OnDrawGizmos runs (calculateInterpolation, createMesh,
// createCheckpoints, createStartpositions) and createMiniMap; the rest of the level around it.
using UnityEngine;

public static partial class Scenes
{
    // A short loop on a 600 x 600 terrain, inside the minimap's LevelOrigin..LevelMax square.
    static readonly Vector3[] Loop = {
        new Vector3(500, 20, 300), new Vector3(400, 24, 413), new Vector3(200, 32, 413),
        new Vector3(100, 36, 300), new Vector3(200, 28, 187), new Vector3(400, 20, 187) };

    /// <summary>
    /// This is static, so the map persists across every track scene built in this run, through all
    /// three names that share BuildTrack.
    /// </summary>
    static Texture2D miniMap;

    static partial void RegisterTracks()
    {
        // All three scene names build the same track.
        foreach (var name in new[] { "P01_01", "P02_01", "01_test_track" })
            Engine.RegisterScene(name, BuildTrack);
        Engine.RegisterAsset("TrackRock", () =>
        {
            var rock = Make("TrackRock", null, typeof(MeshFilter), typeof(MeshRenderer));
            rock.GetComponent<MeshFilter>().sharedMesh = Mesh.Box("Rock");
            return rock;
        });
    }

    static void BuildTrack()
    {
        var terrain = Make("Terrain", null, typeof(Collider)).AddComponent<Terrain>();
        terrain.terrainData = new TerrainData(65, new Vector3(600, 100, 600)) { name = "TrackTerrain" };
        Make("LevelOrigin");
        // The 600 by 600 terrain runs from LevelOrigin at 0 to LevelMax at (600,0,600).
        Make("LevelMax").transform.position = new Vector3(600, 0, 600);

        var road = Make("CrossSection").AddComponent<CrossSection>();
        road.transform.position = new Vector3(300, 0, 40);
        var narrow = Make("CrossSectionNarrow").AddComponent<CrossSection>();
        narrow.transform.position = new Vector3(360, 0, 40);
        narrow.Name = "Narrow";
        narrow.points.Clear();
        // The narrow section drops its default points for a profile 30 wide and 1 deep, from x −15
        // to 15.
        foreach (var p in new[] { new Vector2(-15, -1), new Vector2(15, -1), new Vector2(15, 0), new Vector2(-15, 0) }) narrow.AddPoint(p);

        Spline spline = Spline.Create();
        spline.name = "Track";
        spline.checkMat = new Material { name = "CheckpointMaterial" };
        spline.fontMat = new Material { name = "FontMaterial" };
        spline.font = new Font { name = "Arial" };
        spline.closed = true;
        spline.samples = 20;
        spline.InsertPos = 2;
        spline.StartPositions = 80;
        spline.StartWidth = 8;
        spline.StartLength = 15;
        spline.StartHeight = 3;
        spline.Terra = terrain;
        spline.TerrainOffset = -1;
        while (spline.points.Count < Loop.Length) spline.AddPoint();
        for (int i = 0; i < Loop.Length; i++)
        {
            // dragged into place: the tangent handle at the Catmull-Rom slope through the neighbours
            GameObject point = spline.points[i];
            // The modulo wraps the neighbours so the loop closes. For i of 0, this is (Loop[1] −
            // Loop[5]) × 0.5 = (0,4,226) × 0.5 = (0,2,113).
            Vector3 tangent = (Loop[(i + 1) % Loop.Length] - Loop[(i + Loop.Length - 1) % Loop.Length]) * 0.5f;
            point.transform.position = Loop[i];
            // Child 0 and the SplinePoint both get the same position and tangent, so the handle
            // and the component agree.
            point.transform.GetChild(0).position = Loop[i] + tangent;
            SplinePoint sp = point.GetComponent<SplinePoint>();
            sp.position = Loop[i];
            sp.tangent = tangent;
            sp.width = 1;
            sp.meshLength = 100;
            // Point 3, at (100,36,300), the far end of the loop, takes the narrow section; the
            // rest take the standard road.
            sp.CrossSection = (i == 3 ? narrow : road).gameObject;
            // Even points are checkpoints, so points 0, 2 and 4 are marked.
            sp.isCheck = i % 2 == 0;
            sp.CheckSize = new Vector3(70, 30, 2);
        }
        // The rebuild steps run in this order: interpolation from the samples, then the mesh,
        // checkpoints and start positions. createStartpositions is reached by name through
        // Engine.Call.
        spline.calculateInterpolation(spline.samples);
        spline.createMesh();
        spline.createCheckpoints();
        Engine.Call(spline, "createStartpositions");
        // the map is an asset the tool saves with the level: made once, the same for every loop built alike
        if (miniMap == null) { spline.createMiniMap(); miniMap = spline.miniMap; }
        else spline.miniMap = miniMap;

        var race = spline.gameObject.AddComponent<RaceController>();
        race.laps = 1;
        // A gravity of 20 matches the value the racer's hover gains are set for.
        race.gravity = new Vector3(0, -20, 0);

        // Checkpoint0, Checkpoint1 and so on are found one by one. The walk stops at the first
        // number with no object.
        for (int n = 0; GameObject.Find("Checkpoint" + n) is GameObject check; n++)
        {
            var gate = Make("Gate" + n, null, typeof(MeshFilter));
            // The gate box is 70 × 30 × 2, the same as the CheckSize given to every checkpoint
            // point.
            gate.GetComponent<MeshFilter>().sharedMesh = Mesh.Box("Gate", 70, 30, 2);
            gate.AddComponent<MeshRenderer>().materials = new[] { new Material { name = "GateFrame" }, new Material { name = "GateLight" } };
            gate.transform.position = check.transform.position;
            gate.transform.rotation = check.transform.rotation;
            Make("GateBeam", gate.transform).AddComponent<LineRenderer>();
            gate.AddComponent<CheckPointModell>();
            check.GetComponent<Checkpoint>().CheckModells = new[] { gate };
        }

        var camera = Make("Main Camera", null, typeof(Camera), typeof(CameraController));
        camera.tag = "MainCamera";
        // The camera starts 10 up and 20 back in z from the last loop point, at (400,30,167).
        camera.transform.position = Loop[5] + new Vector3(0, 10, -20);

        var rotor = Make("Rotor").AddComponent<RotateIt>();
        rotor.rotor = Make("RotorBlades", rotor.transform, typeof(MeshFilter), typeof(MeshRenderer));
        rotor.rotor.GetComponent<MeshFilter>().sharedMesh = Mesh.Box("RotorBlades", 30, 1, 3);
        rotor.transform.position = new Vector3(300, 40, 300);
        rotor.speed = 2;

        var energy = Make("EnergyLine", null, typeof(LineRenderer)).AddComponent<EnergyTrailAnim>();
        energy.pos = new System.Collections.Generic.List<Vector3>();
        energy.strength = new System.Collections.Generic.List<float> { 0, 0.5f, 1, 0.5f, 0 };
        // Five points fall from y 40 to 8 in steps of 8 below the rotor's centre. The strength
        // list rises from 0 to 1 at the middle and back.
        for (int i = 0; i < 5; i++) energy.pos.Add(new Vector3(300, 40 - 8 * i, 300));
        energy.GetComponent<LineRenderer>().SetVertexCount(5);
        energy.MaxOffset = new Vector3(0.5f, 0.5f, 0.5f);

        ScatterObjects scatter = ScatterObjects.Create();
        scatter.toScatterObjects.Add((GameObject)Engine.LoadAsset("TrackRock"));
        scatter.Center = new Vector3(300, 100, 300);
        scatter.Radius = 40;
        scatter.Count = 12;
        scatter.Scale = new Vector2(2, 6);
        scatter.Deviation = 1;
        // Twelve TrackRock copies are placed within radius 40 of (300,100,300), at scales between
        // 2 and 6.
        scatter.scatter();
    }
}
