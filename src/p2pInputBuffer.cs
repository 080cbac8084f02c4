/*
 * Buffers networked per-frame inputs for the two sides so that each simulation step reads one
 * input per side despite network jitter. Messages become PawnBufferedInput or
 * SelectorBufferedInput values, and PutIn pushes them into a side's InputBuffer. Prepare moves
 * them toward the output queue and TakeOut reads them, while p2pInputBufferPack drives the left
 * and right buffers together and expects PrepareAll before each TakeOut. Each buffer releases
 * nothing until it reaches its target depth; after that it drops and merges a head input after a
 * long overflow, or adds a fake input when it runs short. Logging goes through the static ShowLog
 * and Log fields, which C# keeps separately for each closed generic InputBuffer type.
 */
using System.Collections.Generic;

/// <summary>
/// Holds one InputBuffer per side in a dictionary keyed by bool, where true means the left side,
/// and gives every buffer the same target depth.
/// </summary>
public class p2pInputBufferPack<T> where T : BufferedInput<T>, new()
{
    private int _state;

    public p2pInputBufferPack(int bufferSize)
    {
        _bufferSize = bufferSize;
        _inputBuffer = new Dictionary<bool, InputBuffer<T>>();
        _inputBuffer[true] = new InputBuffer<T>(_bufferSize);
        _inputBuffer[false] = new InputBuffer<T>(_bufferSize);
    }

    /// <summary>
    /// Logging is on only while the right side is fed, so the shared Log traces the right-side
    /// buffer. Both input types' flags are set whatever T is, because each flag is static per
    /// closed type.
    /// </summary>
    public void PutIn(bool leftSide, T t)
    {
        InputBuffer<PawnBufferedInput>.ShowLog = !leftSide;
        InputBuffer<SelectorBufferedInput>.ShowLog = !leftSide;
        _inputBuffer[leftSide].PutIn(t);
    }

    /// <summary>
    /// The left buffer is stepped with logging off and the right one with it on, so the logs record
    /// only the right side. Call this once per step before TakeOut, because only Prepare tops up an
    /// empty output queue with a fake input.
    /// </summary>
    public void PrepareAll()
    {
        InputBuffer<SelectorBufferedInput>.ShowLog = false;
        InputBuffer<PawnBufferedInput>.ShowLog = false;
        _inputBuffer[true].Prepare();
        InputBuffer<SelectorBufferedInput>.ShowLog = true;
        InputBuffer<PawnBufferedInput>.ShowLog = true;
        _inputBuffer[false].Prepare();
        _state = 1;
    }

    /// <summary>
    /// Reads one input from each side in the same left-then-right logging order as PrepareAll, then
    /// empties both static logs so each step's trace starts fresh.
    /// </summary>
    public void TakeOut(out T leftInput, out T rightInput)
    {
        InputBuffer<SelectorBufferedInput>.ShowLog = false;
        InputBuffer<PawnBufferedInput>.ShowLog = false;
        leftInput = _inputBuffer[true].TakeOut();
        InputBuffer<SelectorBufferedInput>.ShowLog = true;
        InputBuffer<PawnBufferedInput>.ShowLog = true;
        rightInput = _inputBuffer[false].TakeOut();
        _state = 0;
        if (InputBuffer<SelectorBufferedInput>.Log != "")
        {
            InputBuffer<SelectorBufferedInput>.Log = "";
        }
        if (InputBuffer<PawnBufferedInput>.Log != "")
        {
            InputBuffer<PawnBufferedInput>.Log = "";
        }
    }

    private readonly int _bufferSize;
    private Dictionary<bool, InputBuffer<T>> _inputBuffer;

}

/// <summary>
/// Per-frame controls for one pawn; InstanceId carries the pawn id from the message.
/// </summary>
public class PawnBufferedInput : BufferedInput<PawnBufferedInput>
{
    public UnityEngine.Vector2 Direction;
    public bool Action0Down;
    public bool Action0Stay;
    public bool Action1Down;
    public bool Action1Stay;

    public static PawnBufferedInput FromMessage(PawnInputMessage message)
    {
        return new PawnBufferedInput()
        {
            RaiseBy = message.RaiseBy,
            LocalFrame = message.LocalFrame,
            IsFake = false,
            InstanceId = message.PawnID,
            Direction = message.Joystick,
            Action0Down = message.Action0Down,
            Action0Stay = message.Action0Stay,
            Action1Down = message.Action1Down,
            Action1Stay = message.Action1Stay,
        };
    }

