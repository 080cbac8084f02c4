// Stand-in for the SpriteTrail asset (afterimage trails): draws nothing, keeps the state the code sets (the Trail*Condition enums are in src).
namespace SpriteTrail
{
    public class SpriteTrail : UnityEngine.MonoBehaviour
    {
        public bool generatorEnabled = true;
        public bool emitting;
        // Segments appended since the last clear.
        public int segmentCount;

        public void EnableTrailGenerator() { generatorEnabled = true; }
        public void DisableTrailGenerator() { generatorEnabled = false; }
        public void StartEmitting() { emitting = true; }
        public void StopEmitting() { emitting = false; }
        public bool IsEmitting() { return emitting; }
        public void AppendSegment() { segmentCount++; }
        public void ClearTrail() { segmentCount = 0; }
    }
}
