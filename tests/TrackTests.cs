/*
 * These tests check tracks built from a Spline: editing by moved points and inspector calls,
 * scattered objects, the lookup by distance, checkpoints, start slots and the minimap. Each test
 * starts a fresh Run at a scene, with editor true for the editing tests, then reads the built
 * objects back through Run.Find and the Spline on the Track object. The class does not derive from
 * WithRelay, so no relay is started.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TrackTests
{
    static Spline Track => Run.Find("Track").GetComponent<Spline>();

    [Fact]
    public void J23_EditorRebuildsTheTrackFromDraggedPointsAndInspectorButtons()
    {
        var run = new Run("P01_01", editor: true);
        Spline track = Track;
        Vector3 between = track.interpolation[50];
        run.Exec("move p2 220 40 430", "frames 1");
        // p2 lands at interpolation index 40, which is 20 samples per point.
        Assert.Equal(new Vector3(220, 40, 430), track.interpolation[40]);
        Assert.NotEqual(between, track.interpolation[50]);
        // Checkpoint1 follows p2, since checkpoint k sits at point 2k.
        Assert.Equal(new Vector3(220, 40, 430), Run.Find("Checkpoint1").transform.position);
        run.Exec("move t2 150 40 470", "frames 1");
        // The tangent is the handle minus its point: (150, 40, 470) minus (220, 40, 430) gives
        // (-70, 0, 40).
        Assert.Equal(new Vector3(-70, 0, 40), Run.Find("p2").GetComponent<SplinePoint>().tangent);

        // FitTerrain: the heightmap row follows z, the column x; under p0 (500, 20, 300) the road's top less 1
        run.Exec("call Track Spline.FitTerrain");
        float[,] heights = track.Terra.terrainData.GetHeights(0, 0, 65, 65);
        Assert.InRange(heights[32, 54] * 100, 18.5f, 19.5f);
        // A corner far from the road stays at zero.
        Assert.Equal(0, heights[0, 0]);

        run.Exec("call Track Spline.InsertPoint 2");
        // After an insert at 2, the points are renamed so the names run p0 to p6 in order again.
        Assert.Equal(new[] { "p0", "p1", "p2", "p3", "p4", "p5", "p6" }, track.points.Select(p => p.name));
        Assert.Equal(new Vector3(270, 40, 430), track.points[2].transform.position);
        // Each handle is renamed with its point, so points[3] holds t3.
        Assert.Equal("t3", track.points[3].transform.GetChild(0).name);

        // Create with "-" makes a new spline that is open and has two points.
        Assert.Matches(@"Spline \(enabled\) .*closed=False points=\[p0, p1\]", run.Exec("call - Spline.Create"));

        // the profiles get a fifth point and the new open spline the road's: each spline builds its own mesh
        Spline fresh = Engine.Objects.Select(g => g.GetComponent<Spline>()).Last(s => s != null);
        foreach (var profile in new[] { "CrossSection", "CrossSectionNarrow" }) Run.Find(profile).GetComponent<CrossSection>().AddPoint(new Vector2(0, 1));
        foreach (GameObject point in fresh.points) point.GetComponent<SplinePoint>().CrossSection = Run.Find("CrossSection");
        Assert.DoesNotContain("Exception", run.Exec("move p3 240 40 430", "frames 1"));
        foreach (Spline spline in new[] { track, fresh })
            Assert.Equal(spline.interpolation.Count * 5, spline.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
        // allPathLength holds one running length per interpolated sample.
        Assert.Equal(fresh.interpolation.Count, fresh.allPathLength.Count);
    }

    [Fact]
    public void J24_ScatterPlacesCountCopiesAroundTheCentreAndDelRemovesThem()
    {
        var run = new Run("01_test_track", editor: true);
        var scatter = Run.Find("Scatter").GetComponent<ScatterObjects>();
        run.Exec("call Scatter ScatterObjects.del");
        Assert.Equal(0, scatter.transform.childCount);
        run.Exec("call Scatter ScatterObjects.scatter");
        Assert.Equal(scatter.Count, scatter.transform.childCount);
        foreach (Transform copy in scatter.transform)
        {
            Vector3 off = copy.position - scatter.Center;
            Assert.True(Mathf.Abs(off.x) <= scatter.Radius && Mathf.Abs(off.y) <= scatter.Radius && Mathf.Abs(off.z) <= scatter.Radius);
        }
        run.Exec("call Scatter ScatterObjects.del");
        Assert.Equal(0, scatter.transform.childCount);
        int objects = Engine.Objects.Count();
        Assert.Contains("ScatterObjects (enabled)", run.Exec("call - ScatterObjects.Create"));
        Assert.Equal(objects + 1, Engine.Objects.Count());
    }

    [Fact]
    public void PlayedTrackHasOneLookupEntryPerUnitOfLengthThatWrapsBothWays()
    {
        new Run("P02_01");
        Spline track = Track;
        int n = track.posOnDist.Count;
        // The lookup has one entry per whole unit of path length.
        Assert.Equal((int)track.allPathLength.Last(), n);
        Assert.Equal(n, track.forwOnDist.Count);
        var race = Run.Find("Track").GetComponent<RaceController>();
        // Lookups wrap both ways: n + 10 gives entry 10, and -3 gives entry n - 3.
        Assert.Equal(track.posOnDist[10], race.getPosByDist(n + 10));
        Assert.Equal(track.posOnDist[n - 3], race.getPosByDist(-3));
        Assert.Equal(n - 1, race.getMaxDist());
    }

    [Fact]
    public void CheckpointsAreNumberedAlongTheTrackAndRaysPassThem()
    {
        new Run("P01_01");
        Spline track = Track;
        // There are three checkpoints, numbered 0 to 2.
        Assert.Null(Run.Find("Checkpoint3"));
        float last = -1;
        for (int k = 0; k < 3; k++)
        {
            var check = Run.Find("Checkpoint" + k).GetComponent<Checkpoint>();
            Assert.Equal(track.points[2 * k].transform.position, check.transform.position);
            // The distance is the running length at point 2k, whose sample index is 2k times
            // samples.
            Assert.Equal(track.allPathLength[2 * k * track.samples], check.distOnTrack);
            Assert.True(check.distOnTrack > last);
            last = check.distOnTrack;
            Assert.Equal(3, check.numberOfCheckpoints);
            Assert.True(check.collider.isTrigger);
            Assert.NotNull(check.CheckModells[0].GetComponent<CheckPointModell>());
            // the trigger is on layer 2: a ray down through it meets the road
            Assert.True(Physics.Raycast(new Ray(check.transform.position + Vector3.up * 10, -Vector3.up), out RaycastHit hit, 100));
            Assert.Equal("Track", hit.collider.name);
        }
    }

    [Fact]
    public void EightStartSlotsAlternateSidesOnTheRoadBeforeTheLine()
    {
        new Run("01_test_track");
        Spline track = Track;
        int lastIndex = 0;
        // Slots from 8 down to 1 lie ever further along the track.
        for (int k = 8; k >= 1; k--)
        {
            Vector3 slot = Run.Find("StartPosition" + k).transform.position;
            int i = Enumerable.Range(0, track.interpolation.Count).OrderBy(j => (track.interpolation[j] - slot).sqrMagnitude).First();
            float side = Vector3.Dot(slot - track.interpolation[i], Vector3.Cross(track.Forw[i], track.Up[i]));
            // The side is measured along the cross of forward and up: even slots lie 8 units one
            // way and odd slots 8 units the other.
            Assert.Equal(k % 2 == 0 ? 8 : -8, side, 1);
            Assert.True(i > lastIndex);
            lastIndex = i;
            // a hover ray from the slot meets the road's top, StartHeight below; from inside the road it meets nothing
            Assert.True(Physics.Raycast(new Ray(slot, -Vector3.up), out RaycastHit hit, 10));
            Assert.Equal("Track", hit.collider.name);
            // The slot hovers 3 units above the road's top.
            Assert.Equal(3, hit.distance, 1);
            Assert.False(Physics.Raycast(new Ray(slot - Vector3.up * 3.5f, -Vector3.up), out hit, 10));
        }
    }

    [Fact]
    public void MinimapMarksTheRoadAndLeavesTheRestClear()
    {
        new Run("P01_01");
        Texture2D map = Track.miniMap;
        // 1024 pixels over the 600 units from LevelOrigin to LevelMax
        Assert.Equal(new Color(1, 1, 1, 0.5f), map.GetPixel(853, 512));
        Assert.Equal(Color.clear, map.GetPixel(512, 512));
        // The middle and a corner of the map are off the road, so they stay clear.
        Assert.Equal(Color.clear, map.GetPixel(10, 10));
    }
}
