// A plain stand-in of the host game's world, not the game: it only holds voxels in a grid,
// with no drawing, trains or saved worlds. Only what the plug-in calls, written from its callers.
using System;

namespace freetrain.world
{
	public struct Location
	{
		public int x, y, z;

		public Location(int x, int y, int z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public class World
	{
		public static World world;

		public readonly Location size;
		public readonly int waterLevel;
		private readonly Voxel[,,] voxels;

		public World(Location size, int waterLevel)
		{
			this.size = size;
			this.waterLevel = waterLevel;
			voxels = new Voxel[size.x, size.y, size.z];
		}

		// The stand-in's cells are laid out as its Locations.
		public Location toXYZ(int x, int y, int z)
		{
			return new Location(x, y, z);
		}

		public bool isOutsideWorld(Location loc)
		{
			return loc.x < 0 || loc.y < 0 || loc.z < 0 || loc.x >= size.x || loc.y >= size.y || loc.z >= size.z;
		}

		public Voxel this[Location loc]
		{
			get { return isOutsideWorld(loc) ? null : voxels[loc.x, loc.y, loc.z]; }
			internal set { voxels[loc.x, loc.y, loc.z] = value; }
		}
	}

	public class Voxel
	{
	}

	public class TrafficVoxel : Voxel
	{
		public freetrain.world.rail.RailRoad railRoad;

		// The TrafficVoxel of the cell, a new one on an empty cell, null when another kind is there.
		public static TrafficVoxel getOrCreate(Location loc)
		{
			if(World.world[loc] == null)
			{
				World.world[loc] = new TrafficVoxel();
			}
			return World.world[loc] as TrafficVoxel;
		}
	}

	// Eight directions, index 0..7 clockwise from north; north is towards a smaller y.
	public class Direction
	{
		public readonly int index;
		internal readonly int offsetX, offsetY;
		private static readonly Direction[] all = new Direction[8];

		static Direction()
		{
			int[] dx = { 0, 1, 1, 1, 0, -1, -1, -1 };
			for(int i = 0; i < 8; i++)
			{
				all[i] = new Direction(i, dx[i], -dx[(i + 2) % 8]);
			}
		}

		private Direction(int index, int offsetX, int offsetY)
		{
			this.index = index;
			this.offsetX = offsetX;
			this.offsetY = offsetY;
		}

		public static Direction get(int index)
		{
			return all[index];
		}

		// The angle between two directions in steps of 45 degrees, 0..4.
		public static int angle(Direction a, Direction b)
		{
			int d = (a.index - b.index + 8) % 8;
			return Math.Min(d, 8 - d);
		}
	}
}
