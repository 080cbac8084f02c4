/*
 * Whether new trail elements spawn by time, by frame count, or by distance moved.
 */
namespace SpriteTrail {
	public enum TrailElementSpawnCondition {
		Time,
		FrameCount,
		Distance,
	}
}