    /// <summary>
    /// Merges other into this input only when both belong to the same instance. Direction is
    /// replaced by other's, and each button flag becomes true if either input had it, so a press in
    /// a dropped frame is not lost.
    /// </summary>
    public override void TryMergeContentFrom(PawnBufferedInput other)
    {
        if (InstanceId != other.InstanceId)
        {
            return;
        }

        Direction = other.Direction;
        Action0Down |= other.Action0Down;
        Action0Stay |= other.Action0Stay;
        Action1Down |= other.Action1Down;
        Action1Stay |= other.Action1Stay;
    }

    /// <summary>
    /// A fake keeps only the held stick direction and Action0Stay from other. Its Down flags and
    /// Action1Stay stay false, so a fake never repeats a one-frame press.
    /// </summary>
    public override void FakeIt(PawnBufferedInput other)
    {
        Direction = other.Direction;
        Action0Stay = other.Action0Stay;
    }
}

public class SelectorBufferedInput : BufferedInput<SelectorBufferedInput>
{
    public bool Up;
    public bool Down;
    public bool Left;
    public bool Right;
    public bool Confirm;
    public bool Cancel;
    public bool Reset;
    public bool SwitchPawn;
    public bool StartBattle;

    /// <summary>
    /// InstanceId is 0 for player one and 1 otherwise. The message's Ban, Change and Hold fields
    /// feed Reset, SwitchPawn and StartBattle.
    /// </summary>
    public static SelectorBufferedInput FromMessage(SelectorInputMessage message)
    {
        return new SelectorBufferedInput()
        {
            RaiseBy = message.RaiseBy,
            LocalFrame = message.LocalFrame,
            IsFake = false,
            InstanceId = message.IsP1 ? 0 : 1,
            Up = message.Up,
            Down = message.Down,
            Left = message.Left,
            Right = message.Right,
            Confirm = message.Confirm, 
            Cancel = message.Cancel, 
            Reset = message.Ban,
            SwitchPawn = message.Change,
            StartBattle = message.Hold
        };
    }

    /// <summary>
    /// Directional, Confirm and Cancel flags are ORed so no press is lost, while Reset, SwitchPawn
    /// and StartBattle simply take other's values.
    /// </summary>
    public override void TryMergeContentFrom(SelectorBufferedInput other)
    {
        if (InstanceId != other.InstanceId)
        {
            return;
        }

        Up |= other.Up;
        Down |= other.Down;
        Left |= other.Left;
        Right |= other.Right;
        Confirm |= other.Confirm; 
        Cancel |= other.Cancel; 
        Reset = other.Reset;
        SwitchPawn = other.SwitchPawn;
        StartBattle = other.StartBattle;
    }

    /// <summary>
    /// Left empty, so a fake selector input has every button false and carries only the base fields
    /// that Prepare sets.
    /// </summary>
    public override void FakeIt(SelectorBufferedInput other)
    {
        
    }
}

/// <summary>
/// Base fields every buffered input carries. A default-constructed input, such as the one TakeOut
/// returns before initialization, holds InstanceId -1 and LocalFrame 0.
/// </summary>
public abstract class BufferedInput<T>
{
    public ulong RaiseBy = 0;
    public int LocalFrame = 0;
    public bool IsFake = false;
    public int InstanceId = -1;

    public abstract void TryMergeContentFrom(T other);
    public abstract void FakeIt(T other);

}

/// <summary>
/// Two-stage jitter buffer: PutIn appends to _inQueue, then Prepare moves everything to _outQueue
/// and steers its length toward _bufferSize before TakeOut removes one entry.
/// </summary>
public class InputBuffer<T> where T : BufferedInput<T>, new()
{
    public InputBuffer(int bufferSize)
    {
        _bufferSize = bufferSize;
        _initialized = false;
    }

    /// <summary>
    /// Waits until at least _bufferSize inputs have arrived and nothing is queued for output, then
    /// keeps only the newest. An entry survives if no more than _bufferSize remain behind it, so at
    /// most _bufferSize + 1 are kept. With _bufferSize 3 and frames 1 to 5 queued, frame 1 is
    /// dropped because 4 remain after it, and frames 2 to 5 go out.
    /// </summary>
    private void TryInitOutQueue()
    {
        if (_outQueue.Count != 0 || _inQueue.Count < _bufferSize)
        {
            return;
        }


        while (_inQueue.Count > 0)
        {
            T t = _inQueue.Dequeue();
            if (_inQueue.Count <= _bufferSize) //还剩余的buffer默认算进尾缓存里
            {
                _outQueue.Enqueue(t);
            }
        }

        if (ShowLog)
        {
            string outString = "";
            foreach (var t in _outQueue)
            {
                outString += t.LocalFrame + "-" + (t.IsFake ? "fake" : "real") + " ";
            }
            Log += "InitOutQueue   " + outString + "\n";
        }

        _initialized = true;
    }

