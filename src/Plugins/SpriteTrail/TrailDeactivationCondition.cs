/*
 * Conditions that turn a sprite trail off: manually, by velocity magnitude, or by time.
 */
namespace SpriteTrail {
	public enum TrailDeactivationCondition {
		Manual,
		VelocityMagnitude,
		Time,
	}
}
