/*
 * Whether trail elements expire after a set time or by element count.
 */
namespace SpriteTrail {
	public enum TrailElementDurationCondition {
		Time,
		ElementCount,
	}
}