    /// <summary>
    /// Static, so it is shared by every InputBuffer of the same T; p2pInputBufferPack clears it
    /// after each TakeOut.
    /// </summary>
    public static string Log = "";

    public void PutIn(T t)
    {
        if (ShowLog)
        {
            Log += "Put in " + t.LocalFrame + "-" + (t.IsFake ? "fake" : "real") + "\n";
            // Flags any input whose LocalFrame does not follow the previously logged one by
            // exactly 1, such as a gap or a repeat.
            if (t.LocalFrame - _lastInputLocalFrame != 1)
            {
                Log += string.Format("error: {0} {1}\n", t.LocalFrame, _lastInputLocalFrame);
            }
            _lastInputLocalFrame = t.LocalFrame;
        }

        // Keeping the last real input and zeroing the idle counter lets Prepare build fakes from
        // it.
        _latestRealInput = t;
        _howLongNoNewInputCome = 0;
        _inQueue.Enqueue(t);
    }

    /// <summary>
    /// Before initialization this only tries to fill the output queue and releases nothing, so
    /// TakeOut keeps returning default inputs.
    /// </summary>
    public void Prepare()
    {
        //未初始化时不进行步进
        if (!_initialized)
        {
            TryInitOutQueue();
            return;
        }

        if (ShowLog)
        {
            string inputString = "";
            foreach (var t in _inQueue)
            {
                inputString += t.LocalFrame + "-" + (t.IsFake ? "fake" : "real") + " ";
            }

            Log += string.Format("inQueue{0} : {1}\n", _inQueue.Count, inputString);

            inputString = "";
            foreach (var t in _outQueue)
            {
                inputString += t.LocalFrame + "-" + (t.IsFake ? "fake" : "real") + " ";
            }

            Log += string.Format("before outQueue{0} : {1}\n", _outQueue.Count, inputString); 
        }
        

        // Every newly arrived input joins the output queue, so the queue's length measures how far
        // ahead the sender is.
        while (_inQueue.Count > 0)
        {
            T t = _inQueue.Dequeue();
            _outQueue.Enqueue(t);
        }
        
        if (ShowLog)
        {
            string outString = "";
            foreach (var t in _outQueue)
            {
                outString += t.LocalFrame + "-" + (t.IsFake ? "fake" : "real") + " ";
            }
            Log += string.Format("after outQueue{0} : {1}\n", _outQueue.Count, outString);
        }

        bool tryDoubleOut = false;
        bool fakeOne = false;

        // Counts consecutive steps in each state. Any change of state resets the other counters,
        // so a single spike or gap does not trigger a correction.
        if (_outQueue.Count == _bufferSize)
        {
            if (ShowLog)
                Log += "ok\n";
            _statOkCount++;
            _statOverflowCount = 0;
            _statNotEnoughCount = 0;
        }
        else if (_outQueue.Count > _bufferSize)
        {
            if (ShowLog)
                Log += "overflow\n";
            _statOkCount = 0;
            _statOverflowCount++;
            _statNotEnoughCount = 0;

            // Once more than 15 consecutive steps have overflowed, the 16th and each later one
            // drop an input. This log line is written even when ShowLog is off.
            if (_statOverflowCount > 15)
            {
                Log += "_statOverflowCount > 15\n";
                tryDoubleOut = true;
            }
        }
        else if (_outQueue.Count < _bufferSize)
        {
            if (ShowLog)
                Log += "not enough\n";
            _statOkCount = 0;
            _statOverflowCount = 0;
            _statNotEnoughCount++;

            if (_statNotEnoughCount > 15)
            {
                Log += "_statNotEnoughCount > 15\n";
                fakeOne = true;
            }

            // An empty queue needs a fake whatever the counter says, since TakeOut must have
            // something to dequeue.
            if (_outQueue.Count == 0)
            {
                Log += "_outQueue.Count == 0\n";
                fakeOne = true;
            }
        }

        // Drops the oldest input and merges it into the next one, so the queue shrinks by one
        // while its button presses carry over.
        if (tryDoubleOut)
        {
            T t = _outQueue.Dequeue();
            T newHead = _outQueue.Peek();
            newHead.TryMergeContentFrom(t);
        }

        if (fakeOne)
        {
            T t = new T();
            t.LocalFrame = -1;
            t.IsFake = true;
            // _howLongNoNewInputCome counts Prepare calls since the last PutIn. For the first five
            // calls after an input (values 0 to 4) the fake copies held controls from that input;
            // after that the fake stays neutral.
            if (_howLongNoNewInputCome <= 4)
            {
                t.FakeIt(_latestRealInput);
            }

            t.InstanceId = _latestRealInput.InstanceId;
            t.RaiseBy = _latestRealInput.RaiseBy;
            // The fake takes the frame after the newest queued input, or after the last one taken
            // out if the queue is empty. For example, after frame 41 was taken out with nothing
            // queued, the fake becomes frame 42.
            if (_outQueue.Count > 0)
            {
                t.LocalFrame = InversePeek(_outQueue).LocalFrame + 1;
            }
            else
            {
                t.LocalFrame = _latestOutInputFrame + 1;
            }
            _outQueue.Enqueue(t);

            if (ShowLog)
                Log += "enqueueFake  " + t.LocalFrame + "\n";
        }
        
        _howLongNoNewInputCome++;

    }

