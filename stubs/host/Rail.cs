// A plain stand-in of the host game's rails, not the game: a rail is the set of directions by
// which it leaves its voxel, with no drawing or trains. Only what the plug-in calls.
namespace freetrain.world.rail
{
	public class RailPattern
	{
		private readonly int bits;	// one bit per Direction index

		private RailPattern(int bits)
		{
			this.bits = bits;
		}

		public static RailPattern get(Direction a, Direction b)
		{
			return new RailPattern(1 << a.index | 1 << b.index);
		}

		public static RailPattern getJunction(Direction a, Direction b, Direction c)
		{
			return new RailPattern(1 << a.index | 1 << b.index | 1 << c.index);
		}

		public bool hasRail(int index)
		{
			return (bits >> index & 1) != 0;
		}
	}

	public abstract class RailRoad
	{
		private readonly RailPattern pattern;

		protected RailRoad(TrafficVoxel v, RailPattern pattern)
		{
			this.pattern = pattern;
			v.railRoad = this;
		}

		public RailPattern getPattern()
		{
			return pattern;
		}
	}

	public class SingleRailRoad : RailRoad
	{
		public SingleRailRoad(TrafficVoxel v, RailPattern pattern) : base(v, pattern) {}
	}

	public class JunctionRailRoad : RailRoad
	{
		public JunctionRailRoad(TrafficVoxel v, RailPattern pattern) : base(v, pattern) {}
	}

	// A slope is four voxels in a row along climbDir, levels 0 to 3, the upper two one z higher.
	public class SlopeRailRoad : RailRoad
	{
		public readonly int level;
		public readonly Direction climbDir;

		private SlopeRailRoad(TrafficVoxel v, Direction climbDir, int level)
			: base(v, RailPattern.get(climbDir, Direction.get((climbDir.index + 4) % 8)))
		{
			this.climbDir = climbDir;
			this.level = level;
		}

		private static Location cell(Location foot, Direction d, int level)
		{
			return new Location(foot.x + d.offsetX * level, foot.y + d.offsetY * level, foot.z + level / 2);
		}

		public static bool canCreateSlope(Location foot, Direction d)
		{
			for(int i = 0; i < 4; i++)
			{
				Location loc = cell(foot, d, i);
				if(World.world.isOutsideWorld(loc) || World.world[loc] != null)
				{
					return false;
				}
			}
			return true;
		}

		public static void createSlope(Location foot, Direction d)
		{
			for(int i = 0; i < 4; i++)
			{
				new SlopeRailRoad(TrafficVoxel.getOrCreate(cell(foot, d, i)), d, i);
			}
		}
	}
}
