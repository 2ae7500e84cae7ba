using UnityEngine;
using Xunit;

public class MapTests
{
    [Fact]
    public void StairJoinsRoadsAndClosedDoorBlocksIt()
    {
        // Two roads joined by a stair, added the way GameScene.buildMap does, with a door node on
        // the stair placed as buildMap places it.
        Map map = Map.instance;
        map.clear();
        map.addMainPathByLine(new Vector2(0, 0), new Vector2(10, 0));
        map.addMainPathByLine(new Vector2(0, 5), new Vector2(10, 5));
        map.addMainPathByLine(new Vector2(8, 5), new Vector2(3, 0));
        Vector2 hit = new Vector2();
        Assert.True(map.getVerticalLineIntersectionEx(new Vector2(5.5f, 2.6f), ref hit));
        Map.Node door = map.addSingleNode(hit, false);
        Assert.False(map.getVerticalLineIntersection(new Vector2(20, 3), ref hit));
        int pathCount = map.paths.Count;

        // As Character.moveTo: temporary nodes under origin and destination, then the route.
        map.getVerticalLineIntersection(new Vector2(1, 0.01f), ref hit);
        Map.Node from = map.addSingleNode(hit, false);
        map.getVerticalLineIntersection(new Vector2(9, 6), ref hit);
        Map.Node to = map.addSingleNode(hit);
        Vector3[] points;
        Assert.True(map.getShortestPathPoints(from, to, out points, new Vector2(0, 1)));
        Assert.Equal(5, points.Length);
        Assert.Equal(new[] { 1f, 3f, 5.5f, 8f, 9f }, System.Array.ConvertAll(points, p => p.x));
        Assert.Equal(3.5f, points[2].y);

        door.obstructed = true;
        Assert.False(map.getShortestPathPoints(from, to, out points, Vector2.zero));
        map.removeSingleNode(from, false);
        map.removeSingleNode(to, false);
        Assert.Equal(pathCount, map.paths.Count);
    }
}