    /// <summary>
    /// Records the frame taken out so a later fake can number itself after it.
    /// </summary>
    public T TakeOut()
    {
        //未初始化时不进行出队操作
        if (!_initialized)
        {
            return new T();
        }

        T t = _outQueue.Dequeue();
        if (ShowLog)
        {
            string outString = t.LocalFrame + "-" + (t.IsFake ? "fake" : "real") + " ";
            Log += "take out : " + outString + "\n";
        }
        _latestOutInputFrame = t.LocalFrame;
        return t;
    }

    private readonly Queue<T> _outQueue = new Queue<T>();
    private readonly Queue<T> _inQueue = new Queue<T>();

    private readonly int _bufferSize;

    private int _statOkCount;
    private int _statOverflowCount;
    private int _statNotEnoughCount;

    private bool _initialized;

    public static bool ShowLog = false;

    //fake
    private T _latestRealInput;
    private int _howLongNoNewInputCome;
    private int _latestOutInputFrame;
    private int _lastInputLocalFrame;

    /// <summary>
    /// Returns the newest element by rotating every element once through the queue, which leaves
    /// the order unchanged; an empty queue gives default.
    /// </summary>
    private T InversePeek(Queue<T> q)
    {
        T t = default(T);
        int queueCount = q.Count;
        for (int i = 0; i < queueCount; i++)
        {
            T tt = q.Dequeue();
            t = tt;
            q.Enqueue(tt);
        }
        return t;
    }
}

/// <summary>
/// Builds input messages stamped with the current game frame and sends them unreliably to the
/// server only.
/// </summary>
public static class p2pInputEventSender
{
    public static void SendSelectorInput(
        garterexSelector selector,
        bool up, bool down, bool left, bool right,
        bool confirm, bool cancel, bool reset, bool switchPawn, bool startBattle)
    {
        var message = new SelectorInputMessage();
        message.LocalFrame = garterexGame.GetCurrentFrame();
        message.IsP1 = selector.LeftOrRight;

        // While paused, the message carries only the frame and selector side, with every input at
        // its default, so a message still goes out for this frame.
        if (garterexGame.Instance.IsPause)
        {
            garterexMessageSender.Send<SelectorInputMessage>(message, P2PSendTargetType.OnlyServerUnreliable);
            return;
        }

        message.Up = up;
        message.Down = down;
        message.Left = left;
        message.Right = right;
        message.Confirm = confirm;
        message.Cancel = cancel;
        message.Ban = reset;
        message.Change = switchPawn;
        message.Hold = startBattle;

        garterexMessageSender.Send<SelectorInputMessage>(message, P2PSendTargetType.OnlyServerUnreliable);
    }

    public static void SendPawnInput(
        garterexPawn pawn, 
        UnityEngine.Vector2 Direction, bool Action0Down, bool Action0Stay, bool Action1Down, bool Action1Stay)
    {
        var message = new PawnInputMessage();
        message.LocalFrame = garterexGame.GetCurrentFrame();
        message.PawnID = pawn.InstanceId;

        // As with selectors, a paused game still sends a message for this frame, carrying only the
        // frame and pawn id.
        if (garterexGame.Instance.IsPause)
        {
            garterexMessageSender.Send<PawnInputMessage>(message, P2PSendTargetType.OnlyServerUnreliable);
            return;
        }

        message.Joystick = Direction;
        message.Action0Down = Action0Down;
        message.Action0Stay = Action0Stay;
        message.Action1Down = Action1Down;
        message.Action1Stay = Action1Stay;

        garterexMessageSender.Send<PawnInputMessage>(message, P2PSendTargetType.OnlyServerUnreliable);
    }
}
