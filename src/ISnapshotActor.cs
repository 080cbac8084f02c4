/// <summary>
/// Actors that save a state snapshot, load one back by frame number, and clear their snapshots.
/// </summary>
public interface ISnapshotActor
{
    void LoadSnapshot(int frame);
    void SaveSnapshot();
    void ClearSnapshot();
}
