/*
 * Lifecycle hooks a state machine state exposes: Awake, Update and OnDestroy.
 */
namespace FSMHelper
{
    public interface FSMStateInterface
    {
        void Awake();
        void Update();
        void OnDestroy();
    }
}
