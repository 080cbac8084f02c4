/*
 * Conditions that turn a sprite trail on: always, manually, or by velocity magnitude.
 */
namespace SpriteTrail {
	public enum TrailActivationCondition {
		AlwaysEnabled,
		Manual,
		VelocityMagnitude
	}
}
