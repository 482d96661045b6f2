/*
 * Builds a bare MapManager on an 8x8 Ground with three hand-placed tiles and one ground-unit
 * obstacle. The tests then check hex distance, round trips between cells and world positions,
 * neighbour rings, reachability by move type, line of sight, path order and the selection hex
 * grid. Each test calls Map() again, so obstacles one test adds are not seen by another.
 */
using System.Linq;
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;
using Xunit;

namespace CosmoBattles.Tests
{
	// The hex map core as the game uses it: through MapManager on a scene with "Ground" and its tiles.
	public class MapTests
	{
		// 8x8 map; (3,2) a hill, (3,4) a hole, (4,3) holds a ground unit. Neighbours of (3,3): (2,3) (2,4) (3,2) (3,4) (4,3) (4,4).
		static MapManager Map()
		{
			Player.Reset();
			// The name Ground matters: the selection grid test looks the object up by it.
			GameObject ground = new GameObject("Ground");
			ground.AddComponent<GroundManager>().mapSize = new Vector2(8, 8);
			AddTile(ground, 3, 2, TileType.Unpassable);
			AddTile(ground, 3, 4, TileType.Flyable);
			AddTile(ground, 5, 5, TileType.Passable);
			GameObject go = new GameObject("Map");
			// This offset puts cell (0,0) at world (10,0,5), as the position test checks; (5,0,10)
			// then lies off the map.
			go.transform.position = new Vector3(10, 0, 5);
			MapManager map = go.AddComponent<MapManager>();
			// Marks (4,3) as held by a ground unit without any unit object.
			map.SetCellObstacleType(new Point(4, 3), ObstacleType.UnitGround);
			return map;
		}

		static void AddTile(GameObject ground, int x, int y, TileType type)
		{
			GameObject go = new GameObject("Tile");
			go.transform.parent = ground.transform;
			Tile tile = go.AddComponent<Tile>();
			tile.X = x;
			tile.Y = y;
			tile.tileType = type;
		}

		static Point P(int x, int y)
		{
			return new Point(x, y);
		}

		[Fact]
		public void CellsDistanceAndPositionsAgree()
		{
			MapManager map = Map();
			// In these offset coordinates odd columns touch y and y+1 in the next column and even
			// columns touch y-1 and y. So (1,0) and (2,1) are adjacent, but (0,0) and (1,1) are
			// two apart.
			Assert.Equal(3, map.CellsDistance(P(0, 0), P(3, 0)));
			Assert.Equal(3, map.CellsDistance(P(0, 0), P(0, 3)));
			Assert.Equal(1, map.CellsDistance(P(1, 0), P(2, 1)));
			Assert.Equal(2, map.CellsDistance(P(0, 0), P(1, 1)));
			for (int x = 0; x < 8; x++)
			{
				for (int y = 0; y < 8; y++)
				{
					// Every cell centre must map back to its own index.
					Assert.Equal(P(x, y), map.GetCellIndexByPosition(map.GetPositionByCellIndex(P(x, y))));
				}
			}
			Assert.Equal(P(0, 0), map.GetCellIndexByPosition(new Vector3(10, 0, 5)));
			// A point outside the grid gives Point.Unspecified.
			Assert.Equal(Point.Unspecified, map.GetCellIndexByPosition(new Vector3(5, 0, 10)));
			Assert.Equal(P(8, 8), map.MapSize());
		}

		[Fact]
		public void NeighbourAreasHoldTheCellsWithinTheRadius()
		{
			MapManager map = Map();
			Point[] ring = map.GetCellNeighborsIndexes(P(3, 3), 1);
			Assert.Equal(new[] { P(2, 3), P(2, 4), P(3, 2), P(3, 4), P(4, 3), P(4, 4) }, ring.OrderBy(p => p.X).ThenBy(p => p.Y));
			// The second ring adds 12 cells to the first 6, making 18; the centre is not counted.
			Assert.Equal(18, map.GetCellNeighborsIndexes(P(3, 3), 2).Length);
			// In the corner, only the two neighbours on the map come back.
			Assert.Equal(new[] { P(0, 1), P(1, 0) }, map.GetCellNeighborsIndexes(P(0, 0), 1).OrderBy(p => p.X));
		}

		[Fact]
		public void ReachabilityFollowsTheMoveType()
		{
			MapManager map = Map();
			Assert.False(map.CanPassCell(P(3, 2), UnitMoveType.Fly));
			Assert.True(map.CanPassCell(P(3, 4), UnitMoveType.Fly));
			Assert.False(map.CanPassCell(P(3, 4), UnitMoveType.Ground));
			Assert.False(map.CanPassCell(P(4, 3), UnitMoveType.Ground));
			// GroundButIgnoreUnits passes the cell held by a unit that blocks plain Ground.
			Assert.True(map.CanPassCell(P(4, 3), UnitMoveType.GroundButIgnoreUnits));
			// Only free cells are places to stop
			Point[] ground = map.GetCellNeighborsIndexesReachable(P(3, 3), 1, UnitMoveType.Ground);
			// Of (3,3)'s six neighbours, the hill (3,2), the hole (3,4) and the unit (4,3) drop
			// out, leaving three.
			Assert.Equal(new[] { P(2, 3), P(2, 4), P(4, 4) }, ground.OrderBy(p => p.X).ThenBy(p => p.Y));
			// A flyer crosses the hole, a ground unit can't
			Assert.Contains(P(3, 5), map.GetCellNeighborsIndexesReachable(P(3, 3), 2, UnitMoveType.Fly));
			Assert.DoesNotContain(P(3, 5), map.GetCellNeighborsIndexesReachable(P(3, 3), 2, UnitMoveType.Ground));
			// Nearest free cell around a cell ringed by units: two steps away
			foreach (Point p in map.GetCellNeighborsIndexes(P(6, 6), 1))
			{
				map.SetCellObstacleType(p, ObstacleType.UnitGround);
			}
			Point free = map.GetCellNeighbourReachable(P(6, 6), UnitMoveType.Ground);
			Assert.Equal(2, map.CellsDistance(P(6, 6), free));
			// The chosen cell must also be free.
			Assert.False(map.CheckObstacle(free));
		}

		[Fact]
		public void HillsBlockDirectFireOnly()
		{
			MapManager map = Map();
			// From (3,3) to (3,0) the line crosses the hill at (3,2): Ground fire is blocked in
			// both directions, Artillery and Fly shots are not, and toward (3,6) nothing is in the
			// way.
			Assert.False(map.CheckLOS(P(3, 3), P(3, 0), UnitShootType.Ground));
			Assert.False(map.CheckLOS(P(3, 0), P(3, 3), UnitShootType.Ground));
			Assert.True(map.CheckLOS(P(3, 3), P(3, 0), UnitShootType.Artillery));
			Assert.True(map.CheckLOS(P(3, 3), P(3, 0), UnitShootType.Fly));
			Assert.True(map.CheckLOS(P(3, 3), P(3, 6), UnitShootType.Ground));
			// Attackable areas apply the same line-of-sight rule.
			Assert.DoesNotContain(P(3, 0), map.GetCellNeighborsIndexesAttackable(P(3, 3), 3, UnitShootType.Ground));
			Assert.Contains(P(3, 0), map.GetCellNeighborsIndexesAttackable(P(3, 3), 3, UnitShootType.Artillery));
		}

		[Fact]
		public void PathRunsFromTargetBackToStart()
		{
			MapManager map = Map();
			// A Ground path from (3,3) to (3,5) must go round the hole at (3,4), yet each step is
			// still one cell.
			Point[] walk = map.GetPathCellIndex(P(3, 3), P(3, 5), UnitMoveType.Ground);
			Assert.Equal(P(3, 5), walk[0]);
			Assert.Equal(P(3, 3), walk[walk.Length - 1]);
			Assert.DoesNotContain(P(3, 4), walk);
			for (int i = 1; i < walk.Length; i++)
			{
				Assert.Equal(1, map.CellsDistance(walk[i - 1], walk[i]));
			}
			// A flyer crosses the hole directly: three cells, target first.
			Assert.Equal(new[] { P(3, 5), P(3, 4), P(3, 3) }, map.GetPathCellIndex(P(3, 3), P(3, 5), UnitMoveType.Fly));
			Vector3[] positions = map.GetPathPosition(P(3, 3), P(3, 5), UnitMoveType.Ground);
			// GetPathPosition keeps the same target-first order, as world positions.
			Assert.Equal(map.GetPositionByCellIndex(P(3, 5)), positions[0]);
			// Unreachable: a hill, an occupied cell (unless units are ignored), off the map
			Assert.Empty(map.GetPathCellIndex(P(3, 3), P(3, 2), UnitMoveType.Ground));
			Assert.Empty(map.GetPathCellIndex(P(3, 3), P(4, 3), UnitMoveType.Ground));
			// With units ignored, the path to the adjacent (4,3) is just target and start: two
			// cells.
			Assert.Equal(2, map.GetPathCellIndex(P(3, 3), P(4, 3), UnitMoveType.GroundButIgnoreUnits).Length);
			// (9,3) lies beyond the 8-wide map.
			Assert.Empty(map.GetPathCellIndex(P(3, 3), P(9, 3), UnitMoveType.Ground));
		}

		[Fact]
		public void SelectionGridSkipsFillersAndMarksCells()
		{
			MapManager map = Map();
			HexGridController grid = GameObject.Find("Ground").AddComponent<HexGridController>();
			// The Unspecified entry is dropped, so the Move row keeps (2,3) then (0,0), and marker
			// index 1 is (0,0).
			grid.ShowSelectionHexGrid(HexType.Move, new[] { P(2, 3), Point.Unspecified, P(0, 0) });
			Assert.True(grid.checkIfPointInsideSelection(HexType.Move, P(0, 0)));
			Assert.False(grid.checkIfPointInsideSelection(HexType.Move, Point.Unspecified));
			Assert.False(grid.checkIfPointInsideSelection(HexType.Shoot, P(2, 3)));
			Point[][] rows = grid.GetSelectionGrids();
			Assert.Equal(new[] { P(2, 3), P(0, 0) }, rows[(int)HexType.Move]);
			// A type never shown has a null row, and clearing the grid sets Move's row back to
			// null.
			Assert.Null(rows[(int)HexType.Shoot]);
			GameObject marker = grid.GetSelectionGridObject((int)HexType.Move, 1);
			Assert.Equal(map.GetPositionByCellIndex(P(0, 0)), marker.transform.position);
			// The hex that is drawn is the marker's first child.
			Assert.NotNull(marker.transform.GetChild(0).gameObject.renderer.material);
			grid.ClearSelectionHexGrid();
			Assert.Null(grid.GetSelectionGrids()[(int)HexType.Move]);
		}
	}
}
